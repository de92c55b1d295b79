/*
 * Sets up a tournament game window for cup play: it loads the cup game GUI, supplies a cup result
 * window for results, and names the continue-cup window as its default detach window.
 */
#region Using Directives
using Engine;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.SoundSystem;
using Engine.UISystem;
using Engine.Utils;
using Engine.MathEx;
using GameEntities;
using GameCommon;
#endregion

namespace GameSpecific
{
	public class CupGameWindow : TournamentGameWindow
	{
		protected override ResultWindow ResultWindow
		{ get { return new CupResultWindow(); } }

		protected override string GUI
		{
			get { return "GUI/GameWindows/CupGameWindow.gui"; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new ContinueCupWindow(); }
		}
	}
}
