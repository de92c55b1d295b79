// Engine stand-in: Engine.UISystem.EMiniMap, the map seen from above. Each map object gets its icon;
// the listeners of DrawConditionalIcon decide whether it also gets its conditional one (the stand-in
// draws nothing, and the program shows no minimap).
using Engine.MapSystem;

namespace Engine.UISystem
{
	public class EMiniMap : EControl
	{
		public delegate void DrawConditionalIconDelegate( MapObject mapObject, ref bool draw );

		public static event DrawConditionalIconDelegate DrawConditionalIcon;
	}
}
