// Engine stand-in: Engine.UISystem.EMiniMap, the map seen from above. Each map object gets its icon;
// the listeners of DrawConditionalIcon decide whether it also gets its conditional one (the stand-in
// draws nothing: IsConditionalIconDrawn is what the minimap asks for each object).
using Engine.MapSystem;

namespace Engine.UISystem
{
	public class EMiniMap : EControl
	{
		public delegate void DrawConditionalIconDelegate( MapObject mapObject, ref bool draw );

		public static event DrawConditionalIconDelegate DrawConditionalIcon;

		internal static bool IsConditionalIconDrawn( MapObject mapObject )
		{
			bool draw = false;
			if( DrawConditionalIcon != null )
				DrawConditionalIcon( mapObject, ref draw );
			return draw;
		}
	}
}
