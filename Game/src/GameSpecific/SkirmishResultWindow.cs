using System.Collections.ObjectModel;
using System.Text;
using GameEntities;

namespace GameSpecific
{
	public class SkirmishResultWindow : ResultWindow
	{
		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get
			{
				return new SkirmishWindow();
			}
		}

		protected override string GUI
		{
			get
			{
				return "GUI/SkirmishResultWindow.gui";
			}
		}

		/// <summary>Shows each side's faction with its caps, and whether the player won: the script
		/// marked the mission won, or the player's caps reached the caps to win.</summary>
		protected override void OnResultsRetrieved()
		{
			ReadOnlyCollection<FactionType> factions = MapLaunchWindow.Factions;
			StringBuilder sides = new StringBuilder();
			for( int n = 0; n < Caps.Length; n++ )
				if( MapLaunchWindow.Faction[ n ] < factions.Count )
					sides.AppendFormat( "{0}: {1}\n", factions[ MapLaunchWindow.Faction[ n ] ].Name, Caps[ n ] );
			window.Controls[ "Factions" ].Text = sides.ToString().TrimEnd( '\n' );
			bool hasWon = won != null || ( MapLaunchWindow.CapsToWin > 0 && Caps[ 0 ] == MapLaunchWindow.CapsToWin );
			window.Controls[ "Result" ].Text = hasWon ? "Won" : "Lost";
		}
	}
}
