/*
 * Shows the end-of-match results for a multiplayer game. When attached, it decides whether the
 * local side won and reports that to matchmaking; when closed, it opens the multiplayer chat
 * window.
 */
namespace GameSpecific
{
	using Engine;
	using GameEntities;
	using GameSpecificEntities;
	using Matchmaking;
	using System.Runtime.CompilerServices;

	public class MultiplayerResultWindow : ResultWindow
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MultiplayerResultWindow()
		{
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnAttach()
		{
			base.OnAttach();
			// A win is either a set ResultWindow.won, or a positive CapsToWin that Caps[0] equals
			// exactly. A CapsToWin of zero or less turns the caps test off.
			bool hasWon = ResultWindow.won != null
				|| (MapLaunchWindow.CapsToWin > 0 && Caps[0] == MapLaunchWindow.CapsToWin);
			Matchmaking.AnnounceWon(hasWon);
		}

		protected override string GUI
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringCodec.DecodeBase64Text("");
			}
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new MultiplayerChatWindow();
			}
		}
	}
}
