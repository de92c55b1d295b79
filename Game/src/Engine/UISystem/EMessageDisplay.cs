using System;
using System.Collections.Generic;
using Engine.MathEx;
using Engine.Renderer;
using EventSerialization;

namespace Engine.UISystem
{
	/// <summary>
	/// Shows the messages that the senders send, each in its colour for ten seconds, the newest at
	/// the bottom: as many as fit in the control, one line each.
	/// </summary>
	[BaseTemplate]
	public class EMessageDisplay : EControl
	{
		static List<EMessageDisplay> shown = new List<EMessageDisplay>();

		const float messageLifeTime = 10;

		List<KeyValuePair<string, ColorValue>> messages = new List<KeyValuePair<string, ColorValue>>();
		List<float> messageTimes = new List<float>();

		protected override void OnAttach()
		{
			base.OnAttach();
			shown.Add( this );
		}

		protected override void OnDetach()
		{
			shown.Remove( this );
			base.OnDetach();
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
			Rect rect = GetScreenRectangle();
			float lineHeight = renderer.DefaultFont.Height;
			int lines = Math.Min( messages.Count, Math.Max( 1, (int)( ( rect.Bottom - rect.Top ) / lineHeight ) ) );
			for( int n = 0; n < lines; n++ )
			{
				KeyValuePair<string, ColorValue> message = messages[ messages.Count - lines + n ];
				renderer.AddText( message.Key, new Vec2( rect.Left, rect.Bottom - ( lines - n ) * lineHeight ),
					HorizontalAlign.Left, VerticalAlign.Top, message.Value );
			}
		}

		/// <summary>A control that sends messages to the message displays shown; its font and text
		/// alignment are its texts'.</summary>
		public class MSender : ETextBox
		{
			public void SendMessage( string text )
			{
				SendMessage( text, new ColorValue( 1, 1, 1 ) );
			}

			public void SendMessage( string text, ColorValue color )
			{
				foreach( EMessageDisplay display in shown )
				{
					display.messages.Add( new KeyValuePair<string, ColorValue>( text, color ) );
					display.messageTimes.Add( messageLifeTime );
				}
			}

			/// <summary>Gives the messages shown in the one colour the other.</summary>
			public void ChangeColor( ColorValue from, ColorValue to )
			{
				foreach( EMessageDisplay display in shown )
					for( int n = 0; n < display.messages.Count; n++ )
						if( display.messages[ n ].Value == from )
							display.messages[ n ] = new KeyValuePair<string, ColorValue>( display.messages[ n ].Key, to );
			}

			/// <summary>Shows a message that another game sent: its text, then its colour (red, green,
			/// blue, alpha).</summary>
			protected static void ShowMessage( EventSerializer.IncomingPacket packet )
			{
				string text = null;
				float red = 0, green = 0, blue = 0, alpha = 0;
				packet.Read( ref text );
				packet.Read( ref red );
				packet.Read( ref green );
				packet.Read( ref blue );
				packet.Read( ref alpha );
				new MSender().SendMessage( text, new ColorValue( red, green, blue, alpha ) );
			}
		}
	}
}
