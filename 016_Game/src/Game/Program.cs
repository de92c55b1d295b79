using System;
using System.Reflection;
using Engine;

namespace Game
{
	/// <summary>
	/// The start: creates the engine app, constructs the modules (each [Initializable] class of the
	/// program), shows the main screen and runs the main loop on standard input.
	/// </summary>
	static class Program
	{
		[STAThread]
		static int Main( string[] args )
		{
			EngineApp app = new EngineApp();
			CreateModules();
			Screens.ShowMainScreen();
			return app.Run( Console.In );
		}

		internal static void CreateModules()
		{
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
