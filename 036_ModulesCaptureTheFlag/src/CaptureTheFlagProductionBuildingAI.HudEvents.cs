using Engine.MapSystem;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	// The events of the production building AI that the capture-the-flag HUD (037) listens to, until
	// the AI's own files (CaptureTheFlagProductionBuildingAI.cs and the rest) join the build.
	public partial class CaptureTheFlagProductionBuildingAI
	{
		public delegate void TriesToReturnDelegate( Unit unit );
		public delegate void PowerPlantDestroyedDelegate( MapObject powerPlant );
		public delegate void PowerPlantRebuiltDelegate( MapObject powerPlant );
		public delegate void PowerPlantNoMoreInvulnerableDelegate( MapObject powerPlant );

		public static event TriesToReturnDelegate TriesToReturn;

		public static event PowerPlantDestroyedDelegate PowerPlantDestroyed;
		public static event PowerPlantRebuiltDelegate PowerPlantRebuilt;
		public static event PowerPlantNoMoreInvulnerableDelegate PowerPlantNoMoreInvulnerable;
	}
}
