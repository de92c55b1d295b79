using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Xunit;

namespace Game.Tests
{
	public class MapScriptTests
	{
		/// <summary>Runs the map host example (its own process, as a user starts it) on the input.</summary>
		internal static string RunHost( string arguments, string input )
		{
			// The host is built beside the tests: examples/MapHost/bin/<configuration>/<framework>.
			DirectoryInfo framework = new DirectoryInfo( AppDomain.CurrentDomain.BaseDirectory );
			string host = Path.Combine( framework.Parent.Parent.Parent.Parent.Parent.FullName, "examples", "MapHost", "bin",
				framework.Parent.Name, framework.Name, "MapHost.exe" );
			bool mono = Type.GetType( "Mono.Runtime" ) != null;
			ProcessStartInfo start = new ProcessStartInfo( mono ? "mono" : host, ( mono ? "\"" + host + "\" " : "" ) + arguments );
			start.WorkingDirectory = Path.GetDirectoryName( host );
			start.UseShellExecute = false;
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			using( Process process = Process.Start( start ) )
			{
				process.StandardInput.Write( input );
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd();
				Assert.True( process.WaitForExit( 60000 ) );
				return output;
			}
		}

		[Fact]
		public void AScriptRunsFromItsLaunchThroughItsMessagesToItsWin()
		{
			string output = RunHost( "003_MapScript Silver", "tick 1\nclick MessageBoxWindow/OK\ntick 1\nclick MessageBoxWindow/OK\ntick 1\n" +
				"click MessageBoxWindow/OK\ntick 1\ncap player\ncap player\ncap player\ntick 1\n" );

			Assert.Contains( "message box \"Welcome_Headline\": \"01_Basic_08_Welcome\"", output );
			Assert.Contains( "message box \"Task_Headline\": \"01_Basic_08_Task_01b\"", output );
			Assert.Contains( "text box \"Task_Headline\": \"01_Basic_08_Task_03\"", output );
			Assert.EndsWith( "state Idle; caps player 3, ai 0; mission won, medal \"Silvermedal_Won\"\n", output.Replace( "\r\n", "\n" ) );
		}

		[Fact]
		public void MoveMovesAnObjectEachStepUntilItClearsTheBoundsItHadThenReportsIt()
		{
			new EngineApp();
			foreach( Engine.Utils.TextBlock block in Run.Block( "type Ground\n{\n\tclass = Map\n}\ntype Post\n{\n\tclass = MapObject\n" +
				"\tphysicsModel = models/post.physics\n}\n" ).Children )
				EntityTypes.Instance.LoadType( block );
			Map map = (Map)Entities.Instance.Create( EntityTypes.Instance.GetByName( "Ground" ), null );
			map.PostCreate();
			MapObject post = (MapObject)Entities.Instance.Create( EntityTypes.Instance.GetByName( "Post" ), map );
			post.PostCreate();
			List<MapObject> finished = new List<MapObject>();
			try
			{
				new MapSciptFunctions.MapSciptFunctions().Move( post, new Vec3( 0, 0, -0.5f ), finished.Add );
				EngineApp.Instance.Run( new StringReader( "tick 1\n" ) );

				// The sphere of radius 1 still touches its first place after four steps, not after five.
				Assert.Equal( new Vec3( 0, 0, -2.5f ), post.Position );
				Assert.Equal( new[] { post }, finished );
			}
			finally
			{
				map.SetShouldDelete();
				EngineApp.Instance.Run( new StringReader( "tick 0.1\n" ) );
			}
		}
	}
}
