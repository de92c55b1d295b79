/*
 * Base for screens that launch one tournament game; the static CurrentTournament and CurrentGame
 * select which of the current day's games is played. The presets, map choice and load step all
 * read or write the tournament tables in TournamentWindow.Settings. The difficulty preset comes
 * from the AI player assigned to each tournament position in the game, with -1 marking the human
 * player. The faction preset depends on whether the human takes part, and the chosen map is stored
 * per game so repeated calls give the same file.
 */
namespace GameSpecific
{
	public abstract class TournamentGameWindow : MapLaunchWindow
	{
		public static int CurrentTournament;
		public static int CurrentGame;

		////////////////////////////////////////////////////////////////////////////////////////////////////

		protected override bool ComputerVsComputerCustomizable
		{
			get { return false; }
		}

		protected override int CapsToWinPreset
		{
			get { return 3; }
		}

		protected override System.Collections.ObjectModel.ReadOnlyCollection<GameEntities.AIDifficultyType> DifficultyPreset
		{
			get
			{
				if( TournamentWindow.Settings.AIPlayerIndexForTournamentPositionInTournament == null )
					return null;

				System.Collections.Generic.List<GameEntities.AIDifficultyType> aiPlayers = new System.Collections.Generic.List<GameEntities.AIDifficultyType>();
				foreach( int position in TournamentWindow.PositionInTournamentForDayGamePositionInGame[ TournamentWindow.Settings.Day ][ CurrentGame ] )
				{
					int aiPlayerIndex = TournamentWindow.Settings.AIPlayerIndexForTournamentPositionInTournament[ CurrentTournament ][ position ];
					if( aiPlayerIndex == -1 )
					{
						// The human (-1) goes to the front as a null difficulty and AI players
						// follow in game order; e.g. positions mapped to AI indices 2 and -1 give
						// [null, AIPlayers[2]].
						aiPlayers.Insert( 0, null );
					} else
					{
						aiPlayers.Add( TournamentWindow.AIPlayers[ aiPlayerIndex ] );
					}
				}
				return aiPlayers.AsReadOnly();
			}
		}

		protected override GameEntities.FactionType FactionPreset
		{
			get
			{
				if( TournamentWindow.Settings.AIPlayerIndexForTournamentPositionInTournament == null )
					return null;
				foreach( int position in TournamentWindow.PositionInTournamentForDayGamePositionInGame[ TournamentWindow.Settings.Day ][ CurrentGame ] )
				{
					if( TournamentWindow.Settings.AIPlayerIndexForTournamentPositionInTournament[ CurrentTournament ][ position ] == -1 )
					{
						//player
						return base.FactionPreset;
					}
				}
				// With no human in this game, every side gets the first faction.
				return Factions[ 0 ];
			}
		}

		////////////////////////////////////////////////////////////////////////////////////////////////////

		protected override string[] GetFiles()
		{
			string[] files = base.GetFiles();

			if( files.Length > 0 )
			{
			   // -1 means no map has been chosen yet; the random index is stored in Settings so
			   // later calls return the same single file.
			   if( TournamentWindow.Settings.CurrentDayMapForTournamentGame[ CurrentTournament ][ CurrentGame ] == -1 )
			   {
			      TournamentWindow.Settings.CurrentDayMapForTournamentGame[ CurrentTournament ][ CurrentGame ] = DefaultMenuWindow.Random.Next( files.Length );
			   }
			   string[] outFiles = new string[ 1 ];
			   outFiles[ 0 ] = files[ TournamentWindow.Settings.CurrentDayMapForTournamentGame[ CurrentTournament ][ CurrentGame ] ];
			   return outFiles;
			}
			return files;
		}

		////////////////////////////////////////////////////////////////////////////////////////////////////

		protected override void Load( string file )
		{
			foreach( int position in TournamentWindow.PositionInTournamentForDayGamePositionInGame[ TournamentWindow.Settings.Day ][ CurrentGame ] )
			{
				// Keys read "tournament, day, position", e.g. "0, 1, 3". -2 is written before
				// loading, and CompleteResults later overwrites it with the real caps.
				TournamentWindow.Settings.CapsForTournamentDayPositionInTournament[ CurrentTournament + ", " + TournamentWindow.Settings.Day + ", " + position ] = -2;
			}

			base.Load( file );
		}
	}
}
