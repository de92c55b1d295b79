// Engine stand-in: Engine.Renderer.GuiRenderer, data only (nothing is drawn): the screen's aspect
// ratio and the scaling applied to the geometry it would draw, the screen's size in pixels, and the
// texts added in the current frame, each with the control that drew it (the screen dump shows them).
using System.Collections.Generic;
using Engine.MathEx;

namespace Engine.Renderer
{
	public class GuiRenderer
	{
		float aspectRatio = 4.0f / 3.0f;

		public float AspectRatio
		{
			get { return aspectRatio; }
			set { aspectRatio = value; }
		}

		public bool _OutGeometryScalingEnabled { get; set; }

		public Vec2 _OutGeometryScaling { get; set; }

		Font defaultFont = FontManager.Instance.LoadFont( "Default", 0.03f );
		internal Vec2 screenPixelSize = new Vec2( 1024, 768 );
		internal object drawingControl;
		internal List<KeyValuePair<object, string>> drawnTexts = new List<KeyValuePair<object, string>>();

		public Font DefaultFont { get { return defaultFont; } }

		public void AddText( string text, Vec2 position, HorizontalAlign horizontalAlign, VerticalAlign verticalAlign, ColorValue color )
		{
			drawnTexts.Add( new KeyValuePair<object, string>( drawingControl, text ) );
		}
	}

	public enum HorizontalAlign
	{
		Left,
		Center,
		Right,
	}

	public enum VerticalAlign
	{
		Top,
		Center,
		Bottom,
	}
}
