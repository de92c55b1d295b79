using System;
using System.Collections.Generic;

namespace GameSpecific
{
	/// <summary>The league under way: the hub its games start from. Once its last day is played the
	/// season ends: the winner of the player's league goes up a league, the last one down (but not
	/// from the first league); <see cref="LeagueResultWinTrophyWindow"/> tells of it, and a new
	/// season starts.</summary>
	public class ContinueLeagueWindow : ContinueTournamentWindow
	{
		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new LeagueWindow(); }
		}

		protected override TournamentGameWindow CreateGameWindow()
		{
			return new LeagueGameWindow();
		}

		protected override DefaultMenuWindow CreateNewTournamentWindow()
		{
			return new NewLeagueWindow();
		}

		protected override void OnDayChanged()
		{
			if( Settings.Day < Days )
				return;
			List<int> standings = Standings( Settings.Tournament );
			int player = Array.IndexOf( Settings.AIPlayerIndexForTournamentPositionInTournament[ Settings.Tournament ], -1 );
			int change = standings[ 0 ] == player ? 1 : standings[ standings.Count - 1 ] == player && Settings.Tournament > 0 ? -1 : 0;
			int tournament = Settings.Tournament + change;
			ProfilesWindow.CurrentProfile.Reset( Settings, Settings.Difficulty, Math.Min( tournament, Settings.Tournaments - 1 ) );
			// The trophy window tells the title (the last league won) by a league past the last, and puts it back.
			Settings.Tournament = tournament;
			LeagueResultWinTrophyWindow.LeagueChange = change;
			DetachWindow = new LeagueResultWinTrophyWindow();
			SetShouldDetach();
		}
	}
}
