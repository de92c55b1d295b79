// Engine stand-in: the colour a control's drawing is multiplied by (data only: nothing is drawn).
using Engine.MathEx;

namespace Engine.UISystem
{
	public partial class EControl
	{
		ColorValue colorMultiplier = new ColorValue( 1, 1, 1 );

		public ColorValue ColorMultiplier
		{
			get { return colorMultiplier; }
			set { colorMultiplier = value; }
		}
	}
}
