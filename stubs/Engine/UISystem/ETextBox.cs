// Engine stand-in: Engine.UISystem text controls: ETextBox (a text in a font and colour) and
// EEditBox (an edited text, shown by its text control; a change raises TextChange).
using Engine.MathEx;
using Engine.Renderer;

namespace Engine.UISystem
{
	public class ETextBox : EControl
	{
		Font font;
		ColorValue textColor = new ColorValue( 1, 1, 1 );

		public Font Font
		{
			get { return font; }
			set { font = value; }
		}

		public ColorValue TextColor
		{
			get { return textColor; }
			set { textColor = value; }
		}
	}

	public class EEditBox : EControl
	{
		ETextBox textControl;

		public event DefaultEventDelegate TextChange;

		/// <summary>The control that shows the text.</summary>
		public ETextBox TextControl
		{
			get { return textControl; }
			set { textControl = value; }
		}

		public override string Text
		{
			get { return base.Text; }
			set
			{
				if( base.Text == ( value ?? "" ) )
					return;
				base.Text = value;
				if( TextChange != null )
					TextChange( this );
			}
		}
	}
}
