// Engine stand-in: Engine.Renderer.GuiRenderer, data only (nothing is drawn): the screen's aspect
// ratio and the scaling applied to the geometry it would draw.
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

		/// <summary>Text drawn at a screen position (0..1); the stand-in draws nothing.</summary>
		public void AddText( string text, Vec2 position, HorizontalAlign horizontalAlign, VerticalAlign verticalAlign, ColorValue color )
		{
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
