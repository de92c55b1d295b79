namespace GameSpecific
{
	/// <summary>The window after a multiplayer game, where its players would chat (the chat of the
	/// multiplayer menus is not in this code): it leads back to the main menu.</summary>
	public class MultiplayerChatWindow : DefaultMenuWindow
	{
		protected override string GUI
		{
			get { return ""; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new MainMenuWindow(); }
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			OnDefaultAttach();
		}
	}
}
