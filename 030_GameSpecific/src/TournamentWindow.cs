using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GameSpecific
{
	/// <summary>
	/// The hub of a tournament (cup or league): its settings kept in the profile, the games of each
	/// day, and the windows that continue a tournament or start a new one. The one attached last
	/// gives <see cref="Settings"/>.
	/// </summary>
	public abstract partial class TournamentWindow : DefaultMenuWindow
	{
		/// <summary>A tournament's state in the profile: how many tournaments and players, the
		/// difficulty and tournament chosen, and the AI player at each position of each tournament
		/// (-1: the player).</summary>
		[Serializable]
		public class TournamentSettings
		{
			public readonly int Tournaments;
			public readonly int PlayersPerTournament;
			public int Difficulty;
			public int Tournament;
			public readonly int[][] AIPlayerIndexForTournamentPositionInTournament;

			public TournamentSettings( int tournaments, int playersPerTournament )
			{
				Tournaments = tournaments;
				PlayersPerTournament = playersPerTournament;
				AIPlayerIndexForTournamentPositionInTournament = new int[ tournaments ][];
				for( int n = 0; n < tournaments; n++ )
					AIPlayerIndexForTournamentPositionInTournament[ n ] = new int[ playersPerTournament ];
			}
		}

		static TournamentSettings settings;

		/// <summary>The settings of the tournament whose window was attached last.</summary>
		public static TournamentSettings Settings
		{
			get { return settings; }
		}

		/// <summary>The multiplier of the fame points won at each difficulty.</summary>
		public static readonly ReadOnlyCollection<float> DifficultyMultipliers = new List<float>().AsReadOnly();

		protected abstract TournamentSettings GetSettings();

		protected abstract ReadOnlyCollection<ReadOnlyCollection<ReadOnlyCollection<int>>> GetPositionInTournamentForDayGamePositionInGame();

		protected abstract DefaultMenuWindow GetContinueTournamentWindow();

		protected abstract DefaultMenuWindow GetNewTournamentWindow();

		protected override void OnAttach()
		{
			base.OnAttach();
			settings = GetSettings();
			OnDefaultAttach();
		}
	}
}
