// Engine stand-in: Engine.EngineApp, the application and its main loop. The stand-in's input is
// standard input, one command a line:
//   click <control path>   a left click on the control ("A/B" path from the screen)
//   key <key>              a key press (a name of EKeys): down, its character, up
//   text <chars>           typed characters
//   tick <seconds>         time passes: the world steps
//   screen                 prints the control tree (the stand-in's screen)
//   resize <width> <height>  resizes the screen (in pixels)
//   quit                   ends the loop, as does the end of input
// Log lines go to standard output. Shutdown, after the loop, ends the screen's windows.
using System;
using System.IO;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.PhysicsSystem;
using Engine.Renderer;
using Engine.SoundSystem;
using Engine.UISystem;

namespace Engine
{
	public partial class EngineApp
	{
		public delegate void TickDelegate( float delta );

		static EngineApp instance;
		GuiRenderer screenGuiRenderer = new GuiRenderer();
		ChannelGroup defaultSoundChannelGroup;
		ScreenControlManager screenControlManager;
		bool needExit;
		int exitCode;
		float unsteppedTime;

		public EngineApp()
		{
			instance = this;
			screenControlManager = new ScreenControlManager();
			defaultSoundChannelGroup = SoundWorld.Instance.CreateChannelGroup();
			SoundWorld.Instance.MasterChannelGroup.AddGroup( defaultSoundChannelGroup );
			PhysicsWorld.Init();
			EntityTypes.Instance.LoadTypeFiles();
		}

		public static EngineApp Instance { get { return instance; } }

		/// <summary>Raised at each step of the main loop, before the world steps.</summary>
		public event TickDelegate Tick;

		public GuiRenderer ScreenGuiRenderer { get { return screenGuiRenderer; } }

		public ChannelGroup DefaultSoundChannelGroup { get { return defaultSoundChannelGroup; } }

		/// <summary>The configuration (see Config.cs).</summary>
		public EngineConfig Config { get; } = new EngineConfig();

		/// <summary>The stand-in runs the game, never the resource editor.</summary>
		public bool IsResourceEditor { get { return false; } }

		/// <summary>Whether the app runs as the map editor; the game runs as the game. A host that
		/// edits maps sets it.</summary>
		public bool IsMapEditor { get; set; }

		/// <summary>The title of the program's window.</summary>
		public string WindowTitle
		{
			get { return "Game"; }
		}

		/// <summary>Lets the controls take the mouse where it is.</summary>
		public void DoMouseMove()
		{
			screenControlManager.DoMouseMove( Vec2.Zero );
		}

		/// <summary>Ends the main loop after the current command.</summary>
		public void SetNeedExit()
		{
			needExit = true;
		}

		internal void Fail()
		{
			needExit = true;
			exitCode = 1;
		}

		/// <summary>Runs the main loop on the commands read from the input; returns the exit code.</summary>
		public int Run( TextReader input )
		{
			string line;
			while( !needExit && ( line = input.ReadLine() ) != null )
				ExecuteCommand( line.Trim() );
			return exitCode;
		}

		/// <summary>Shuts the engine down after its loop: the screen's windows end (each OnDetach runs).</summary>
		public static void Shutdown()
		{
			foreach( EControl window in instance.screenControlManager.Controls.ToArray() )
				instance.screenControlManager.Controls.Remove( window );
		}

		/// <summary>Lets the time pass in steps of Entity.TickDelta: the app, the controls, the world.</summary>
		void DoTick( float seconds )
		{
			unsteppedTime += seconds;
			while( unsteppedTime >= Entity.TickDelta && !needExit )
			{
				unsteppedTime -= Entity.TickDelta;
				if( Tick != null )
					Tick( Entity.TickDelta );
				screenControlManager.DoTick( Entity.TickDelta );
				PhysicsWorld.Instance.Simulate( Entity.TickDelta );
				Entities.Instance.Tick( Entity.TickDelta );
				screenControlManager.RenderFrame( screenGuiRenderer );
			}
		}

		void ExecuteCommand( string line )
		{
			if( line == "" )
				return;
			int space = line.IndexOf( ' ' );
			string command = space == -1 ? line : line.Substring( 0, space );
			string argument = space == -1 ? "" : line.Substring( space + 1 ).Trim();
			switch( command )
			{
			case "quit":
				needExit = true;
				break;
			case "screen":
				Console.Write( screenControlManager.DumpScreen() );
				break;
			case "tick":
				float seconds;
				if( float.TryParse( argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds ) )
					DoTick( seconds );
				else
					Log.Warning( "tick: invalid time \"{0}\".", argument );
				break;
			case "resize":
				string[] size = argument.Split( ' ' );
				int width, height;
				if( size.Length == 2 && int.TryParse( size[ 0 ], out width ) && int.TryParse( size[ 1 ], out height ) && width > 0 && height > 0 )
				{
					screenGuiRenderer.screenPixelSize = new Engine.MathEx.Vec2( width, height );
					screenGuiRenderer.AspectRatio = (float)width / height;
					screenControlManager.DoResize();
				}
				else
					Log.Warning( "resize: invalid size \"{0}\".", argument );
				break;
			case "key":
				EKeys key;
				if( Enum.TryParse( argument, true, out key ) )
				{
					DoKeyDown( key );
					DoKeyUp( key );
				}
				else
					Log.Warning( "key: unknown key \"{0}\".", argument );
				break;
			case "text":
				foreach( char c in argument )
					screenControlManager.DoKeyPress( new KeyPressEvent( c ) );
				break;
			case "click":
				EControl control = screenControlManager.Controls[ argument ];
				if( control != null )
					control.DoClick();
				else
					Log.Warning( "click: no control \"{0}\" on the screen.", argument );
				break;
			default:
				if( !ExecuteInputCommand( command, argument ) )
					Log.Warning( "Unknown command \"{0}\".", command );
				break;
			}
		}
	}

	/// <summary>Engine stand-in: the log, written to standard output. A fatal error ends the main loop.</summary>
	public static class Log
	{
		public static void Warning( string format, params object[] args )
		{
			Write( "Warning", format, args );
		}

		public static void Error( string format, params object[] args )
		{
			Write( "Error", format, args );
		}

		public static void Fatal( string format, params object[] args )
		{
			Write( "Fatal", format, args );
			if( EngineApp.Instance != null )
				EngineApp.Instance.Fail();
		}

		static void Write( string level, string format, object[] args )
		{
			Console.WriteLine( level + ": " + ( args.Length != 0 ? string.Format( format, args ) : format ) );
		}
	}
}
