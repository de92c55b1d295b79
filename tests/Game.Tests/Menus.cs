/*
 * Shared start-up helpers plus the menu and profile tests. Start builds the engine app, the
 * modules and the main screen without running the loop. Input runs the app over a command string
 * and returns its captured output. LaunchableArena writes an arena map and copies its script into
 * the data folder, then loads the two factions and sets the launch window's choices. ProfileTests
 * points ProfilesWindow at a fresh temporary folder for each test and restores the previous one
 * afterwards.
 */
using System;
using System.IO;
using Engine;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.MathEx;
using Engine.UISystem;
using GameEntities;
using GameSpecific;
using Xunit;

namespace Game.Tests
{
	public class MenuTests
	{
		/// <summary>The program's start without the loop: the app, the modules, the main screen.</summary>
		internal static void Start()
		{
			new EngineApp();
			Program.CreateModules();
			Screens.ShowMainScreen();
		}

		internal static string Input( string commands )
		{
			// The app runs until the commands run out, and any output, such as a "screen" dump,
			// comes back as text.
			return Run.Captured( () => EngineApp.Instance.Run( new StringReader( commands ) ) );
		}

		/// <summary>The arena map and its script in the data folder; the player plays the elves in blue.</summary>
		internal static FactionType LaunchableArena()
		{
			string folder = VirtualFileSystem.GetRealPathByVirtual( "Maps/Arena" );
			// CreateDirectory does nothing if the folder exists, and Copy overwrites, so repeated
			// runs reuse the same folder.
			Directory.CreateDirectory( folder );
			File.WriteAllText( Path.Combine( folder, "Arena.map" ), "type Arena\n{\n\tclass = GameMap\n}\n" );
			File.Copy( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "ArenaScript.dll" ), Path.Combine( folder, "Arena.dll" ), true );
			foreach( string name in new string[] { "Elves", "Dwarves" } )
				EntityTypes.Instance.LoadType( Run.Block( "type " + name + "\n{\n\tclass = Faction\n}\n" ).Children[ 0 ] );
			FactionType elves = (FactionType)EntityTypes.Instance.GetByName( "Elves" );
			// The choices, as the window's combos make them: the player plays the elves in blue.
			MapLaunchWindow.Faction[ 0 ] = MapLaunchWindow.Factions.IndexOf( elves );
			// Slot 0 is the player and slot 1 is the opponent, both as indices into the launch
			// window's faction list.
			MapLaunchWindow.Faction[ 1 ] = MapLaunchWindow.Factions.IndexOf( (FactionType)EntityTypes.Instance.GetByName( "Dwarves" ) );
			// The skirmish test checks that this choice gives the elves blue, (0, 0, 1).
			MapLaunchWindow.Settings.Color[ 0 ] = 1;
			return elves;
		}

		[Fact]
		public void MainMenuOpensTheSinglePlayerHubAndEscapeLeavesEachScreen()
		{
			Start();
			string output = Input( "tick 1\nclick MainMenuWindow/MainMenu/SinglePlayer\ntick 1\nscreen\nkey Escape\ntick 1\nscreen\n" );
			// Each "screen" dump starts with the manager's header, so splitting on it gives one
			// string per dump.
			string[] screens = output.Split( new string[] { "(unnamed) [ScreenControlManager]" }, StringSplitOptions.RemoveEmptyEntries );
			Assert.StartsWith( "\n  SinglePlayerWindow [SinglePlayerWindow]", screens[ 0 ] );
			Assert.DoesNotContain( "MainMenuWindow", screens[ 0 ] );
			Assert.StartsWith( "\n  MainMenuWindow [MainMenuWindow]", screens[ 1 ] );

			Screens.ShowMenuScreen();
			Assert.Contains( "MenuWindow [MenuWindow]", Input( "screen\n" ) );
			Assert.DoesNotContain( "MenuWindow [MenuWindow]", Input( "key Escape\ntick 0.1\nscreen\n" ) );
		}

		[Fact]
		public void SkirmishLaunchesTheMapWithItsScriptAndShowsTheResultOnceTheMapIsLeft()
		{
			Start();
			FactionType elves = LaunchableArena();

			// As the single player window's Skirmish button does.
			ScreenControlManager.Instance.Controls.Add( new SkirmishWindow() );
			// The script's text shows once the launch finishes.
			string launched = Input( "tick 1\nkey Return\ntick 2\nscreen\n" );
			Assert.Contains( "Text [EControl] \"The arena's script runs.\"", launched );
			Assert.DoesNotContain( "SkirmishWindow", launched );
			Assert.Equal( "Arena", GameMap.Instance.Type.Name );
			Assert.Same( elves, PlayerAvatar.Faction );
			Assert.Equal( new ColorValue( 0, 0, 1 ), elves.Color );
			Assert.False( GameEntities.Input.Enabled );

			// As a script marks its mission won; the map left before its countdown ends takes the countdown
			// with it, and the game's input stays off in the menus.
			ChallengeResultWindow.SetCurrentMissionWon( "" );
			string left = Input( "click MessageBoxWindow/OK\ntick 1\nscreen\n" );
			Assert.Null( GameMap.Instance );
			Assert.DoesNotContain( "[ETextBox]", left );
			// Four more seconds would have ended the countdown if it had stayed.
			Input( "tick 4\n" );
			Assert.False( GameEntities.Input.Enabled );
			Assert.Contains( "SkirmishResultWindow [SkirmishResultWindow]", left );
			Assert.Contains( "Factions [EControl] \"Elves: 0\nDwarves: 0\"", left );
			Assert.Contains( "Result [EControl] \"Won\"", left );
		}

		[Fact]
		public void ResultWindowShowsOnceAndContinuesToItsWindow()
		{
			Start();
			// The main screen shows this result window once, then clears the static. Return
			// continues to the skirmish window.
			MainMenuWindow.ResultWindow = new SkirmishResultWindow();
			Screens.ShowMainScreen();
			string output = Input( "tick 0.1\nscreen\nkey Return\ntick 1\nscreen\n" );
			string[] screens = output.Split( new string[] { "(unnamed) [ScreenControlManager]" }, StringSplitOptions.RemoveEmptyEntries );
			Assert.Contains( "SkirmishResultWindow", screens[ 0 ] );
			Assert.Contains( "SkirmishWindow [SkirmishWindow]", screens[ 1 ] );
			Assert.DoesNotContain( "Result", screens[ 1 ] );
			Assert.Null( MainMenuWindow.ResultWindow );
		}
	}

	public class ProfileTests : IDisposable
	{
		/// <summary>
		/// Holds the original folder, which Dispose restores.
		/// </summary>
		string directory = ProfilesWindow.Directory;

		public ProfileTests()
		{
			// A GUID per test keeps runs from sharing profile files.
			ProfilesWindow.Directory = Path.Combine( Path.GetTempPath(), "ProfileTests" + Guid.NewGuid().ToString( "N" ) );
			ProfilesWindow.CurrentProfile = null;
		}

		public void Dispose()
		{
			if( Directory.Exists( ProfilesWindow.Directory ) )
				Directory.Delete( ProfilesWindow.Directory, true );
			ProfilesWindow.Directory = directory;
			ProfilesWindow.CurrentProfile = null;
		}

		[Fact]
		public void ASavedProfileLoadsBackAsTheCurrentOne()
		{
			Profile profile = new Profile();
			profile.Name = "Ann";
			profile.Achievements.Add( new Profile.Achievement( "Cup0", 10, 1.5f ) );
			profile.MapLaunchSettings.Color[ 0 ] = 1;
			profile.MultiplayerPassword = "s3cret";
			Assert.True( ProfilesWindow.Save( profile ) );
			// The multiplayer password is not written to the file.
			Assert.DoesNotContain( "s3cret", File.ReadAllText( Path.Combine( ProfilesWindow.Directory, profile.File + "." + ProfilesWindow.Extension ) ) );

			// Save makes the profile current, but this is another object equal to it, so it comes
			// back through the file.
			Profile loaded = ProfilesWindow.CurrentProfile;
			Assert.Equal( profile, loaded );
			Assert.NotSame( profile, loaded );
			Assert.Equal( "Ann", loaded.DisplayName );
			// 10 points at multiplier 1.5 gives 15.
			Assert.Equal( 15, loaded.FamePoints );
			Assert.Equal( 1, loaded.MapLaunchSettings.Color[ 0 ] );
		}

		[Fact]
		public void AchievementsKeepTheBestPerNameAndFameIsTheTruncatedWeightedSum()
		{
			Profile profile = new Profile();
			// Add returns the collection, so the adds chain. The second League0 entry leaves the
			// first's 10 fame points in place.
			profile.Achievements.Add( new Profile.Achievement( "League0", 10 ) ).Add( new Profile.Achievement( "League0", 5, 2 ) );
			Assert.Equal( 10, profile.Achievements[ "League0" ].FamePoints );
			// The League0 entry with multiplier 3 replaces the earlier one, so two names remain.
			profile.Achievements.Add( new Profile.Achievement( "League0", 4, 3 ) ).Add( new Profile.Achievement( "Cup1", 3, 0.5f ) );
			Assert.Equal( 2, profile.Achievements.Count );
			Assert.Equal( 3, profile.Achievements[ "League0" ].Multiplier );
			// 4 x 3 + 3 x 0.5 = 13.5
			Assert.Equal( 13, profile.FamePoints );
		}

		[Fact]
		public void ProfilesAreEqualByTheirFileAndANameTakenGetsANumber()
		{
			Profile first = new Profile();
			first.Name = "Bob";
			Profile second = new Profile();
			second.Name = "Bob";
			Assert.True( first == second );
			Assert.Single( new System.Collections.Generic.HashSet<Profile> { first, second } );
			// A new profile with nothing set fails to save.
			Assert.False( new Profile().Save( ProfilesWindow.Directory, ProfilesWindow.Extension ) );

			ProfilesWindow.Save( first );
			// The second profile with the same name is saved under that name with 0 appended, so
			// the two profiles are no longer equal.
			ProfilesWindow.Save( second );
			Assert.Equal( "Bob", first.File );
			Assert.Equal( "Bob0", second.File );
			Assert.True( first != second );
			Assert.Equal( second, ProfilesWindow.Load( "Bob0" ) );
		}
	}
}
