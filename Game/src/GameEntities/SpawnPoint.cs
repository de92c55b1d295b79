using System;
using Engine.EntitySystem;

namespace GameEntities
{
	public class SpawnPointType : MapObjectExtendedType
	{
	}

	/// <summary>A place where the spawn spells of its faction's magician put the new units, while
	/// it has spawn slots.</summary>
	public class SpawnPoint : MapObjectExtended, IFactioned
	{
		[FieldSerialize( "faction" )]
		FactionType faction;

		[FieldSerialize( "numberSpawnSlots" )]
		int numberSpawnSlots = 1;

		public FactionType Faction
		{
			get { return faction; }
			set { faction = value; }
		}

		/// <summary>0 closes the spawn point.</summary>
		public int NumberSpawnSlots
		{
			get { return numberSpawnSlots; }
			set { numberSpawnSlots = value; }
		}
	}
}
