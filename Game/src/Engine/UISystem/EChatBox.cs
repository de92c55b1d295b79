/*
 * Provides a chat input line: on attach it builds an edit box using the chat box's own alignment
 * and font, and on the first tick it registers as an input listener, reads the sender name and
 * colors from the user data block, and pins the text to a "name_" prefix. Show, Send and
 * BrowseHistory are input-bound handlers that open the box, submit a line locally and as a network
 * packet, and recall earlier lines. The static instance lets the packet handler ChangeColorRemote
 * reach the attached chat box. In the game, a change in loaded text color is applied locally and
 * broadcast each tick.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Engine;
using Engine.EntitySystem;
using Engine.MathEx;
using GameEntities;

namespace Engine.UISystem
{
	[BaseTemplate]
	public class EChatBox : EMessageDisplay.MSender
	{
		/// <summary>
		/// When true the box stays hidden until Show focuses it; when false the edit box is
		/// refocused on the first tick and on every key down, and CanFocus reports false.
		/// </summary>
		bool hideWhenInactive = true;

		/// <summary>
		/// Set in OnAttach and cleared in OnDetach; the static ChangeColorRemote reaches the chat
		/// box only through this.
		/// </summary>
		static EChatBox instance;

		EEditBox writeMsgControl = new EEditBox();
		string senderName;
		/// <summary>
		/// Set by Show so that the next key press reaching the edit box is swallowed;
		/// WriteMessage_PreKeyPress clears it after any key press.
		/// </summary>
		bool suppressNextKeyPress;
		/// <summary>
		/// Defers listener registration and user data loading to the first tick; OnDetach resets it
		/// so a reattached box repeats that setup.
		/// </summary>
		bool initialized;
		/// <summary>
		/// Becomes true only when a user data entry carries a fourth, explicit color field; after
		/// that OnTick rechecks the color every tick.
		/// </summary>
		bool textColorLoaded;

		List<string> commandHistory = new List<string>();
		/// <summary>
		/// -1 means the user is not browsing history; otherwise it is an index into commandHistory.
		/// </summary>
		int currentCommandInCommandHistory = -1;
		/// <summary>
		/// Holds what was typed before browsing began, restored when stepping past the newest
		/// entry.
		/// </summary>
		string temporaryBufferForCommandHistory = "";

		//

		/// <summary>
		/// Set whether the chat box should hide when inactive
		/// </summary>
		[DefaultValue(true), Category("Chat Box"), Serialize]
		public bool HideWhenInactive
		{
			get { return hideWhenInactive; }
			set { hideWhenInactive = value; }
		}

		//

		public override bool CanFocus
		{
			get
			{
				if (!hideWhenInactive)
					return false;
				return writeMsgControl != null && writeMsgControl.Focused;
			}
		}

		//

		protected override void OnAttach()
		{
			base.OnAttach();

			// Inside the map and resource editors no edit box is built or wired, but instance is
			// still set below.
			if ( !EngineApp.Instance.IsMapEditor && !EngineApp.Instance.IsResourceEditor )
			{
				ETextBox textControl = new ETextBox();
				textControl.TextHorizontalAlign = TextHorizontalAlign;
				textControl.TextVerticalAlign = TextVerticalAlign;
				textControl.Font = Font;

				writeMsgControl.TextControl = textControl;
				Controls.Add( writeMsgControl );

				writeMsgControl.PreKeyPress += WriteMessage_PreKeyPress;
				writeMsgControl.TextChange += WriteMessage_TextChange;

				if ( HideWhenInactive )
					Visible = false;
			}

			instance = this;
		}

		protected override void OnDetach()
		{
			instance = null;

			if (!EngineApp.Instance.IsMapEditor && !EngineApp.Instance.IsResourceEditor)
			{
				GameEntities.Input.RemoveListener( this );
				initialized = false;

				writeMsgControl.PreKeyPress -= WriteMessage_PreKeyPress;
				writeMsgControl.TextChange -= WriteMessage_TextChange;
			}

			base.OnDetach();
		}

		protected override void OnTick(float delta)
		{
			base.OnTick( delta );

			if ( !initialized )
			{
				initialized = true;
				GameEntities.Input.AddListener( this );

				if ( !hideWhenInactive )
					writeMsgControl.Focus();

				LoadUserData();

				// An empty name leaves no prefix; otherwise any text not starting with "name_" is
				// rewritten to that prefix by WriteMessage_TextChange.
				writeMsgControl.Text = string.IsNullOrEmpty( senderName ) ? "" : "_";
			}

			// A box that is not centered is pinned to the screen's right edge (X = right - 1) or
			// its left edge, keeping its own top Y; Position is reassigned only when the screen
			// position differs.
			if ( HorizontalAlign != Engine.Renderer.HorizontalAlign.Center )
			{
				Rect screenRect = Engine.AspectRatio.Correct( ScreenControlManager.Instance.GetScreenRectangle(), false );
				Rect chatBoxRect = GetScreenRectangle();

				Vec2 newPos;
				if ( HorizontalAlign != Engine.Renderer.HorizontalAlign.Left )
					newPos = screenRect.RightTop + new Vec2( -1f, chatBoxRect.RightTop.Y );
				else
					newPos = screenRect.LeftTop + new Vec2( 0f, chatBoxRect.RightTop.Y );

				if ( GetScreenPosition() != newPos )
				{
					Position = new ScaleValue( ScaleType.Screen, newPos );
				}
			}

			//set actual text color
			if ( textColorLoaded )
			{
				ColorValue color = writeMsgControl.TextControl.TextColor;

				// Reloading user data may replace the text color; the previous color is captured
				// first so both can be passed on.
				LoadUserData();

				if ( color != writeMsgControl.TextControl.TextColor )
				{
					ChangeColor( color, writeMsgControl.TextControl.TextColor );

					// Payload is eight floats: the old color's RGBA, then the new one's, in the
					// order ChangeColorRemote reads them back.
					EventSerialization.EventSerializer.OutgoingPacket outgoingPacket = new EventSerialization.EventSerializer.OutgoingPacket( ChangeColorRemote );

					outgoingPacket.Write( color.Red );
					outgoingPacket.Write( color.Green );
					outgoingPacket.Write( color.Blue );
					outgoingPacket.Write( color.Alpha );

					outgoingPacket.Write( writeMsgControl.TextControl.TextColor.Red );
					outgoingPacket.Write( writeMsgControl.TextControl.TextColor.Green );
					outgoingPacket.Write( writeMsgControl.TextControl.TextColor.Blue );
					outgoingPacket.Write( writeMsgControl.TextControl.TextColor.Alpha );

					outgoingPacket.Send();
				}
			}
		}

		protected static void ChangeColorRemote(EventSerialization.EventSerializer.IncomingPacket changeColorRemoteIncomingPacket)
		{
			float red = 0; changeColorRemoteIncomingPacket.Read(ref red);
			float green = 0; changeColorRemoteIncomingPacket.Read(ref green);
			float blue = 0; changeColorRemoteIncomingPacket.Read(ref blue);
			float alpha = 0; changeColorRemoteIncomingPacket.Read(ref alpha);


			// The first four floats rebuild the color that was in effect before the change; the
			// buffers are then reused for the new color.
			ColorValue senderColor = ColorValue.Zero;
			senderColor.Red = red;
			senderColor.Green = green;
			senderColor.Blue = blue;
			senderColor.Alpha = alpha;

			changeColorRemoteIncomingPacket.Read(ref red);
			changeColorRemoteIncomingPacket.Read(ref green);
			changeColorRemoteIncomingPacket.Read(ref blue);
			changeColorRemoteIncomingPacket.Read(ref alpha);

			ColorValue textColor = ColorValue.Zero;
			textColor.Red = red;
			textColor.Green = green;
			textColor.Blue = blue;
			textColor.Alpha = alpha;

			instance.ChangeColor(senderColor, textColor);
		}

		//

		protected override bool OnKeyDown( KeyEvent e)
		{
			if (!hideWhenInactive)
				writeMsgControl.Focus();
			return base.OnKeyDown( e);
		}

		void WriteMessage_PreKeyPress(KeyPressEvent e, ref bool suppress)
		{
			if(suppressNextKeyPress)
			{
				suppress = true;
			}
			suppressNextKeyPress = false;
		}

		void WriteMessage_TextChange( EControl sender )
		{
			// For sender "Bob" the prefix is "Bob_"; backspacing into it, leaving "Bob", resets
			// the text to "Bob_".
			string prefix = senderName + ( string.IsNullOrEmpty( senderName ) ? "" : "_" );

			if ( !sender.Text.StartsWith( prefix ) )
				sender.Text = prefix;

			//fix cursor trembling
			ETextBox textControl = ( (EEditBox)sender ).TextControl;
			Engine.Renderer.Font font = textControl.Font ?? EngineApp.Instance.ScreenGuiRenderer.DefaultFont;
			// Measures the text plus a trailing "_" so there is room for it; if the width, divided
			// by the renderer aspect ratio, exceeds the box width, the last character is dropped.
			if ( font.GetTextLength( sender.Text + "_" ) / EngineApp.Instance.ScreenGuiRenderer.AspectRatio > textControl.GetScreenSize().X )
				sender.Text = sender.Text.Substring( 0, sender.Text.Length - 1 );
		}

		[InputAttribute(InputAttribute.Flag.ForceOnTop)]
		public bool Show(string value)
		{
			// Returns true only when it actually opens the box: not when it is always visible,
			// already focused, or Network.ReadyTime is positive infinity.
			if (!hideWhenInactive)
				return false;
			if (writeMsgControl.Focused)
				return false;
			if (float.IsPositiveInfinity(EventSerialization.Network.ReadyTime))
				return false;

			suppressNextKeyPress = true;
			writeMsgControl.Focus();
			Visible = true;
			return true;
		}

		//

		[InputAttribute(InputAttribute.Flag.ForceOnTop)]
		public bool Send(string value)
		{
			if (writeMsgControl.Focused || !hideWhenInactive)
			{
				// Only the part after the prefix must be non-empty: "Bob_hi" is sent, "Bob_" is
				// not; the sent and stored message still includes the prefix.
				if (!string.IsNullOrEmpty(writeMsgControl.Text.Substring((senderName + (string.IsNullOrEmpty(senderName) ? "" : "_")).Length)))
				{
					string message = writeMsgControl.Text;

					ColorValue currentMessageTextColor = writeMsgControl.TextControl.TextColor;

					writeMsgControl.Text = "";
					SendMessage(message, currentMessageTextColor);
					
					commandHistory.Add(message);
					currentCommandInCommandHistory = -1;
					temporaryBufferForCommandHistory = "";

					// Broadcasts the same message and color to the ShowMessage handler as a string
					// followed by RGBA floats.
					EventSerialization.EventSerializer.OutgoingPacket outgoingPacket = new EventSerialization.EventSerializer.OutgoingPacket(ShowMessage);
					outgoingPacket.Write(message);
					outgoingPacket.Write(currentMessageTextColor.Red);
					outgoingPacket.Write(currentMessageTextColor.Green);
					outgoingPacket.Write(currentMessageTextColor.Blue);
					outgoingPacket.Write(currentMessageTextColor.Alpha);
					outgoingPacket.Send();
				}
				
				if (hideWhenInactive)
				{
					writeMsgControl.Unfocus();
					Visible = false;
				}
				// Returns true whenever the box was focused or always visible, even if nothing was
				// sent.
				return true;
			}
			return false;
		}

		//

		[InputAttribute(InputAttribute.Flag.ForceOnTop)]
		public bool BrowseHistory( string value )
		{
			if( !Visible )
				return false;
			if( !writeMsgControl.Focused )
				return false;
			// An empty history still reports the input as handled.
			if( commandHistory.Count <= 0 )
				return true;

			// If the user edited a recalled entry, browsing restarts from the current text.
			if( currentCommandInCommandHistory != -1 && commandHistory[ currentCommandInCommandHistory ] != writeMsgControl.Text )
			{
				currentCommandInCommandHistory = -1;
				temporaryBufferForCommandHistory = "";
			}

			// "-1" steps to older entries, any other value to newer ones. With history [a,b,c]:
			// older shows c, then b; newer shows c, then past the end restores the saved text and
			// index -1; older at a stays at a.
			if( value == "-1" )
			{
				if( currentCommandInCommandHistory == -1 )
				{
					temporaryBufferForCommandHistory = writeMsgControl.Text;
					currentCommandInCommandHistory = commandHistory.Count;
				}

				currentCommandInCommandHistory--;

				if( currentCommandInCommandHistory < 0 )
					currentCommandInCommandHistory = 0;
			}
			else if( currentCommandInCommandHistory != -1 )
			{
				currentCommandInCommandHistory++;

				if( currentCommandInCommandHistory >= commandHistory.Count )
				{
					writeMsgControl.Text = temporaryBufferForCommandHistory;
					currentCommandInCommandHistory = -1;
					temporaryBufferForCommandHistory = "";
				}
			}

			if( currentCommandInCommandHistory != -1 )
				writeMsgControl.Text = commandHistory[ currentCommandInCommandHistory ];

			return true;
		}

		void LoadUserData()
		{
			ReadOnlyCollection<List<object[]>> userData;
			if (!UserDataBlock.Get<List<object[]>>(out userData))
				return;

			foreach (List<object[]> entries in userData)
			{
				if (entries == null)
					continue;

				foreach (object[] item in entries)
				{
					string data = item[0] as string;
					if (string.IsNullOrEmpty(data))
						continue;
					// A usable entry must start with two stars: "**F*Bob" strips one star and
					// splits into ["", "F", "Bob"], giving faction F's color and sender name
					// "Bob".
					if (data[0] != '*')
						continue;

					data = data.Substring(1);
					string[] parts = data.Split('*');
					if (parts[0] != "")
						continue;

					FactionType faction = EntityTypes.Instance.GetByName(parts[1]) as FactionType;
					if (faction != null)
						writeMsgControl.TextControl.TextColor = faction.Color;

					senderName = parts[2];

					// A fourth field is parsed with ColorValue.Parse and overrides the faction
					// color; either way the first matching item ends the inner loop.
					if (parts.Length <= 3)
						break;

					writeMsgControl.TextControl.TextColor = ColorValue.Parse(parts[3]);
					textColorLoaded = true;
					break;
				}

				// Stops scanning further lists once a sender name has been found.
				if (!string.IsNullOrEmpty(senderName))
					break;
			}
		}
	}
}
