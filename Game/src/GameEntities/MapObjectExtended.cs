using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using GameEntities.CollectionEditorType;

namespace GameEntities
{
	/// <summary>
	/// The type of a map object of the game: its property IDs (the tags that weapon effects and
	/// filters match) and the data the menus attach to it.
	/// </summary>
	public class MapObjectExtendedType : MapObjectType
	{
		[FieldSerialize( "propertyIDs" )]
		List<EntityTypeCollectionItem<PropertyIDType>> propertyIDs = new List<EntityTypeCollectionItem<PropertyIDType>>();

		[FieldSerialize( "data" )]
		EntityType data;

		[FieldSerialize( "sounds" )]
		List<SoundUsageCollectionItem> sounds = new List<SoundUsageCollectionItem>();

		public List<EntityTypeCollectionItem<PropertyIDType>> PropertyIDs
		{
			get { return propertyIDs; }
		}

		public EntityType Data
		{
			get { return data; }
		}

		/// <summary>The sounds of the objects of this type, each for its usage.</summary>
		public List<SoundUsageCollectionItem> Sounds
		{
			get { return sounds; }
		}
	}

	public class MapObjectExtended : MapObject
	{
		[TypeField]
		MapObjectExtendedType type = null;

		public new MapObjectExtendedType Type { get { return type; } }

		/// <summary>States of an object that conditions test.</summary>
		public enum ConditionValue
		{
			ActiveSelf,
		}
	}

	/// <summary>A tag of map object types (armour class, flying ...).</summary>
	public class PropertyIDType : EntityType
	{
	}
}

namespace GameEntities.CollectionEditorType
{
	/// <summary>An item of a list of entity types, as the type files write it (the type's name).</summary>
	public class EntityTypeCollectionItem<T> where T : EntityType
	{
		T entityType;

		public EntityTypeCollectionItem()
		{
		}

		public EntityTypeCollectionItem( T entityType )
		{
			this.entityType = entityType;
		}

		public T EntityType
		{
			get { return entityType; }
		}

		public static EntityTypeCollectionItem<T> Parse( string text )
		{
			return new EntityTypeCollectionItem<T>( (T)EntityTypes.Instance.GetByName( text ) );
		}
	}

	/// <summary>A property ID with the multiplier that applies to objects carrying it.</summary>
	public class PropertyIDFilterCollectionItem
	{
		PropertyIDType entityType;
		float multiplier = 1;

		public PropertyIDType EntityType
		{
			get { return entityType; }
		}

		public float Multiplier
		{
			get { return multiplier; }
		}
	}

	/// <summary>A part of a mesh.</summary>
	public class SubMeshCollectionItem
	{
	}
}
