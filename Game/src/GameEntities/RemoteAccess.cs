using System;
using Engine.MapSystem;

namespace GameEntities
{
	/// <summary>Who runs an object's logic in this session.</summary>
	public static class RemoteAccess
	{
		public enum Activity
		{
			/// <summary>Not on a map.</summary>
			None,
			/// <summary>Run by another machine.</summary>
			Remote,
			/// <summary>Run here, in a game against the computer.</summary>
			Skirmish,
		}

		/// <summary>The session runs every object of the map here (there is no remote player).</summary>
		public static Activity GetActivity( MapObject mapObject )
		{
			if( mapObject == null || mapObject.IsSetDeleted || Map.Instance == null || mapObject.Parent != Map.Instance )
				return Activity.None;
			return Activity.Skirmish;
		}
	}
}
