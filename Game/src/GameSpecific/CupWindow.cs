/*
 * Supplies TournamentWindow with the current profile's cup settings, the bracket tables and the
 * windows to show next. The static constructor builds the bracket: with D =
 * sqrt(PlayersPerTournament) days, day d holds 2^(D-d-1) games of two int slots each. For 16
 * players D is 4, so the days hold 8, 4, 2 and 1 games.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GameSpecific
{
	public class CupWindow : TournamentWindow
	{
		/// <summary>
		/// Its inner arrays are the same objects wrapped read-only in positionsForDayGame, so
		/// writes here show in both tables.
		/// </summary>
		public static readonly ReadOnlyCollection<ReadOnlyCollection<int[]>> PositionInTournamentForDayGamePositionInGame;

		private static readonly ReadOnlyCollection<ReadOnlyCollection<ReadOnlyCollection<int>>> positionsForDayGame;

		protected override string GUI
		{
			get
			{
				return "";
			}
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get
			{
				return new SinglePlayerWindow();
			}
		}

		public static TournamentSettings Settings
		{
			get
			{
				return ProfilesWindow.CurrentProfile.CupSettings;
			}
		}

		/// <summary>
		/// Reads Settings, so ProfilesWindow.CurrentProfile must be set before CupWindow is first
		/// used.
		/// </summary>
		static CupWindow()
		{
			List<ReadOnlyCollection<int[]>> dayGames = new List<ReadOnlyCollection<int[]>>();
			List<ReadOnlyCollection<ReadOnlyCollection<int>>> positions = new List<ReadOnlyCollection<ReadOnlyCollection<int>>>();
			PositionInTournamentForDayGamePositionInGame = dayGames.AsReadOnly();
			positionsForDayGame = positions.AsReadOnly();
			for (int day = 0; day < Math.Sqrt(Settings.PlayersPerTournament); day++)
			{
				List<int[]> games = new List<int[]>();
				List<ReadOnlyCollection<int>> gamePositions = new List<ReadOnlyCollection<int>>();
				dayGames.Add(games.AsReadOnly());
				positions.Add(gamePositions.AsReadOnly());
				// Both bounds are doubles, so a player count that is not a perfect square gives
				// fractional limits that the comparison then rounds up.
				for (int i = 0; i < Math.Pow(2.0, Math.Sqrt(Settings.PlayersPerTournament) - day - 1.0); i++)
				{
					int[] item = new int[2];
					games.Add(item);
					gamePositions.Add(new ReadOnlyCollection<int>(item));
				}
			}
		}

		protected override TournamentSettings GetSettings()
		{
			return Settings;
		}

		protected override ReadOnlyCollection<ReadOnlyCollection<ReadOnlyCollection<int>>> GetPositionInTournamentForDayGamePositionInGame()
		{
			return positionsForDayGame;
		}

		protected override DefaultMenuWindow GetContinueTournamentWindow()
		{
			return new ContinueCupWindow();
		}

		protected override DefaultMenuWindow GetNewTournamentWindow()
		{
			return new NewCupWindow();
		}
	}
}
