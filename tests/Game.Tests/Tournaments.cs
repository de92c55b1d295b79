/*
 * Plays cups, leagues and challenges through the running program's windows, feeding input commands
 * and reading back screen dumps and the tournament settings. Each test gets a profile folder of
 * its own and the Arena resources from the constructor, and Dispose removes the folder. Play,
 * Stand and Caps carry a day's game: Play launches the map from a hub, creates one flag stand per
 * faction with the given caps, leaves through the script's message box and returns the result
 * screen. Caps then reads what day 0 recorded. Positions in a tournament index the AI player
 * array, and the human player's position is marked by -1.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Engine;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.UISystem;
using Engine.Utils;
using GameEntities;
using GameSpecific;
using Modules.CaptureTheFlag;
using Xunit;

namespace Game.Tests
{
	/// <summary>Cups, leagues and challenges through the program: the Arena map (its script's
	/// message box leaves it), two factions, three AI players, a challenge with the tournaments'
	/// fame points; the profile in a folder of its own.</summary>
	public class TournamentTests : IDisposable
	{
		/// <summary>
		/// Captured by the field initializer before the constructor replaces it, so Dispose can
		/// restore the folder other tests use.
		/// </summary>
		string directory = ProfilesWindow.Directory;

		public TournamentTests()
		{
			// A fresh GUID-named folder under the temp path keeps each test's profile apart from
			// the usual profiles and from other tests.
			ProfilesWindow.Directory = Path.Combine( Path.GetTempPath(), "TournamentTests" + Guid.NewGuid().ToString( "N" ) );
			ProfilesWindow.CurrentProfile = null;
			new EngineApp();
			Program.CreateModules();
			string folder = VirtualFileSystem.GetRealPathByVirtual( "Maps/Arena" );
			Directory.CreateDirectory( folder );
			// A minimal Arena map of class GameMap, with the compiled ArenaScript copied next to
			// it as Arena.dll.
			File.WriteAllText( Path.Combine( folder, "Arena.map" ), "type Arena\n{\n\tclass = GameMap\n}\n" );
			File.Copy( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "ArenaScript.dll" ), Path.Combine( folder, "Arena.dll" ), true );
			// Types every test needs: two factions, three difficulties, a flag and its stand, and
			// the Basics challenge whose numbers the challenge test's fame points come from.
			foreach( TextBlock block in Run.Block( "type Elves\n{\n\tclass = Faction\n}\ntype Dwarves\n{\n\tclass = Faction\n}\n" +
				"type Easy\n{\n\tclass = AIDifficulty\n}\ntype Hard\n{\n\tclass = AIDifficulty\n}\ntype Normal\n{\n\tclass = AIDifficulty\n}\n" +
				"type CtfFlag\n{\n\tclass = Flag\n}\ntype CtfStand\n{\n\tclass = FlagStand\n\tflag = CtfFlag\n}\n" +
				"type Basics\n{\n\tclass = Challenges\n\tfamePointsCupWon = 0 0\n\tleagueAdmittanceFamePoints = 0 50\n\tfamePointsLeagueWon = 30 60\n" +
				"\tmissions = Arena\n\tmissionFamePoints = 5\n\tfamePointAdditionalMultiplierWhenAllMissionsDone = 2\n}\n" ).Children )
				EntityTypes.Instance.LoadType( block );
		}

		public void Dispose()
		{
			// The folder is deleted recursively only if something was saved; the previous folder
			// and an empty current profile are restored either way.
			if( Directory.Exists( ProfilesWindow.Directory ) )
				Directory.Delete( ProfilesWindow.Directory, true );
			ProfilesWindow.Directory = directory;
			ProfilesWindow.CurrentProfile = null;
		}

		static string Input( string commands )
		{
			return Run.Captured( () => EngineApp.Instance.Run( new StringReader( commands ) ) );
		}

		static TournamentWindow.TournamentSettings Settings { get { return TournamentWindow.Settings; } }

		/// <summary>
		/// The human player's position is the one whose AI index is -1 in the current tournament;
		/// IndexOf also returns -1 if no position is marked.
		/// </summary>
		static int PlayerPosition { get { return Array.IndexOf( Settings.AIPlayerIndexForTournamentPositionInTournament[ Settings.Tournament ], -1 ); } }

		/// <summary>Plays the player's game of the day from the hub: its map is launched, the player
		/// caps so much, the opponent so much, the map is left; returns the result window's screen.</summary>
		static string Play( string hub, int playerCaps, int opponentCaps )
		{
			// Play on the hub, Return on the launch window, then two ticks for the map to load.
			Input( "click " + hub + "/Tournament/Play\ntick 1\nkey Return\ntick 2\n" );
			Assert.Equal( "Arena", GameMap.Instance.Type.Name );
			// Faction entry 0 gets the player's caps and entry 1 the opponent's; Stand turns each
			// index into a faction.
			Stand( MapLaunchWindow.Faction[ 0 ] ).Caps = playerCaps;
			Stand( MapLaunchWindow.Faction[ 1 ] ).Caps = opponentCaps;
			// OK on the script's message box leaves the map; four ticks bring up the result window
			// before the screen is dumped.
			return Input( "click MessageBoxWindow/OK\ntick 4\nscreen\n" );
		}

		/// <summary>The caps of the position in its game of the first day of the tournament.</summary>
		static int Caps( int tournament, int position )
		{
			// The key is tournament, day and position joined by comma and space: "0, 0, 2" is
			// position 2 on the first day of tournament 0.
			return Settings.CapsForTournamentDayPositionInTournament[ tournament + ", 0, " + position ];
		}

		static string[] Replays
		{
			// No replay folder yet counts as no replays.
			get { return Directory.Exists( ReplaysWindow.ReplaysDirectory ) ? Directory.GetFiles( ReplaysWindow.ReplaysDirectory ) : new string[ 0 ]; }
		}

		static string OpponentInReplay( string replay )
		{
			// ReplayInfo is private and nested, so it is built by reflection from the file path
			// and its player1Name field read the same way; in these games that field names the
			// opponent.
			object header = Activator.CreateInstance( typeof( ReplaysWindow ).GetNestedType( "ReplayInfo", System.Reflection.BindingFlags.NonPublic ), replay );
			return (string)header.GetType().GetField( "player1Name" ).GetValue( header );
		}

		static FlagStand Stand( int faction )
		{
			// Each call creates a new stand on the current map; the faction is set before
			// PostCreate so the stand is created with it.
			FlagStand stand = (FlagStand)Entities.Instance.Create( EntityTypes.Instance.GetByName( "CtfStand" ), GameMap.Instance );
			stand.Faction = MapLaunchWindow.Factions[ faction ];
			stand.PostCreate();
			return stand;
		}

		[Fact]
		public void ACupGameWonIsACupTrophyAndThePlayerMeetsTheOtherWinnerNext()
		{
			// As the single player window's Cup button does; Return continues the cup in the profile.
			ScreenControlManager.Instance.Controls.Add( new CupWindow() );
			// Tick, Return to continue the cup, tick, then a screen dump of the hub.
			string hub = Input( "tick 1\nkey Return\ntick 1\nscreen\n" );
			Assert.Contains( "Day [EControl] \"Day 1 of 2\"", hub );
			int player = PlayerPosition;

			// The player wins 3:1 and that result is stored for day 0.
			Assert.Contains( "CupResultWindow [CupResultWindow]", Play( "ContinueCupWindow", 3, 1 ) );
			Assert.Equal( 3, Caps( 0, player ) );
			// Return leaves the result window for the trophy message; Yes dismisses it and returns
			// to the hub on day 2.
			string trophy = Input( "key Return\ntick 1\nscreen\nclick InfoMessageBoxWindow/Yes\ntick 1\nscreen\n" );
			Assert.Contains( "Text [EControl] \"TournamentWon0\"", trophy );
			Assert.NotNull( ProfilesWindow.CurrentProfile.Achievements[ "Cup0" ] );
			Assert.Contains( "Day [EControl] \"Day 2 of 2\"", trophy );

			// The other semi final was played meanwhile; its winner meets the player in the final.
			int other = player < 2 ? 2 : 0;
			int winner = Caps( 0, other ) == 3 ? other : other + 1;
			// The final lists its two positions in ascending order, whichever one is the player.
			Assert.Equal( new int[] { Math.Min( player, winner ), Math.Max( player, winner ) }, CupWindow.PositionInTournamentForDayGamePositionInGame[ 1 ][ 0 ] );
			// Reloading the profile from its file shows the new day was saved, not only held in
			// memory.
			Assert.Equal( 1, ProfilesWindow.Load( ProfilesWindow.CurrentProfile.File ).CupSettings.Day );
		}

		[Fact]
		public void ALeagueWonGoesUpALeagueWithItsTrophy()
		{
			// A new league at the hardest difficulty, as the new league window's Return does.
			ProfilesWindow.CurrentProfile.Reset( ProfilesWindow.CurrentProfile.LeagueSettings, 2, 0 );
			ScreenControlManager.Instance.Controls.Add( new LeagueWindow() );
			Input( "tick 1\nclick LeagueWindow/LeagueWindow/Update\ntick 1\n" );
			// The replays already present are noted so that only this league's games are counted
			// later.
			List<string> opponents = new List<string>(), replays = new List<string>( Replays );
			for( int day = 0; day < 3; day++ )
			{
				// Before each day's game, the opponent is the other position of the player's game,
				// mapped through the AI indexes to a name.
				foreach( ReadOnlyCollection<int> game in LeagueWindow.PositionInTournamentForDayGamePositionInGame[ day ] )
					if( game.Contains( PlayerPosition ) )
						opponents.Add( TournamentWindow.AIPlayers[ Settings.AIPlayerIndexForTournamentPositionInTournament[ 0 ][ game[ game[ 0 ] == PlayerPosition ? 1 : 0 ] ] ].Name );
				// The player wins every day by 3 to the day number, so the opponent's caps are 0,
				// 1 and 2.
				Assert.Contains( "LeagueResultWindow [LeagueResultWindow]", Play( "ContinueLeagueWindow", 3, day ) );
				Input( "key Return\ntick 1\n" );
			}
			// Each game's replay names the opponent of its day.
			List<string> named = new List<string>();
			// Only replays added by these three games are read; both lists are sorted because the
			// files need not come back in play order.
			foreach( string replay in Replays )
				if( !replays.Contains( replay ) )
					named.Add( OpponentInReplay( replay ) );
			opponents.Sort();
			named.Sort();
			Assert.Equal( opponents, named );
			string trophy = Input( "screen\nclick InfoMessageBoxWindow/Yes\ntick 1\nscreen\n" );
			Assert.Contains( "Text [EControl] \"LeagueAdvanced\nFame\"", trophy );
			// Fame after the league is the 30 that famePointsLeagueWon gives the first league,
			// doubled.
			Assert.Equal( 30 * 2, ProfilesWindow.CurrentProfile.FamePoints );
			// Winning moves the profile to the next league, back on its first day.
			Assert.Equal( 1, Settings.Tournament );
			Assert.Equal( 0, Settings.Day );
			Assert.Contains( "Day [EControl] \"Day 1 of 3\"", trophy );
			Assert.Contains( "Standings [EControl] \"1. ", trophy );
		}

		[Fact]
		public void AllMissionsOfAChallengeWonAreItsTrophy()
		{
			// As the single player window's challenge button does.
			ScreenControlManager.Instance.Controls.Add( new ChallengesWindow( "Basics", null ) );
			// Tick, Return to pick the challenge, Return to launch its mission, then two ticks for
			// the map to load.
			Input( "tick 1\nkey Return\ntick 1\nkey Return\ntick 2\n" );
			ChallengeResultWindow.SetCurrentMissionWon( "Goldmedal_Won" );
			Assert.Contains( "ChallengeResultWindow [ChallengeResultWindow]", Input( "click MessageBoxWindow/OK\ntick 4\nscreen\n" ) );
			string trophy = Input( "key Return\ntick 1\nscreen\nclick InfoMessageBoxWindow/Yes\ntick 1\nscreen\n" );
			Assert.Contains( "InfoMessageBoxWindow", trophy );
			Assert.Contains( "ChallengesMissionWindow [ChallengesMissionWindow]", trophy );
			Assert.Equal( 5, ProfilesWindow.CurrentProfile.Achievements[ "Basics.Arena" ].FamePoints );
			// The only mission, Arena, is worth missionFamePoints 5; with all missions done the
			// challenge's multiplier of 2 makes 10.
			Assert.Equal( 5 * 2, ProfilesWindow.CurrentProfile.Achievements[ "Basics" ].FamePoints );
		}

		[Fact]
		public void EachPairOfALeagueMeetsOnceAndNobodyTwiceADay()
		{
			HashSet<string> pairs = new HashSet<string>();
			foreach( ReadOnlyCollection<ReadOnlyCollection<int>> day in LeagueWindow.PositionInTournamentForDayGamePositionInGame )
			{
				HashSet<int> playing = new HashSet<int>();
				foreach( ReadOnlyCollection<int> game in day )
				{
					// Add returns false for a repeat, so the checks fail on a position playing
					// twice in a day or a pair scheduled twice.
					Assert.True( playing.Add( game[ 0 ] ) && playing.Add( game[ 1 ] ) );
					Assert.True( pairs.Add( game[ 0 ] + " " + game[ 1 ] ) );
				}
			}
			// Four positions make 4 * 3 / 2 = 6 distinct pairs, all of them met over the league.
			Assert.Equal( 4 * 3 / 2, pairs.Count );
		}

		[Fact]
		public void SimulatedGamesEndAtThreeCapsThePlayerForfeitsAndStandingsRankThem()
		{
			ScreenControlManager.Instance.Controls.Add( new LeagueWindow() );
			Input( "tick 1\n" );
			int player = PlayerPosition;
			ReadOnlyCollection<int> game = TournamentWindow.PositionInTournamentForDayGamePositionInGame[ 0 ][ 0 ];
			// The game stands at 2:1 when it is simulated for tournament 1.
			int[] caps = { 2, 1 };
			TournamentResultWindow.CompleteResults( caps, 1, game );
			// Exactly one side ends on 3, neither side loses caps it had, and the total stays
			// under 6, so from 2:1 the possible ends are 3:1, 3:2 and 2:3.
			Assert.True( caps[ 0 ] == 3 ^ caps[ 1 ] == 3 );
			Assert.True( caps[ 0 ] >= 2 && caps[ 1 ] >= 1 && caps[ 0 ] + caps[ 1 ] < 6 );
			int winner = game[ caps[ 0 ] == 3 ? 0 : 1 ], loser = game[ caps[ 0 ] == 3 ? 1 : 0 ];
			// The winner has dominated just the loser, and each records the 3 caps of the win.
			Assert.Equal( new int[] { loser }, Settings.PositionsInTournamentDominatedForTournamentPositionInTournament[ 1 ][ winner ] );
			Assert.Equal( 3, Settings.CapsWonForTournamentPositionInTournament[ 1 ][ winner ] );
			Assert.Equal( 3, Settings.CapsLostForTournamentPositionInTournament[ 1 ][ loser ] );

			// The player's game, launched and never finished, is lost 0:3 when the hub shows again
			// and plays the day; the other game ended 3:2.
			foreach( ReadOnlyCollection<int> positions in TournamentWindow.PositionInTournamentForDayGamePositionInGame[ 0 ] )
			{
				if( positions.Contains( player ) )
				{
					foreach( int position in positions )
						Settings.CapsForTournamentDayPositionInTournament[ "0, 0, " + position ] = -2;
				}
				else
					TournamentResultWindow.CompleteResults( new int[] { 2, 3 }, 0, positions );
			}
			ScreenControlManager.Instance.Controls.Add( new ContinueLeagueWindow() );
			// Showing the league hub settles the day and moves to day 1.
			string hub = Input( "tick 1\nscreen\n" );
			Assert.Equal( 1, Settings.Day );
			// The player's unfinished game counts as 0 caps, and every position has one game
			// played.
			Assert.Equal( 0, Caps( 0, player ) );
			Assert.Equal( new int[] { 1, 1, 1, 1 }, Settings.GamesPlayedForTournamentPositionInTournament[ 0 ] );
			// Winners first, each pair by its cap difference: the player last.
			Assert.Contains( "4. " + ProfilesWindow.CurrentProfile.DisplayName + " 0 won 0:3\n\"", hub );
		}
	}
}
