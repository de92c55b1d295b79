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
}
