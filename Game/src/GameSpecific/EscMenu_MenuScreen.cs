/*
 * Hooks the menu and main screen events so that each one adds a new window to the shared screen
 * control list. The static constructor subscribes the handlers, and it runs once per type.
 */
using Engine.UISystem;

namespace GameSpecific
{
    [GameCommon.InitializableAttribute]
    internal class EscMenu_MenuScreen
    {
        static EscMenu_MenuScreen()
        {
            Game.Screens.MenuScreen += MenuWindow_MenuScreen;
            Game.Screens.MainScreen += MainMenuWindow_MainScreen;
        }
        
        public EscMenu_MenuScreen()
        {
        }

        /// <summary>
        /// Each time the event is raised, a fresh window instance is created and appended.
        /// </summary>
        private static void MainMenuWindow_MainScreen(object sender)
        {
            ScreenControlManager.Instance.Controls.Add(new MainMenuWindow());
        }

        private static void MenuWindow_MenuScreen(object sender)
        {
            ScreenControlManager.Instance.Controls.Add(new MenuWindow());
        }
    }	
}
