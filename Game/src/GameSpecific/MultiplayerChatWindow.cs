using System.Collections.ObjectModel;
using Engine.MathEx;
using Engine.UISystem;
using GameEntities;

namespace GameSpecific
{
	using Matchmaking;

	/// <summary>
	/// The multiplayer lobby, which a multiplayer game returns to: logs in to the matchmaking with
	/// the current profile's multiplayer name and password (a name typed here is kept in the profile),
	/// joins the chat and shows its messages, lists the LAN games found, announces, cancels and starts
	/// one, joins the one clicked with the password typed, and shows the connection status. Leaving
	/// logs out. Its controls are made here (no GUI file).
	/// </summary>
	public class MultiplayerChatWindow : DefaultMenuWindow
	{
		EEditBox userName;
		EEditBox password;
		EControl status;
		EControl chat;
		EControl games;
		Matchmaking.Game[] listedGames;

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
			window.Name = "Multiplayer";

			Profile profile = ProfilesWindow.CurrentProfile;
			userName = AddEditBox( window, "UserName", string.IsNullOrEmpty( profile.MultiplayerUserName ) ? profile.Name : profile.MultiplayerUserName, 50, 50, 200 );
			AddButton( window, "LogIn", "Log in", 260, 50, delegate( EButton sender )
			{
				profile.MultiplayerUserName = userName.Text;
				ProfilesWindow.Save( profile );
				LogIn();
			} );
			status = Add( window, new EControl(), "Status", "", 400, 50, 300 );

			chat = Add( window, new EControl(), "Chat", "", 50, 100, 560 );
			chat.Size = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 560, 440 ) );
			EEditBox message = AddEditBox( window, "Message", "", 50, 560, 450 );
			AddButton( window, "Send", "Send", 510, 560, delegate( EButton sender )
			{
				Matchmaking.CurrentProvider.SendChatMessage( message.Text, 0xffffffff );
				message.Text = "";
			} );
			EEditBox channel = AddEditBox( window, "Channel", Matchmaking.DefaultChannel, 50, 600, 200 );
			AddButton( window, "SwitchChannel", "Switch channel", 260, 600, delegate( EButton sender ) { Matchmaking.CurrentProvider.SwitchChannel( channel.Text ); } );

			games = Add( window, new EControl(), "Games", "", 650, 100, 330 );
			games.Size = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 330, 300 ) );
			EEditBox gameName = AddEditBox( window, "GameName", "", 650, 420, 330 );
			password = AddEditBox( window, "Password", "", 650, 460, 330 );
			AddButton( window, "Announce", "Announce", 650, 500, delegate( EButton sender )
			{
				Matchmaking.CurrentProvider.AnnounceGame( 0, gameName.Text, password.Text, 0, 0, "", 2, 2, new ReadOnlyCollection<uint>( new uint[] { 0 } ) );
			} );
			AddButton( window, "Cancel", "Cancel", 820, 500, delegate( EButton sender )
			{
				Matchmaking.CurrentProvider.CancelGame();
				// Announcing stopped the search for games: it goes on.
				Matchmaking.CurrentProvider.LookForGames();
			} );
			AddButton( window, "Start", "Start", 650, 540, delegate( EButton sender )
			{
				Matchmaking.CurrentProvider.StartGame();
				Matchmaking.CurrentProvider.LookForGames();
			} );

			message.Focus();
			Matchmaking.ChatMessageReceived += OnChatMessageReceived;
			LogIn();
		}

		protected override void OnDetach()
		{
			Matchmaking.ChatMessageReceived -= OnChatMessageReceived;
			if( Matchmaking.CurrentProvider != null )
				Matchmaking.CurrentProvider.Shutdown();
			base.OnDetach();
		}

		/// <summary>Logs in (again) with the name in the box, joins the chat and looks for games.</summary>
		void LogIn()
		{
			if( Matchmaking.CurrentProvider != null )
				Matchmaking.CurrentProvider.Shutdown();
			if( !Matchmaking.LogIn( userName.Text, ProfilesWindow.CurrentProfile.MultiplayerPassword, "", "", 0 ) )
				return;
			Matchmaking.CurrentProvider.StartChat();
			Matchmaking.CurrentProvider.LookForGames();
		}

		void OnChatMessageReceived( string channel, string text )
		{
			Add( chat, new EControl(), "", channel == "" ? text : "(" + channel + ") " + text, 0, 20 * chat.Controls.Count, 560 );
		}

		/// <summary>Shows the status, and a button for each game found: a click joins it with the
		/// password typed.</summary>
		protected override void OnTick( float delta )
		{
			base.OnTick( delta );
			status.Text = Matchmaking.Status.ToString();
			if( listedGames == Matchmaking.Provider.Games )
				return;
			listedGames = Matchmaking.Provider.Games;
			while( games.Controls.Count != 0 )
				games.Controls.Remove( games.Controls[ 0 ] );
			foreach( Matchmaking.Game game in listedGames )
			{
				AddButton( games, game.Name, game.Name + " (" + game.Map + ") " + game.NumPlayers + "/" + game.MaxPlayers, 0, 40 * games.Controls.Count, delegate( EButton sender )
				{
					if( Matchmaking.CurrentProvider.JoinGame( game.ID, password.Text ) )
						return;
					ScreenControlManager.Instance.Controls.Add( new InfoMessageBoxWindow( "The game was not joined: the password is wrong, or the game is gone.", "OK", null, MessageBoxWindow.Attribute.None ) );
					// Joining stops the search for games: it goes on.
					Matchmaking.CurrentProvider.LookForGames();
				} );
			}
		}

		static T Add<T>( EControl parent, T control, string name, string text, float x, float y, float width ) where T : EControl
		{
			control.Name = name;
			control.Text = text;
			control.Position = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( x, y ) );
			control.Size = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( width, 30 ) );
			parent.Controls.Add( control );
			return control;
		}

		/// <summary>A box to type in: a click gives it the focus.</summary>
		static EEditBox AddEditBox( EControl parent, string name, string text, float x, float y, float width )
		{
			EEditBox editBox = Add( parent, new EEditBox(), name, text, x, y, width );
			editBox.MouseDown += delegate( EControl sender, EMouseButtons button ) { sender.Focus(); };
			return editBox;
		}

		static void AddButton( EControl parent, string name, string text, float x, float y, EButton.ClickDelegate click )
		{
			Add( parent, new EButton(), name, text, x, y, 160 ).Click += click;
		}
	}
}
