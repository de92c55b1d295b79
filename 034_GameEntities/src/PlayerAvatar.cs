using System;
using Engine.MapSystem;

namespace GameEntities
{
	/// <summary>The local player: the faction chosen and the unit he plays.</summary>
	public static class PlayerAvatar
	{
		static FactionType faction;
		static Unit associatedObject;

		public static FactionType Faction
		{
			get { return faction; }
			set { faction = value; }
		}

		/// <summary>The unit the player plays; null when none, or once it is deleted.</summary>
		public static Unit AssociatedObject
		{
			get { return associatedObject != null && !associatedObject.IsSetDeleted ? associatedObject : null; }
			set { associatedObject = value; }
		}
	}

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
