/*
 * Runs the tutorials and challenges 056 to 065 through the map host with the Silver argument. Each
 * test builds its command text from helpers: Ok clicks a message box, Click selects objects
 * through the game window, and Repeat repeats a line. It then checks texts in the transcript and
 * the final state line formatted from Won.
 */
using System;
using Xunit;

namespace Game.Tests
{
	/// <summary>The map scripts 056 to 065, each run through the map host from its launch to its end.</summary>
	public class MapScripts3Tests
	{
		/// <summary>
		/// One OK click, then one second, so the script can show its next box.
		/// </summary>
		const string Ok = "click MessageBoxWindow/OK\ntick 1";
		/// <summary>
		/// {0} is the player's cap count. The medal is an empty string in these scripts.
		/// </summary>
		const string Won = "state Idle; caps player {0}, ai 0; mission won, medal \"\"\n";

		static string Run( string script, params string[] lines )
		{
			// Every run starts and ends with a one-second step. For example, Run("061_MapScript",
			// Ok) sends "tick 1\nclick MessageBoxWindow/OK\ntick 1\ntick 1\n".
			return MapScriptTests.RunHost( script + " Silver", "tick 1\n" + string.Join( "\n", lines ) + "\ntick 1\n" ).Replace( "\r\n", "\n" );
		}

		/// <summary>Clicks each object into the map, then steps.</summary>
		static string Click( params string[] names )
		{
			// Click("A", "B") gives "look A\nclick GameWindow\nlook B\nclick GameWindow\ntick 1":
			// one step after all the clicks.
			return string.Join( "\n", Array.ConvertAll( names, name => "look " + name + "\nclick GameWindow" ) ) + "\ntick 1";
		}

		static string Repeat( string line, int times )
		{
			// The new array holds `times` null entries, each replaced by the line, so Repeat("go
			// Region_3", 2) gives "go Region_3\ngo Region_3", and 0 gives an empty string.
			return string.Join( "\n", Array.ConvertAll( new string[ times ], empty => line ) );
		}

		[Fact]
		public void TheCameraTutorialIsWonByClickingItsObjectsThroughTheMouseRay()
		{
			// "count ClickingBox" prints how many such objects exist, which appears as
			// "ClickingBox: 1" in the expected transcript.
			string output = Run( "056_MapScript", Ok, Ok, Ok, Click( "PowerPlant_0" ), "count ClickingBox", Click( "ClickingBox_0" ), Ok, Ok,
				Click( "PowerPlant_0", "PowerPlant_1" ), Ok, Ok, Ok, Ok, Click( "PowerPlant_0", "PowerPlant_1", "ClickingBox_0" ), Ok,
				Click( "RessourceTower" ) );

			// The power plant clicked during the first task is not its target: the task waits for the box.
			Assert.Contains( "\"00_T_01_Camera_TaskOne_03\"\nselected PowerPlant_0\nClickingBox: 1\nselected ClickingBox_0\nstate Idle; caps player 0, ai 0\n" +
				"message box \"Task_Fullfilled_Headline\": \"00_T_01_Camera_TaskOne_04\"", output );
			Assert.Contains( "text box \"Task_Headline\": \"00_T_01_Camera_TaskFour_02\"", output );
			Assert.EndsWith( string.Format( Won, 0 ), output );
		}

		[Fact]
		public void TheMovementTutorialIsWonByLeadingUnitsThroughItsRegionsAndTheFlagHome()
		{
			// Two casts with steps between them, used twice in the run.
			string twoMore = "tick 1\ncast 1\ntick 3\ncast 1\ntick 1";
			string output = Run( "057_MapScript", Ok, "cast 1\ntick 6", Ok, Ok, "go Region_1\ntick 1\ngo Region_2\ntick 1", Ok,
				"go Region_18\ntick 1\ncap player\ntick 1", Ok, "cast 1\ntick 1\ngo Region_11\ngo Region_22\ntick 1", Ok,
				Repeat( "go Region_3", 2 ), twoMore, Repeat( "go Region_6", 2 ), twoMore, Ok, Repeat( "go Region_14", 2 ), "tick 1",
				Repeat( "go Region_15", 2 ), Repeat( "go Region_4", 2 ), "tick 1", Repeat( "go Region_16", 2 ), Repeat( "go Region_5", 2 ),
				"tick 1\ncap player\ntick 1", Repeat( "go Region_17", 4 ), "tick 1", Repeat( "go Region_7", 2 ), Repeat( "go Region_8", 2 ),
				"tick 1", Repeat( "go Region_9", 2 ), Repeat( "go Region_10", 2 ), "tick 1", Repeat( "go Region_13", 2 ), Repeat( "go Region_12", 2 ) );

			Assert.Contains( "text box \"Task_Headline\": \"00_T_02_Movement_TaskFour_06\"", output );
			// The last task's text box shows in the step that wins the map.
			Assert.EndsWith( string.Format( Won, 2 ) + "text box \"Task_Headline\": \"00_T_02_Movement_TaskFour_07\"\n", output );
		}

		[Fact]
		public void TheSpellsTutorialIsWonByThreeCapsOnceTheHunterReachedItsRegion()
		{
			// The hunter's region is reached with "go Region_1" before the three caps.
			string output = Run( "058_MapScript", Ok, "cast 6\ntick 1", Ok, Ok, "kill Builder\ntick 1", Ok, "cast 6\ntick 1", Ok,
				"kill Builder\ntick 1\ncast 0\ntick 2", Ok, Ok, Ok, "go Region_1\ntick 1", Ok, "cap player\ntick 1", Ok, Ok, "cap player\ncap player" );

			Assert.Contains( "message box \"Task_Headline\": \"00_T_03_Spells_TaskThree_08\"", output );
			Assert.EndsWith( string.Format( Won, 3 ), output );
		}

		[Fact]
		public void TheCappingTutorialStartsAgainWhenTheFlagGoesHomeUncappedAndIsWonByACap()
		{
			// The AI's cap after the hunter dies sends the flag home uncapped, and the tutorial
			// starts again. This is why state Tutorial04_070 appears before the win.
			string output = Run( "059_MapScript", Ok, Ok, "cast 6\ntick 1\nkill Builder\ntick 1\ncast 0\ntick 1\ngo PigStand_1\ntick 1", Ok,
				"kill Hunter\ncap ai\ntick 1", Ok, "cast 0\ntick 1\ncap player\ntick 1", Ok );

			Assert.Contains( "message box \"Task_Headline\": \"00_T_04_Capping_TaskOne_08\"", output );
			Assert.Contains( "state Tutorial04_070", output );
			Assert.Contains( "state Idle; caps player 1, ai 0; mission won, medal \"\"\n", output );
		}

		[Fact]
		public void TheFightingTutorialIsWonAfterItsKillsAndItsWaveWhenAUnitReachesTheLastRegion()
		{
			// Eight "enemy Scout" lines in one step keep the wave going until the unit reaches
			// Region_33.
			string output = Run( "060_MapScript", Ok, "cast 2\ngo Region_0\ntick 1\nenemy Scout\nenemy Scout", Ok, "kill Scout\ntick 1", Ok,
				"cast 2\ntick 3\ncast 2", Repeat( "go Region_3", 2 ), "tick 1", Ok, Repeat( "enemy Scout", 8 ), "tick 1\nkill Scout\ntick 2",
				Ok, Ok, Ok, Ok, "cast 2\ngo Region_3\ntick 1\ngo Region_33" );

			Assert.Contains( "message box \"Task_Headline\": \"00_T_05_Fighting_TaskThree_02\"", output );
			Assert.EndsWith( string.Format( Won, 0 ), output );
		}

		[Fact]
		public void TheFightingTutorialsWaveEndsWhenMoreThanEightEnemiesCameInOneStep()
		{
			// The same run as above, but with nine enemies in one step instead of eight, which
			// ends the wave at the second task.
			string output = Run( "060_MapScript", Ok, "cast 2\ngo Region_0\ntick 1\nenemy Scout\nenemy Scout", Ok, "kill Scout\ntick 1", Ok,
				"cast 2\ntick 3\ncast 2", Repeat( "go Region_3", 2 ), "tick 1", Ok, Repeat( "enemy Scout", 9 ) );

			Assert.Contains( "text box \"Task_Headline\": \"00_T_05_Fighting_TaskTwo_03\"", output );
		}

		[Fact]
		public void TheCaptureTheFlagTutorialIsWonByThreeCaps()
		{
			string output = Run( "061_MapScript", Ok, Ok, Ok, "cap player\ncap player\ncap player" );

			Assert.Contains( "text box \"Task_Headline\": \"00_T_06_CaptureTheFlag_TaskFour_04\"", output );
			Assert.EndsWith( string.Format( Won, 3 ), output );
		}

		[Fact]
		public void TheTestCentrePanelCastsTheEnemySpellsAndRemovesUnitsAndTowers()
		{
			// Each panel button is followed by a step and counts. Buttons 0 and 6 give one hunter
			// and two builders, 7 removes both kinds, and 8 removes the tower.
			string output = Run( "062_MapScript", Ok, "click EnemyTestCenter/0\nclick EnemyTestCenter/6\ntick 1\ncount Hunter\ncount Builder",
				"click EnemyTestCenter/7\ntick 1\ncount Hunter\ncount Builder\ncount SpellTowerA_Speed",
				"click EnemyTestCenter/8\ntick 1\ncount SpellTowerA_Speed\ncount RessourceTower" );

			Assert.Contains( "message box \"Description_Headline\": \"TestCenter_Welcome\"", output );
			Assert.EndsWith( "Hunter: 1\nBuilder: 2\nHunter: 0\nBuilder: 0\nSpellTowerA_Speed: 1\nSpellTowerA_Speed: 0\nRessourceTower: 1\n", output );
		}

		/// <summary>The time and tower challenges show the timer first, whose GUI file and control are
		/// named by blank hidden strings: they stop there.</summary>
		[Theory]
		[InlineData( "063_MapScript" )]
		[InlineData( "064_MapScript" )]
		[InlineData( "065_MapScript" )]
		public void TheTimedChallengesStopAtTheTimerWhoseControlIsABlankHiddenString( string script )
		{
			// Every challenge stops after its first OK with the same two last lines.
			Assert.EndsWith( "state Start; caps player 0, ai 0\nThe script stopped: NullReferenceException in MapSciptFunctions.ShowTimerGUILocal\n",
				Run( script, Ok ) );
		}
	}
}
