// Engine stand-in: Engine.UISystem.EMessageDisplay. Its sender (MSender) is a control that shows the
// messages sent to it, each in its colour, the newest last, for ten seconds (drawn as texts, which the
// screen dump shows).
using System.Collections.Generic;
using Engine.MathEx;
using Engine.Renderer;

namespace Engine.UISystem
{
	public class EMessageDisplay : EControl
	{
		public class MSender : EControl
		{
			const float messageLifeTime = 10;

			List<KeyValuePair<string, ColorValue>> messages = new List<KeyValuePair<string, ColorValue>>();
			List<float> messageTimes = new List<float>();

			public void SendMessage( string text )
			{
				SendMessage( text, new ColorValue( 1, 1, 1 ) );
			}

			public void SendMessage( string text, ColorValue color )
			{
				messages.Add( new KeyValuePair<string, ColorValue>( text, color ) );
				messageTimes.Add( messageLifeTime );
			}

			protected override void OnTick( float delta )
			{
				base.OnTick( delta );
				for( int n = messages.Count - 1; n >= 0; n-- )
				{
					messageTimes[ n ] -= delta;
					if( messageTimes[ n ] <= 0 )
					{
						messages.RemoveAt( n );
						messageTimes.RemoveAt( n );
					}
				}
			}

			protected override void OnRenderUI( GuiRenderer renderer )
			{
				base.OnRenderUI( renderer );
				for( int n = 0; n < messages.Count; n++ )
					renderer.AddText( messages[ n ].Key, new Vec2( 0, n * .03f ), HorizontalAlign.Left, VerticalAlign.Top, messages[ n ].Value );
			}
		}
	}
}
