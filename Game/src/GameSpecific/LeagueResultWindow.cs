using System;
using Game;
using Engine;
using Engine.Renderer;
using Engine.MathEx;
using Engine.EntitySystem;
using Engine.UISystem;
using Engine.Utils;
using Engine.SoundSystem;
using Engine.FileSystem;
using Engine.MapSystem;
using GameEntities;
namespace GameSpecific
{
	/// <summary>
	/// Defines a <see cref="TournamentResultWindow"/> which is destinct for players playing a challenge of all anarchy league, opening the <see cref="LeagueResultWinTrophyWindow"/>.
	/// </summary>
	public class LeagueResultWindow : TournamentResultWindow
	{
		protected override String GUI
		{
			get { return @"Windows\LeagueResultWindow.gui"; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new ContinueLeagueWindow(); }
		}
	}
}
