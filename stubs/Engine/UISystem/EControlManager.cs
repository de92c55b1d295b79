// Engine stand-in: the screen a control is shown on (its control manager).
namespace Engine.UISystem
{
	public partial class EControl
	{
		/// <summary>The screen that the control is attached to, through its parents; null when it is
		/// not on the screen.</summary>
		public ScreenControlManager GetControlManager
		{
			get
			{
				EControl control = this;
				while( control.parent != null )
					control = control.parent;
				return control as ScreenControlManager;
			}
		}
	}
}
