using System;
using System.Reflection;
using Engine;
using Engine.SoundSystem;

namespace Game
{
	/// <summary>
	/// The start: creates the engine app, constructs the modules (each [Initializable] class of the
	/// program), shows the main screen, runs the main loop on standard input and shuts the engine down.
	/// </summary>
	static class Program
	{
		[STAThread]
		static int Main( string[] args )
		{
			EngineApp app = new EngineApp();
			CreateModules();
			Screens.ShowMainScreen();
			int exitCode = app.Run( Console.In );
			EngineApp.Shutdown();
			return exitCode;
		}

		internal static void CreateModules()
		{
			// The sound world of the OpenAL plug-in (OpenALSoundSystem), as the engine makes the plug-in its configuration
			// names; the app's default channel group goes under its master group.
			SoundWorld.Instance = new OpenALSoundSystem.OpenALSoundWorld();
			SoundWorld.Instance.MasterChannelGroup.AddGroup( EngineApp.Instance.DefaultSoundChannelGroup );
			foreach( Type type in typeof( Program ).Assembly.GetTypes() )
			{
				if( !type.IsDefined( typeof( GameCommon.InitializableAttribute ), false ) )
					continue;
				ConstructorInfo constructor = type.GetConstructor( BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null );
				if( constructor != null )
					constructor.Invoke( null );
			}
		}
	}
}
