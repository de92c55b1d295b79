using System.Collections.ObjectModel;

namespace GameSpecific
{
	/// <summary>The cup under way: the hub its games start from. On the first day position 2n meets
	/// 2n + 1; on each day after, the winners of two games of the day before meet.</summary>
	public class ContinueCupWindow : ContinueTournamentWindow
	{
		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new CupWindow(); }
		}

		protected override TournamentGameWindow CreateGameWindow()
		{
			return new CupGameWindow();
		}

		protected override DefaultMenuWindow CreateNewTournamentWindow()
		{
			return new NewCupWindow();
		}

		protected override void OnDayChanged()
		{
			ReadOnlyCollection<ReadOnlyCollection<int[]>> days = CupWindow.PositionInTournamentForDayGamePositionInGame;
			for( int day = 0; day < days.Count && day <= Settings.Day; day++ )
				for( int game = 0; game < days[ day ].Count; game++ )
					for( int n = 0; n < 2; n++ )
						days[ day ][ game ][ n ] = day == 0 ? 2 * game + n : Winner( day - 1, days[ day - 1 ][ 2 * game + n ] );
		}

		static int Winner( int day, int[] positions )
		{
			return Caps( Settings.Tournament, day, positions[ 0 ] ) > Caps( Settings.Tournament, day, positions[ 1 ] ) ? positions[ 0 ] : positions[ 1 ];
		}
	}
}
