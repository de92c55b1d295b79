using Engine.MathEx;
using Engine.Renderer;

namespace Engine
{
	/// <summary>
	/// Represents the class for work with the aspect ratio.
	/// </summary>
	public static class AspectRatio
	{
		static float normalizedAspectRatio = 1;

		/// <summary>
		/// Normalize the aspect ratio to the specified value.
		/// </summary>
		/// <param name="normalizedAspectRatio">The normalized aspect ratio.</param>
		public static void Normalize(float normalizedAspectRatio)
		{
			// Ratio of the requested proportion to the renderer's current one. For example, 1.2 /
			// 1.5 gives 0.8, which shrinks drawn geometry horizontally by that factor.
			AspectRatio.normalizedAspectRatio = normalizedAspectRatio / EngineApp.Instance.ScreenGuiRenderer.AspectRatio;
			EngineApp.Instance.ScreenGuiRenderer._OutGeometryScalingEnabled = true;
			EngineApp.Instance.ScreenGuiRenderer._OutGeometryScaling = new Vec2(AspectRatio.normalizedAspectRatio, 1);
			// Runs after the factor is computed from the old renderer ratio, so the renderer ends
			// up reporting the requested proportion.
			EngineApp.Instance.ScreenGuiRenderer.AspectRatio *= AspectRatio.normalizedAspectRatio;
		}

		/// <summary>
		/// Correct the offset.
		/// </summary>
		public static Vec2 Correct( Vec2 offset, bool forward )
		{
			// Scales x about the screen centre 0.5. With a factor of 0.8 going forward, x = 1 maps
			// to 0.9; going backward, 0.9 maps back to 1.
			return ( ( offset - new Vec2( .5f, .5f ) ) / new Vec2( forward ? 1 / normalizedAspectRatio : normalizedAspectRatio, 1 ) )
				+ new Vec2( .5f, .5f );
		}

		/// <summary>
		/// Correct the specified rectangle.
		/// </summary>
		/// <param name="rect">The rectangle.</param>
		/// <param name="forward">true if the forward transform from the float coordinates to the aspect rendering area.</param>
		/// <returns>The corrected rectangle.</returns>
		public static Rect Correct( Rect rect, bool forward )
		{
			return new Rect( Correct( rect.LeftTop, forward ), Correct( rect.RightBottom, forward ) );
		}
	}
}
