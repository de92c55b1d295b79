using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;

namespace GameCommon
{
	public static partial class DebugInfoManager
	{
		partial class DebugOverlayControl
		{
			/// <summary>
			/// Draws the texts of the static debug info handlers, then the posted messages below
			/// them, oldest first, each in the colour it was posted with.
			/// </summary>
			void RenderDebugInfo( EControl sender, GuiRenderer renderer )
			{
				float lineHeight = renderer.DefaultFont.Height;
				Vec2 position = new Vec2( 0.01f, 0.1f );

				if( staticDebugInfo != null )
				{
					foreach( StaticDebugInfoDelegate handler in staticDebugInfo.GetInvocationList() )
					{
						string text = handler();
						if( string.IsNullOrEmpty( text ) )
							continue;
						renderer.AddText( text, position, HorizontalAlign.Left, VerticalAlign.Top, Color );
						position.Y += lineHeight;
					}
				}

				if( values == null )
					return;
				for( int n = 0; n < values.Length; n++ )
				{
					if( values[ n ] == null )
						continue;
					renderer.AddText( values[ n ], position, HorizontalAlign.Left, VerticalAlign.Top, colors[ n ] );
					position.Y += lineHeight;
				}
			}
		}
	}
}
