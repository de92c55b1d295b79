using System;
using Engine.EntitySystem;
using Engine.MapSystem;

namespace GameEntities
{
	/// <summary>
	/// The clock of the running map: the seconds of world steps since the map was created.
	/// </summary>
	[GameCommon.Initializable]
	public class Simulation
	{
		static float tickTime;

		static Simulation()
		{
			Entities.Instance.CreateEntity += OnCreateEntity;
		}

		static void OnCreateEntity( Entity entity )
		{
			if( !( entity is Map ) )
				return;
			tickTime = 0;
			entity.Tick += delegate( Entity sender )
			{
				tickTime += Entity.TickDelta;
			};
		}

		public static float TickTime { get { return tickTime; } }

		/// <summary>Whether a map runs.</summary>
		public static bool Running
		{
			get { return Map.Instance != null && !Map.Instance.IsSetDeleted; }
		}
	}
}
