// Engine stand-in: Engine.UISystem.ETextBox, a control that shows its text in its font and colour,
// aligned in its rectangle (the screen dump shows the text).
using Engine.MathEx;
using Engine.Renderer;

namespace Engine.UISystem
{
	public class ETextBox : EControl
	{
		Font font;
		ColorValue textColor = new ColorValue( 1, 1, 1 );
		HorizontalAlign textHorizontalAlign;
		VerticalAlign textVerticalAlign;

		/// <summary>The font of the text; null: the renderer's default font.</summary>
		[Serialize]
		public Font Font
		{
			get { return font; }
			set { font = value; }
		}

		[Serialize]
		public ColorValue TextColor
		{
			get { return textColor; }
			set { textColor = value; }
		}

		[Serialize]
		public HorizontalAlign TextHorizontalAlign
		{
			get { return textHorizontalAlign; }
			set { textHorizontalAlign = value; }
		}

		[Serialize]
		public VerticalAlign TextVerticalAlign
		{
			get { return textVerticalAlign; }
			set { textVerticalAlign = value; }
		}
	}
}
