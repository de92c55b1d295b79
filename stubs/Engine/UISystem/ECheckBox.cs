// Engine stand-in: Engine.UISystem.ECheckBox, a control that is checked or not.
namespace Engine.UISystem
{
	public class ECheckBox : EControl
	{
		public bool Checked { get; set; }
	}
}
