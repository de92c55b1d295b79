/*
 * Requests a screen change by raising a static event that subscribed handlers act on.
 */
using System;

namespace Game
{
	public static class Screens
	{
		public static event Action<object> MainScreen;
		/// <summary>
		/// Passes null as the argument, and does nothing when no handler is subscribed.
		/// </summary>
		public static void ShowMainScreen() { if( MainScreen!=null ) MainScreen( null ); }

		public static event Action<object> MenuScreen;
		public static void ShowMenuScreen() { if( MenuScreen!=null ) MenuScreen( null ); }


	}
}
