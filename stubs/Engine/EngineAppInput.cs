// Engine stand-in: the app's input state and input events. It knows the keys and mouse buttons held
// down and where the mouse is (screen coordinates, 0 to 1). A key or mouse button going down or up
// is offered first to the handlers of the app's KeyDown, KeyUp, MouseDown and MouseUp events (the
// game's key bindings); unless one of them takes it, a key goes on to the screen's controls, a mouse
// button to the controls under the mouse (as "click" does). A key going down then types its character
// (the letters in lower case). More stand-in input commands:
//   keydown <key> / keyup <key>          holds a key down, lets it go
//   mousedown <button> / mouseup <button>  the same for a mouse button (Left, Right, Middle)
//   mouse <x> <y>                        moves the mouse there; in relative mode the mouse stays
//                                        where it is and the controls see a movement of (x, y)
using System;
using System.Collections.Generic;
using System.Globalization;
using Engine.MathEx;
using Engine.UISystem;

namespace Engine
{
	public partial class EngineApp
	{
		public delegate bool KeyEventDelegate( KeyEvent e );
		public delegate bool MouseButtonEventDelegate( EMouseButtons button );

		HashSet<EKeys> keysPressed = new HashSet<EKeys>();
		HashSet<EMouseButtons> mouseButtonsPressed = new HashSet<EMouseButtons>();
		Vec2 mousePosition = new Vec2( 0.5f, 0.5f );
		bool mouseRelativeMode;

		public event KeyEventDelegate KeyDown;
		public event KeyEventDelegate KeyUp;
		public event MouseButtonEventDelegate MouseDown;
		public event MouseButtonEventDelegate MouseUp;

		public Vec2 MousePosition { get { return mousePosition; } }

		/// <summary>While set, the mouse stays where it is and its moves are reported as movements.</summary>
		public bool MouseRelativeMode
		{
			get { return mouseRelativeMode; }
			set { mouseRelativeMode = value; }
		}

		public bool IsKeyPressed( EKeys key )
		{
			return keysPressed.Contains( key );
		}

		public bool IsMouseButtonPressed( EMouseButtons button )
		{
			return mouseButtonsPressed.Contains( button );
		}

		/// <summary>Offers the event to the handlers in turn until one takes it.</summary>
		static bool Offer( Delegate handlers, object e )
		{
			if( handlers == null )
				return false;
			foreach( Delegate handler in handlers.GetInvocationList() )
				if( (bool)handler.DynamicInvoke( e ) )
					return true;
			return false;
		}

		void DoKeyDown( EKeys key )
		{
			keysPressed.Add( key );
			KeyEvent e = new KeyEvent( key );
			if( !Offer( KeyDown, e ) )
				screenControlManager.DoKeyDown( e );
			int code = (int)key;
			if( code == 8 || code == 9 || code == 13 || code == 27 || code == 32 || ( code >= 48 && code <= 57 ) || ( code >= 65 && code <= 90 ) )
				screenControlManager.DoKeyPress( new KeyPressEvent( char.ToLowerInvariant( (char)code ) ) );
		}

		void DoKeyUp( EKeys key )
		{
			keysPressed.Remove( key );
			Offer( KeyUp, new KeyEvent( key ) );
		}

		bool ExecuteInputCommand( string command, string argument )
		{
			EKeys key;
			EMouseButtons button;
			switch( command )
			{
			case "keydown":
			case "keyup":
				if( !Enum.TryParse( argument, true, out key ) )
					Log.Warning( "{0}: unknown key \"{1}\".", command, argument );
				else if( command == "keydown" )
					DoKeyDown( key );
				else
					DoKeyUp( key );
				return true;
			case "mousedown":
			case "mouseup":
				if( !Enum.TryParse( argument, true, out button ) )
					Log.Warning( "{0}: unknown button \"{1}\".", command, argument );
				else if( command == "mousedown" )
				{
					mouseButtonsPressed.Add( button );
					if( !Offer( MouseDown, button ) )
						screenControlManager.DoMouseButton( mousePosition, button, true );
				}
				else
				{
					mouseButtonsPressed.Remove( button );
					if( !Offer( MouseUp, button ) )
						screenControlManager.DoMouseButton( mousePosition, button, false );
				}
				return true;
			case "mouse":
				string[] values = argument.Split( ' ' );
				float x, y;
				if( values.Length == 2 && float.TryParse( values[ 0 ], NumberStyles.Float, CultureInfo.InvariantCulture, out x ) &&
					float.TryParse( values[ 1 ], NumberStyles.Float, CultureInfo.InvariantCulture, out y ) )
				{
					if( !mouseRelativeMode )
						mousePosition = new Vec2( x, y );
					screenControlManager.DoMouseMove( mouseRelativeMode ? new Vec2( x, y ) : Vec2.Zero );
				}
				else
					Log.Warning( "mouse: invalid position \"{0}\".", argument );
				return true;
			}
			return false;
		}
	}
}
