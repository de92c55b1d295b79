/*
 * Shows cup results and sets the trophy outcome for the next window. After the base handling, if
 * -1 appears among the AI player indices ordered winner first, it sets CupChange to Won when -1 is
 * first and to Lost otherwise; when -1 is absent, CupChange is left unchanged.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Engine;
using Engine.UISystem;
using Engine.MathEx;
using Engine.EntitySystem;
using Engine.SoundSystem;
using GameCommon;

namespace GameSpecific
{
	public class CupResultWindow : TournamentResultWindow
	{
		protected override string GUI
		{
			get { return "GUI/ResultWindows/CupResultWindow.gui"; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new CupResultWinTrophyWindow(); }
		}

		protected override void OnWinnerAIPlayerIndexRetrieved(ReadOnlyCollection<int> aiPlayerIndicesWinnerFirst)
		{
			base.OnWinnerAIPlayerIndexRetrieved(aiPlayerIndicesWinnerFirst);
			if (aiPlayerIndicesWinnerFirst.Contains(-1))
			{
				if (aiPlayerIndicesWinnerFirst[0] == -1)
				{
					CupResultWinTrophyWindow.CupChange = CupResultWinTrophyWindow.CupChangeValue.Won;

				}
				else
				{
					CupResultWinTrophyWindow.CupChange = CupResultWinTrophyWindow.CupChangeValue.Lost;
				}
			}
		}
	}
}
