using GameSpecificEntities;

namespace GameSpecific
{
	/// <summary>
	/// The result window of a challenge's mission (<see cref="ChallengesMissionWindow"/> launches
	/// it): a mission that the map's script marked won is the profile's achievement
	/// "challenge.mission", worth the mission's fame points, and the trophy window follows; else
	/// the missions come back.
	/// </summary>
	public partial class ChallengeResultWindow : ResultWindow
	{
		protected override string GUI
		{
			get { return ""; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return CurrentMissionWon ? new ChallengeResultWinTrophyWindow() : (DefaultMenuWindow)new ChallengesMissionWindow(); }
		}

		protected override void OnResultsRetrieved()
		{
			if( !CurrentMissionWon )
				return;
			ChallengesType challenge = ChallengesWindow.Challenges[ ChallengesWindow.CurrentChallenge ];
			foreach( ChallengesType.Mission mission in challenge.Missions )
				if( mission.Name == ChallengesWindow.CurrentMission )
					ProfilesWindow.CurrentProfile.Achievements.Add( new Profile.Achievement( challenge.Name + "." + mission.Name, mission.FamePoints ) );
			ProfilesWindow.Save( ProfilesWindow.CurrentProfile );
		}
	}
}
