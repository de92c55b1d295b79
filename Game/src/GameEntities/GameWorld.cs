using System;
using Engine.MapSystem;

namespace GameEntities
{
	/// <summary>
	/// The world of the running map; none when no map runs.
	/// </summary>
	public class GameWorld
	{
		static readonly GameWorld instance = new GameWorld();

		public static GameWorld Instance { get { return Map.Instance != null ? instance : null; } }

		/// <summary>Leaves the map: it is deleted at the end of the world's step.</summary>
		public void ExitMap()
		{
			Map.Instance.SetShouldDelete();
		}
	}
}
