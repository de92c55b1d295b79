using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Engine;
using Engine.UISystem;

namespace GameEntities
{
	/// <summary>
	/// Marks a method of an input listener as an action: a method taking the binding's value and
	/// returning whether it took the input.
	/// </summary>
	[AttributeUsage( AttributeTargets.Method )]
	public class InputAttribute : Attribute
	{
		[Flags]
		public enum Flag
		{
			None = 0,
			/// <summary>Not active while the GUI takes the input (a control that can focus is shown).</summary>
			DisableInGUII = 1,
			/// <summary>Offered before the GUI, and also while the GUI takes the input.</summary>
			ForceOnTop = 2,
			/// <summary>Not offered among the key settings.</summary>
			NoAddToSettings = 4,
		}

		Flag flags;

		public InputAttribute( Flag flags )
		{
			this.flags = flags;
		}

		public Flag Flags { get { return flags; } }
	}

	/// <summary>
	/// The key and mouse bindings of the game. An action is a method marked [InputAttribute] of a
	/// class; each binding of an action is a key or mouse button and a value that the method is
	/// called with. When a bound key or button goes down, the actions of the listeners bound to it are
	/// called, the newest listener first, until one takes it: ForceOnTop actions first, the others only
	/// while the GUI does not take the input. An action is active while one of its keys or buttons is
	/// held down.
	/// </summary>
	public static class Input
	{
		/// <summary>A key (a type of EKeys) or a mouse button (of CustomEventTypes) and the value it
		/// gives its action.</summary>
		public class Event
		{
			public enum CustomEventTypes
			{
				None,
				LeftButton,
				RightButton,
				MiddleButton,
				WheelUp = 6,
				WheelDown,
				ButtonA,
				ButtonB,
			}

			Type type;
			int code;
			string value;

			public Event( Type type, int code )
				: this( type, code, "" )
			{
			}

			public Event( Type type, int code, string value )
			{
				this.type = type;
				this.code = code;
				this.value = value ?? "";
			}

			public Type Type { get { return type; } }

			public int Code { get { return code; } }

			public string Value { get { return value; } }

			/// <summary>The name of the key or button; "" for none.</summary>
			public override string ToString()
			{
				if( type == typeof( CustomEventTypes ) && code == (int)CustomEventTypes.None )
					return "";
				return Enum.GetName( type, code ) ?? code.ToString();
			}
		}

		static bool enabled = true;
		static List<object> listeners = new List<object>();
		static Dictionary<string, List<Event>> bindings = new Dictionary<string, List<Event>>();
		static EngineApp hookedApp;

		static Input()
		{
			Bind( typeof( EChatBox ), "Show", EKeys.Return );
			Bind( typeof( EChatBox ), "Send", EKeys.Return );
			bindings[ Key( typeof( EChatBox ), "BrowseHistory" ) ] = new List<Event> {
				new Event( typeof( EKeys ), (int)EKeys.Up, "-1" ), new Event( typeof( EKeys ), (int)EKeys.Down, "1" ) };
			Bind( typeof( Game.FreeCameraTypeHandler ), "Forward", EKeys.W );
			Bind( typeof( Game.FreeCameraTypeHandler ), "Backward", EKeys.S );
			Bind( typeof( Game.FreeCameraTypeHandler ), "Left", EKeys.A );
			Bind( typeof( Game.FreeCameraTypeHandler ), "Right", EKeys.D );
			Bind( typeof( Game.FreeCameraTypeHandler ), "Lift", EKeys.Q );
			Bind( typeof( Game.FreeCameraTypeHandler ), "Drop", EKeys.E );
			Bind( typeof( Game.FreeCameraTypeHandler ), "In", EKeys.R );
			Bind( typeof( Game.FreeCameraTypeHandler ), "Out", EKeys.F );
			Bind( typeof( Game.FreeCameraTypeHandler ), "CameraVelocityBoost", EKeys.Shift );
			Bind( typeof( Game.FreeCameraTypeHandler ), "ResetCamera", EKeys.Home );
			bindings[ Key( typeof( Game.FreeCameraTypeHandler ), "Rotate" ) ] = new List<Event> {
				new Event( typeof( Event.CustomEventTypes ), (int)Event.CustomEventTypes.MiddleButton ) };
			bindings[ Key( typeof( Game.FreeCameraTypeHandler ), "Move" ) ] = new List<Event> {
				new Event( typeof( Event.CustomEventTypes ), (int)Event.CustomEventTypes.RightButton ) };
			bindings[ Key( typeof( RTSGameTypeHandler ), "DropBuildingPlace" ) ] = new List<Event> {
				new Event( typeof( EKeys ), (int)EKeys.Escape ), new Event( typeof( Event.CustomEventTypes ), (int)Event.CustomEventTypes.RightButton ) };
		}

		static void Bind( Type type, string action, EKeys key )
		{
			bindings[ Key( type, action ) ] = new List<Event> { new Event( typeof( EKeys ), (int)key ) };
		}

		static string Key( Type type, string action )
		{
			return type.FullName + "." + action;
		}

		/// <summary>While false, no action is called nor active.</summary>
		public static bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public static void AddListener( object listener )
		{
			if( EngineApp.Instance != null && hookedApp != EngineApp.Instance )
			{
				hookedApp = EngineApp.Instance;
				hookedApp.KeyDown += delegate( KeyEvent e ) { return Dispatch( typeof( EKeys ), (int)e.Key ); };
				hookedApp.MouseDown += delegate( EMouseButtons button ) { return Dispatch( typeof( Event.CustomEventTypes ), (int)ToCustom( button ) ); };
			}
			if( !listeners.Contains( listener ) )
				listeners.Add( listener );
		}

		public static void RemoveListener( object listener )
		{
			listeners.Remove( listener );
		}

		static Event.CustomEventTypes ToCustom( EMouseButtons button )
		{
			return button == EMouseButtons.Left ? Event.CustomEventTypes.LeftButton :
				button == EMouseButtons.Right ? Event.CustomEventTypes.RightButton : Event.CustomEventTypes.MiddleButton;
		}

		/// <summary>The bindings of the action of the class (or, when it has none, of its base classes).</summary>
		static List<Event> BindingsOf( Type type, string action )
		{
			for( ; type != null; type = type.BaseType )
			{
				List<Event> list;
				if( bindings.TryGetValue( Key( type, action ), out list ) )
					return list;
			}
			return new List<Event>();
		}

		/// <summary>Whether a control that can take the input is shown.</summary>
		static bool IsGuiFocused( EControl control )
		{
			if( control == null || !control.Visible )
				return false;
			if( control.CanFocus )
				return true;
			foreach( EControl child in control.Controls )
				if( IsGuiFocused( child ) )
					return true;
			return false;
		}

		static bool Dispatch( Type type, int code )
		{
			if( !enabled )
				return false;
			bool guiFocused = IsGuiFocused( ScreenControlManager.Instance );
			foreach( bool onTop in new bool[] { true, false } )
			{
				if( !onTop && guiFocused )
					break;
				for( int n = listeners.Count - 1; n >= 0; n-- )
				{
					if( n >= listeners.Count )
						continue;
					object listener = listeners[ n ];
					foreach( MethodInfo method in listener.GetType().GetMethods( BindingFlags.Instance | BindingFlags.Public ) )
					{
						InputAttribute attribute = (InputAttribute)Attribute.GetCustomAttribute( method, typeof( InputAttribute ) );
						if( attribute == null || ( ( attribute.Flags & InputAttribute.Flag.ForceOnTop ) != 0 ) != onTop )
							continue;
						foreach( Event binding in BindingsOf( listener.GetType(), method.Name ) )
							if( binding.Type == type && binding.Code == code && (bool)method.Invoke( listener, new object[] { binding.Value } ) )
								return true;
					}
				}
			}
			return false;
		}

		/// <summary>Whether a key or mouse button of the action is held down.</summary>
		public static bool IsActive( Func<string, bool> action )
		{
			if( !enabled || EngineApp.Instance == null )
				return false;
			InputAttribute attribute = (InputAttribute)Attribute.GetCustomAttribute( action.Method, typeof( InputAttribute ) );
			if( attribute != null && ( attribute.Flags & InputAttribute.Flag.DisableInGUII ) != 0 && IsGuiFocused( ScreenControlManager.Instance ) )
				return false;
			foreach( Event binding in BindingsOf( action.Target.GetType(), action.Method.Name ) )
			{
				if( binding.Type == typeof( EKeys ) && EngineApp.Instance.IsKeyPressed( (EKeys)binding.Code ) )
					return true;
				if( binding.Type == typeof( Event.CustomEventTypes ) && binding.Code >= 1 && binding.Code <= 3 &&
					EngineApp.Instance.IsMouseButtonPressed( binding.Code == 1 ? EMouseButtons.Left : binding.Code == 2 ? EMouseButtons.Right : EMouseButtons.Middle ) )
					return true;
			}
			return false;
		}

		/// <summary>The names of the keys and buttons bound to the action of the class.</summary>
		public static ReadOnlyCollection<string> GetBindings( string action, Type type )
		{
			return BindingsOf( type, action ).ConvertAll( binding => binding.ToString() ).AsReadOnly();
		}

		/// <summary>The bindings of the action of the class that give the value, and their names.</summary>
		public static ReadOnlyCollection<string> GetBindings( string action, Type type, string value, out ReadOnlyCollection<Event> bindings )
		{
			List<Event> list = BindingsOf( type, action ).FindAll( binding => binding.Value == ( value ?? "" ) );
			bindings = list.AsReadOnly();
			return list.ConvertAll( binding => binding.ToString() ).AsReadOnly();
		}

		/// <summary>Binds the action of the class to the events: they take the place of its bindings of
		/// the same values. Returns whether the bindings changed.</summary>
		public static bool SetBindings( string action, Type type, ReadOnlyCollection<Event> events )
		{
			List<Event> old = BindingsOf( type, action );
			List<Event> list = old.FindAll( binding => !new List<Event>( events ).Exists( e => e.Value == binding.Value ) );
			list.AddRange( events );
			bool changed = list.Count != old.Count ||
				list.Exists( binding => !old.Exists( o => o.Type == binding.Type && o.Code == binding.Code && o.Value == binding.Value ) );
			bindings[ Key( type, action ) ] = list;
			return changed;
		}
	}
}
