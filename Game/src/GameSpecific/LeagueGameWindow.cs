/*
 * Specializes the tournament game window for league play by supplying the result window to open,
 * the GUI layout to load and the menu window used on detach.
 */
using System;
using Game;
using Engine;
using Engine.Renderer;
using Engine.MathEx;
using Engine.EntitySystem;
using Engine.UISystem;
using Engine.Utils;
using Engine.MapSystem;
using Engine.SoundSystem;
using Engine.FileSystem;
using GameEntities;
namespace GameSpecific
{
	/// <summary>
	/// Defines a <see cref="TournamentGameWindow"/> which opens the <see cref="LeagueResultWindow"/>.
	/// </summary>
	public class LeagueGameWindow : TournamentGameWindow
	{
		/// <summary>
		/// Each read builds a new result window, so every access yields a fresh instance.
		/// </summary>
		protected override ResultWindow ResultWindow
		{
			get { return new LeagueResultWindow(); }
		}

		protected override String GUI
		{
			get { return @"Windows\LeagueGameWindow.gui"; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new ContinueLeagueWindow(); }
		}
	}
}
