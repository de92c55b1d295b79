using Engine.UISystem;
using GameEntities;

namespace GameSpecific
{
	/// <summary>
	/// A window of the menus, the one shown on the menu screen (Esc) and the base of the others.
	/// The last one attached is <see cref="Instance"/>; a disabled one takes no input. Return
	/// continues, Escape exits (here: closes the window).
	/// </summary>
	public class MenuWindow : GeneralWindow
	{
		/// <summary>The map the menus show behind them. Scenes are not written, so there is none to
		/// show.</summary>
		public class BackgroundMap
		{
			public void Attached()
			{
			}

			public void Detached()
			{
			}
		}

		static MenuWindow instance;
		static readonly BackgroundMap currentMap = new BackgroundMap();

		public MenuWindow()
		{
			Name = GetType().Name;
		}

		public static MenuWindow Instance
		{
			get { return instance; }
		}

		public static BackgroundMap CurrentMap
		{
			get { return currentMap; }
		}

		/// <summary>While set, the window and its controls take no clicks or keys.</summary>
		public bool Disabled
		{
			get { return !Enable; }
			set { Enable = !value; }
		}

		/// <summary>The loading screen shows no progress bars: the stand-in loads a map at once, so
		/// there is nothing to reset.</summary>
		public static void ResetProgressBars()
		{
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			instance = this;
		}

		protected override void OnDetach()
		{
			if( instance == this )
				instance = null;
			base.OnDetach();
		}

		/// <summary>Return: goes on with what the window offers (nothing here).</summary>
		public virtual bool Continue( string value )
		{
			return false;
		}

		/// <summary>Escape: closes the window.</summary>
		public virtual bool Exit( string value )
		{
			SetShouldDetach();
			return true;
		}

		protected override bool OnKeyDown( KeyEvent e )
		{
			if( Disabled )
				return true;
			if( base.OnKeyDown( e ) )
				return true;
			if( e.Key == EKeys.Return )
				return Continue( "" );
			if( e.Key == EKeys.Escape )
				return Exit( "" );
			return false;
		}
	}
}
