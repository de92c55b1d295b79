using Engine;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;

namespace GameSpecific
{
	/// <summary>
	/// The main screen: the current profile's name and the buttons to the windows that nothing
	/// else reaches. After a map the result window that the launch left in
	/// <see cref="ResultWindow"/> is shown instead. Its controls are made here (no GUI file).
	/// </summary>
	public class MainMenuWindow : DefaultMenuWindow
	{
		/// <summary>The window to show once the launched map is left; shown once.</summary>
		public static ResultWindow ResultWindow;

		protected override string GUI
		{
			get { return ""; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return null; }
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			if( ResultWindow != null )
			{
				DetachWindow = ResultWindow;
				ResultWindow = null;
				SetShouldDetach();
				return;
			}
			OnDefaultAttach();
			window.Name = "MainMenu";

			EControl profile = new EControl();
			profile.Name = "Profile";
			profile.Text = ProfilesWindow.CurrentProfile.DisplayName;
			window.Controls.Add( profile );

			AddButton( "SinglePlayer", "Single player", delegate() { return new SinglePlayerWindow(); } );
			AddButton( "Multiplayer", "Multiplayer", delegate() { return new MultiplayerChatWindow(); } );
			AddButton( "Options", "Options", delegate() { return new OptionsWindow(); } );
			AddButton( "Credits", "Credits", delegate() { return new CreditsWindow(); } );
			EButton exit = AddButton( "Exit", "Exit", null );
			exit.Click += delegate( EButton sender ) { Exit( "" ); };
		}

		delegate DefaultMenuWindow CreateWindowDelegate();

		EButton AddButton( string name, string text, CreateWindowDelegate createWindow )
		{
			EButton button = new EButton();
			button.Name = name;
			button.Text = text;
			button.HorizontalAlign = HorizontalAlign.Center;
			button.Size = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 230, 40 ) );
			button.Position = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 0, 250 + 50 * ( window.Controls.Count - 1 ) ) );
			if( createWindow != null )
			{
				button.Click += delegate( EButton sender )
				{
					ShowAnimation( delegate()
					{
						DetachWindow = createWindow();
						SetShouldDetach();
					} );
				};
			}
			window.Controls.Add( button );
			return button;
		}

		/// <summary>Leaving the main screen ends the program.</summary>
		public override bool Exit( string value )
		{
			EngineApp.Instance.SetNeedExit();
			return true;
		}
	}
}
