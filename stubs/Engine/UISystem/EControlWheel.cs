// Engine stand-in: the mouse wheel as Engine.UISystem controls know it. The stand-in input has no
// wheel, so nothing turns it: a control only declares what it does with a turn.
namespace Engine.UISystem
{
	public partial class EControl
	{
		/// <summary>The wheel turned over the control (up: a positive delta); whether the control took it.</summary>
		protected virtual bool OnMouseWheel( int delta )
		{
			return false;
		}
	}
}
