using System;

namespace GameSpecific
{
	/// <summary>
	/// The settings of the advanced skirmish that its map script plays by: the modes (towers, time,
	/// flags), their limits, and what happens when the time is up. The advanced skirmish's GUI, which
	/// would set them, is not shipped: they stay as a plain skirmish has them (flags up to the caps
	/// to win, no towers, no time limit).
	/// </summary>
	public static partial class SkirmishExtendedWindow
	{
		public enum FlagCountTypes
		{
			/// <summary>No flags: the flags are hidden.</summary>
			NoFlags,
			/// <summary>The first to the caps to win (MapLaunchWindow.CapsToWin) wins.</summary>
			FlagLimit,
		}

		public enum TimeLimitTypes
		{
			/// <summary>The match stops when the time is up, and the counts decide.</summary>
			StopMatch,
		}

		public static bool TowerModeActive;
		public static bool TimeModeActive;
		public static FlagCountTypes FlagCountType = FlagCountTypes.FlagLimit;
		public static TimeLimitTypes TimeLimitType;

		/// <summary>The time of the match, in seconds.</summary>
		public static float TimeLimit;

		/// <summary>The time to build towers in before the match, in seconds.</summary>
		public static float BuildingTime;

		/// <summary>The towers a side must keep to stay in the game.</summary>
		public static int MinimumTowers;

		/// <summary>The limit of buildings of a type (an index of the limited types) for the player's
		/// side or the other: the advanced skirmish keeps the limit the map gives.</summary>
		public static void LimitBuildingsPerType( int buildingType, bool player, ref int limit )
		{
		}
	}
}
