/*
 * Runs map scripts in a separate MapHost process fed with command text, then checks the printed
 * transcript. RunHost finds the host relative to the tests' own output folder and starts it under
 * mono when running on Mono. The theory expands "okN" into N OK clicks. Two more tests run
 * in-process: one checks MapSciptFunctions.Move, the other checks that a script's message and text
 * boxes leave together with the launched arena.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.UISystem;
using GameSpecific;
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
			// The base folder is <root>/tests/Game.Tests/bin/<configuration>/<framework>, so five
			// parents reach the root. The last two folder names are reused for the host's own bin
			// path.
			string host = Path.Combine( framework.Parent.Parent.Parent.Parent.Parent.FullName, "examples", "MapHost", "bin",
				framework.Parent.Name, framework.Name, "MapHost.exe" );
			bool mono = Type.GetType( "Mono.Runtime" ) != null;
			// Under Mono the host runs as mono's first argument, in quotes in case its path has
			// spaces.
			ProcessStartInfo start = new ProcessStartInfo( mono ? "mono" : host, ( mono ? "\"" + host + "\" " : "" ) + arguments );
			start.WorkingDirectory = Path.GetDirectoryName( host );
			start.UseShellExecute = false;
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			using( Process process = Process.Start( start ) )
			{
				process.StandardInput.Write( input );
				// Closing the input lets the host see the end of its commands.
				process.StandardInput.Close();
				// Reading all output before waiting keeps a full pipe from blocking the host.
				string output = process.StandardOutput.ReadToEnd();
				// The host must exit within 60 s, or the test fails.
				Assert.True( process.WaitForExit( 60000 ) );
				return output;
			}
		}

		[Fact]
		public void AScriptRunsFromItsLaunchThroughItsMessagesToItsWin()
		{
			// Three OKs walk the script through its boxes, and three player caps then win it with
			// the silver medal named in the arguments.
			string output = RunHost( "003_MapScript Silver", "tick 1\nclick MessageBoxWindow/OK\ntick 1\nclick MessageBoxWindow/OK\ntick 1\n" +
				"click MessageBoxWindow/OK\ntick 1\ncap player\ncap player\ncap player\ntick 1\n" );

			Assert.Contains( "message box \"Welcome_Headline\": \"01_Basic_08_Welcome\"", output );
			Assert.Contains( "message box \"Task_Headline\": \"01_Basic_08_Task_01b\"", output );
			Assert.Contains( "text box \"Task_Headline\": \"01_Basic_08_Task_03\"", output );
			// Line ends are unified so the suffix matches on every platform.
			Assert.EndsWith( "state Idle; caps player 3, ai 0; mission won, medal \"Silvermedal_Won\"\n", output.Replace( "\r\n", "\n" ) );
		}

		/// <summary>
		/// The last line expected from scripts that stop at their timer.
		/// </summary>
		const string TimerStop = "The script stopped: NullReferenceException in MapSciptFunctions.ShowTimerGUILocal\n";

		/// <summary>The other scripts through the host, each as far as it goes: 014 and 017 to their win and
		/// loss; 001 (a plain skirmish's settings) to its watch of the conditions; the others through their
		/// tasks to the timer or the tower counter, whose GUI file and control are blank hidden strings.
		/// In the input, "okN" clicks the message box's OK N times.</summary>
		[Theory]
		[InlineData( "001_MapScript", "tick 1;tick 5", "state Advanced_Skirmish_TowerModeOvertime",
			"text box \"WinningConditons_Headline\": \"Winning_Conditions_ctf_ingame\"\n" )]
		[InlineData( "004_MapScript", "tick 1;ok8", "\"01_Basic_01_TaskOne_01\"", "state Basic01_023; caps player 0, ai 0\n" + TimerStop )]
		[InlineData( "005_MapScript", "tick 1;cast 6;tick 2;kill Builder;tick 2;cast 6;tick 2;kill Builder;tick 8;ok3", "\"01_Basic_02_TaskOne_04\"",
			"state Basic02_080; caps player 0, ai 0\n" + TimerStop )]
		[InlineData( "006_MapScript", "tick 1;ok8", "\"01_Basic_03_TaskOne_05\"", "state Basic03_070; caps player 0, ai 0\n" + TimerStop )]
		[InlineData( "007_MapScript", "tick 1;ok8", "\"01_Basic_04_TaskOne_06\"", "state Basic04_080; caps player 0, ai 0\n" + TimerStop )]
		[InlineData( "008_MapScript", "tick 1;ok5;look PigStand_1;tick 1;ok3;look ProductionBuilding_1;tick 1;ok3;cap player;tick 1;ok3;cap player;tick 1;ok5",
			"\"01_Basic_05_TaskThree_01\"", "state Basic05_085; caps player 0, ai 0\n" + TimerStop )]
		[InlineData( "009_MapScript", "tick 1", "", "The script stopped: NullReferenceException in MapSciptFunctions.InitNumberOfTowersGUILocal\n" )]
		[InlineData( "010_MapScript", "tick 1;tick 1", "", "state Start; caps player 0, ai 0\n" + TimerStop )]
		[InlineData( "012_MapScript", "tick 1;tick 1", "", "state Start; caps player 0, ai 0\n" + TimerStop )]
		[InlineData( "013_MapScript", "tick 1;tick 1", "", "state Start; caps player 0, ai 0\n" + TimerStop )]
		[InlineData( "014_MapScript Gold", "tick 1;cap player;cap player;cap player;tick 1", "state Spell12_20",
			"state Idle; caps player 3, ai 0; mission won, medal \"Goldmedal_Won\"\n" )]
		[InlineData( "015_MapScript", "tick 1;tick 1", "", "state Start; caps player 0, ai 0\n" + TimerStop )]
		[InlineData( "017_MapScript Gold", "tick 1;cap ai;cap ai;cap ai;tick 1", "state Spell06_20", "state Idle; caps player 0, ai 3; the map was left\n" )]
		public void AScriptGoesThroughItsTasksAsFarAsItCan( string arguments, string commands, string shown, string end )
		{
			System.Text.StringBuilder input = new System.Text.StringBuilder();
			foreach( string command in commands.Split( ';' ) )
			{
				// For example, "ok3" appends three "click MessageBoxWindow/OK" lines, each
				// followed by "tick 1". A bare "ok" would make int.Parse throw.
				if( !command.StartsWith( "ok" ) )
					input.Append( command ).Append( '\n' );
				else
					for( int n = int.Parse( command.Substring( 2 ) ); n > 0; n-- )
						input.Append( "click MessageBoxWindow/OK\ntick 1\n" );
			}
			string output = RunHost( arguments, input.ToString() ).Replace( "\r\n", "\n" );

			Assert.Contains( shown, output );
			Assert.EndsWith( end, output );
		}

		[Fact]
		public void MoveMovesAnObjectEachStepUntilItClearsTheBoundsItHadThenReportsIt()
		{
			// Creating the app sets EngineApp.Instance, which the loading and the Run below rely
			// on.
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
				// Moves the post 0.5 down each step. The callback adds it to finished once it has
				// cleared its first bounds.
				new MapSciptFunctions.MapSciptFunctions().Move( post, new Vec3( 0, 0, -0.5f ), finished.Add );
				EngineApp.Instance.Run( new StringReader( "tick 1\n" ) );

				// The sphere of radius 1 still touches its first place after four steps, not after five.
				Assert.Equal( new Vec3( 0, 0, -2.5f ), post.Position );
				Assert.Equal( new[] { post }, finished );
			}
			finally
			{
				// Deleting the map and stepping once keeps it out of later tests.
				map.SetShouldDelete();
				EngineApp.Instance.Run( new StringReader( "tick 0.1\n" ) );
			}
		}

		[Fact]
		public void TheBoxesOfAScriptLeaveWithItsMapAndAMinimizedTextBoxKeepsItsHeadline()
		{
			MenuTests.Start();
			MenuTests.LaunchableArena();
			ScreenControlManager.Instance.Controls.Add( new SkirmishWindow() );
			// Launches the arena as the skirmish window's Return key does.
			MenuTests.Input( "tick 1\nkey Return\ntick 2\n" );
			MapSciptFunctions.MapSciptFunctions script = new MapSciptFunctions.MapSciptFunctions();
			script.MakeMessageBox( "Body", "Headline", null );
			// After six seconds this box shows only its headline; its body is hidden.
			script.MakeTextBox( "Body", "Headline", 5 );

			string minimized = MenuTests.Input( "tick 6\nscreen\n" );
			Assert.Contains( "TextBoxWindow [TextBoxWindow]\n    Description [EControl] \"Body\" (hidden)\n    Text [EControl] \"Headline\"\n", minimized );
			// The arena's own box, shown first, leaves the map.
			string left = MenuTests.Input( "click MessageBoxWindow/OK\ntick 4\nscreen\n" );
			Assert.Null( GameEntities.GameMap.Instance );
			Assert.DoesNotContain( "MessageBoxWindow", left );
			Assert.DoesNotContain( "TextBoxWindow", left );
		}
	}
}
