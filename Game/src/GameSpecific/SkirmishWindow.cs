/*
 * Skirmish setup screen whose Advanced button reopens it with an alternate layout and script
 * supplied by SkirmishExtendedWindow. Both are kept in static fields so the next SkirmishWindow
 * instance picks them up.
 */
namespace GameSpecific
{
	public class SkirmishWindow : MapLaunchWindow
	{
		private static object extendedGUI;
		private static object script;

		protected override ResultWindow ResultWindow
		{
			get
			{
				return new SkirmishResultWindow();
			}
		}

		protected override string GUI
		{
			get
			{
				return (string)( extendedGUI ?? "GUI/SkirmishWindow.gui" );
			}
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get
			{
				return new SinglePlayerWindow();
			}
		}

		protected override string Script
		{
			get
			{
				return (string)script;
			}
		}

		protected override void OnAttach()
		{
			base.OnAttach();

			//extended button
			{
				string buttonGUI = null;
				extendedGUI = null;
				System.Collections.ObjectModel.ReadOnlyCollection<string> extended = SkirmishExtendedWindow.BindToButton( window.Controls[ "Advanced" ], delegate( Engine.UISystem.EButton sender )
				{
					extendedGUI = buttonGUI;
					ShowAnimation( delegate()
					{
						DetachWindow = new SkirmishWindow();
						SetShouldDetach();
					} );
				} );
				// The click delegate captures the variable buttonGUI, not its value. So this
				// assignment, made after binding, is what a later click copies into extendedGUI.
				buttonGUI = extended[ 0 ];
				script = extended[ 1 ];
			}
		}

		protected override string[] GetFiles()
		{
			return base.GetFiles();
		}
	}
}
