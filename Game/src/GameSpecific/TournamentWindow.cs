using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Engine.UISystem;
using GameEntities;

namespace GameSpecific
{
	/// <summary>
	/// The window of a tournament (cup or league): its New button starts a new one, its Update
	/// button (and Return, while Update is enabled) continues the one in the profile. The one
	/// attached last gives <see cref="Settings"/> and the schedule,
	/// <see cref="PositionInTournamentForDayGamePositionInGame"/>.
	/// </summary>
	public abstract partial class TournamentWindow : DefaultMenuWindow
	{
		/// <summary>A tournament's state in the profile: how many tournaments (played side by side)
		/// and players in each, the difficulty, the player's tournament, the day to play, the AI
		/// player at each position of each tournament, and the results so far.</summary>
		[Serializable]
		public class TournamentSettings
		{
			public readonly int Tournaments;
			public readonly int PlayersPerTournament;
			public int Difficulty;
			/// <summary>The player's tournament.</summary>
			public int Tournament;
			/// <summary>The day to play: an index in the schedule.</summary>
			public int Day;
			int[][] aiPlayerIndexForTournamentPositionInTournament;
			/// <summary>The map of each game of the day, an index in the maps offered; -1 until chosen.</summary>
			public readonly int[][] CurrentDayMapForTournamentGame;
			/// <summary>The caps of each position in its game of a day, by "tournament, day, position";
			/// -2 while the game is launched and has no result.</summary>
			public readonly Dictionary<string, int> CapsForTournamentDayPositionInTournament = new Dictionary<string, int>();
			public readonly int[][] CapsWonForTournamentPositionInTournament;
			public readonly int[][] CapsLostForTournamentPositionInTournament;
			public readonly int[][] GamesPlayedForTournamentPositionInTournament;
			/// <summary>The positions that each position has beaten, once a game.</summary>
			public readonly List<int>[][] PositionsInTournamentDominatedForTournamentPositionInTournament;

			public TournamentSettings( int tournaments, int playersPerTournament )
			{
				Tournaments = tournaments;
				PlayersPerTournament = playersPerTournament;
				CurrentDayMapForTournamentGame = Table( playersPerTournament / 2, () => -1 );
				CapsWonForTournamentPositionInTournament = Table( playersPerTournament, () => 0 );
				CapsLostForTournamentPositionInTournament = Table( playersPerTournament, () => 0 );
				GamesPlayedForTournamentPositionInTournament = Table( playersPerTournament, () => 0 );
				PositionsInTournamentDominatedForTournamentPositionInTournament = Table( playersPerTournament, () => new List<int>() );
			}

			/// <summary>The AI player (an index in <see cref="AIPlayers"/>) at each position of each
			/// tournament; -1 for the player. Drawn when first read: at random among the first ones of
			/// <see cref="AIPlayers"/>, the more of them the higher the difficulty; the player takes a
			/// position of its tournament at random.</summary>
			public int[][] AIPlayerIndexForTournamentPositionInTournament
			{
				get
				{
					if( aiPlayerIndexForTournamentPositionInTournament == null )
					{
						int choice = Math.Max( 1, AIPlayers.Count * ( Difficulty + 1 ) / DifficultyMultipliers.Count );
						aiPlayerIndexForTournamentPositionInTournament = Table( PlayersPerTournament, () => Random.Next( choice ) );
						aiPlayerIndexForTournamentPositionInTournament[ Tournament ][ Random.Next( PlayersPerTournament ) ] = -1;
					}
					return aiPlayerIndexForTournamentPositionInTournament;
				}
			}

			T[][] Table<T>( int length, Func<T> value )
			{
				T[][] table = new T[ Tournaments ][];
				for( int n = 0; n < Tournaments; n++ )
				{
					table[ n ] = new T[ length ];
					for( int i = 0; i < length; i++ )
						table[ n ][ i ] = value();
				}
				return table;
			}
		}

		static TournamentSettings settings;
		static ReadOnlyCollection<ReadOnlyCollection<ReadOnlyCollection<int>>> positionInTournamentForDayGamePositionInGame;

		/// <summary>The settings of the tournament whose window was attached last.</summary>
		public static TournamentSettings Settings
		{
			get { return settings; }
		}

		/// <summary>The schedule of the tournament whose window was attached last: the positions in
		/// the tournament that meet in each game of each day.</summary>
		public static ReadOnlyCollection<ReadOnlyCollection<ReadOnlyCollection<int>>> PositionInTournamentForDayGamePositionInGame
		{
			get { return positionInTournamentForDayGamePositionInGame; }
		}

		/// <summary>The multiplier of the fame points won at each difficulty.</summary>
		public static readonly ReadOnlyCollection<float> DifficultyMultipliers = Array.AsReadOnly( new float[] { 1, 1.5f, 2 } );

		/// <summary>The AI players: the AI difficulties, in the order the map launch offers them.</summary>
		public static ReadOnlyCollection<AIDifficultyType> AIPlayers
		{
			get { return ( (List<AIDifficultyType>)MapLaunchWindow.AIDifficulties ).AsReadOnly(); }
		}

		protected abstract TournamentSettings GetSettings();

		protected abstract ReadOnlyCollection<ReadOnlyCollection<ReadOnlyCollection<int>>> GetPositionInTournamentForDayGamePositionInGame();

		protected abstract DefaultMenuWindow GetContinueTournamentWindow();

		protected abstract DefaultMenuWindow GetNewTournamentWindow();

		protected override void OnAttach()
		{
			base.OnAttach();
			settings = GetSettings();
			positionInTournamentForDayGamePositionInGame = GetPositionInTournamentForDayGamePositionInGame();
			OnDefaultAttach();
			foreach( string name in new string[] { "New", "Update" } )
			{
				EButton button = window.Controls[ name ] as EButton;
				if( button != null )
					button.Click += delegate( EButton sender ) { Open( sender.Name == "New" ? GetNewTournamentWindow() : GetContinueTournamentWindow() ); };
			}
		}

		public override bool Continue( string value )
		{
			EControl update = window.Controls[ "Update" ];
			if( update != null && !update.Enable )
				return false;
			Open( GetContinueTournamentWindow() );
			return true;
		}

		void Open( DefaultMenuWindow next )
		{
			ShowAnimation( delegate()
			{
				DetachWindow = next;
				SetShouldDetach();
			} );
		}
	}
}
