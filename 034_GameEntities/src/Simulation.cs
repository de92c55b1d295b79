using System;
using Engine.EntitySystem;
using Engine.MapSystem;

namespace GameEntities
{
	/// <summary>
	/// The clock of the running map: the seconds of world steps since the map was created.
	/// </summary>
	public static class Simulation
	{
		public static float TickTime
		{
			get { return Running ? Entities.Instance.Time - Map.Instance.CreateTime : 0; }
		}

		/// <summary>Whether a map runs.</summary>
		public static bool Running
		{
			get { return Map.Instance != null && !Map.Instance.IsSetDeleted; }
		}
	}
}
