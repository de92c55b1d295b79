namespace GameSpecific
{
	public class SkirmishResultWindow : ResultWindow
	{
		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get
			{
				return new SkirmishWindow();
			}
		}

		protected override string GUI
		{
			get
			{
				return "GUI/SkirmishResultWindow.gui";
			}
		}
	}
}
