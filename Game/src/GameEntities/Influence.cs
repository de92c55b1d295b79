using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using GameEntities.CollectionEditorType;

namespace GameEntities
{
	/// <summary>A group of influences that exclude each other on one object.</summary>
	public class InfluenceGroupType : EntityType
	{
	}

	public class InfluenceType : EntityType
	{
		List<EntityTypeCollectionItem<InfluenceGroupType>> groups = new List<EntityTypeCollectionItem<InfluenceGroupType>>();

		public List<EntityTypeCollectionItem<InfluenceGroupType>> Groups
		{
			get { return groups; }
		}
	}

	/// <summary>
	/// An effect lasting a time on a living object, under it as its child. An influence is not
	/// added while the object carries one that shares a group with it.
	/// </summary>
	public class Influence : Entity
	{
		[TypeField]
		InfluenceType type = null;

		float remainingTime;

		public new InfluenceType Type { get { return type; } }

		public static bool IsCanAdd( InfluenceType type, Dynamic target, Unit owner )
		{
			if( type == null || target == null || target.IsSetDeleted || target.IsDied )
				return false;
			foreach( Entity child in target.Children )
			{
				Influence other = child as Influence;
				if( other == null || other.IsSetDeleted )
					continue;
				foreach( EntityTypeCollectionItem<InfluenceGroupType> group in type.Groups )
					foreach( EntityTypeCollectionItem<InfluenceGroupType> otherGroup in other.Type.Groups )
						if( group.EntityType == otherGroup.EntityType )
							return false;
			}
			return true;
		}

		/// <summary>Puts an influence of the type on the target for the time; null when it cannot be added.</summary>
		public static Influence Add( InfluenceType type, Dynamic target, float time, Unit owner )
		{
			if( !IsCanAdd( type, target, owner ) )
				return null;
			Influence influence = (Influence)Entities.Instance.Create( type, target );
			influence.remainingTime = time;
			influence.PostCreate();
			return influence;
		}

		protected override void OnTick()
		{
			base.OnTick();
			remainingTime -= TickDelta;
			if( remainingTime <= 0 )
				SetShouldDelete();
		}
	}
}
