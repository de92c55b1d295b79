namespace GameSpecific
{
	/// <summary>
	/// The result of a challenge mission: a map script says which statistics the result shows and
	/// marks the mission won, with the medal it earned.
	/// </summary>
	public partial class ChallengeResultWindow
	{
		/// <summary>Which statistics the result shows (the names the map scripts use).</summary>
		public enum ShowStatisticsMode
		{
			Default,
			All,
			ShowAll,
			ShowEverything,
			Overall,
			FactionBars,
			ShowWithOpponent,
			TimeScore,
			Info,
			AddNewStatistics,
			OnlyBeforeVictoryOrDefeat,
			Auto,
			INFINITE,
			ST01_One,
			AULIS_DEMO,
			CloseWindow,
			Stop,
			DontShow,
			ShowNone,
			Never,
			Off,
			noStats,
		}

		static bool currentMissionWon;
		static string currentMissionMedal;

		/// <summary>Whether the script marked the current mission won.</summary>
		public static bool CurrentMissionWon { get { return currentMissionWon; } }

		/// <summary>The medal the current mission was won with; empty when won without one.</summary>
		public static string CurrentMissionMedal { get { return currentMissionMedal; } }

		/// <summary>The result window shows no statistics.</summary>
		public static void ShowStatistics( ShowStatisticsMode mode )
		{
		}

		public static void SetCurrentMissionWon()
		{
			SetCurrentMissionWon( "" );
		}

		/// <summary>Marks the current mission won with the medal; null clears the win (the scripts
		/// call it so as their mission starts).</summary>
		public static void SetCurrentMissionWon( string medal )
		{
			currentMissionWon = medal != null;
			currentMissionMedal = medal;
		}
	}
}
