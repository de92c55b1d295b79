using System;
using Engine.EntitySystem;
using Engine.MapSystem;

namespace GameEntities
{
	/// <summary>A resource of the game (credits ...).</summary>
	public class ResourceType : EntityType
	{
	}

	public class ResourceRegeneratorType : MapObjectType
	{
		[FieldSerialize( "resource" )]
		ResourceType resource;

		[FieldSerialize( "resourceMax" )]
		float resourceMax;

		[FieldSerialize( "regenerationPerSecond" )]
		float regenerationPerSecond;

		public ResourceType Resource
		{
			get { return resource; }
		}

		public float ResourceMax
		{
			get { return resourceMax; }
		}

		public float RegenerationPerSecond
		{
			get { return regenerationPerSecond; }
		}
	}

	/// <summary>
	/// A store of one resource attached to an object: it holds up to its maximum and refills at
	/// its type's rate. Regenerators attached to it pool into it; its plug, attached to another
	/// object, gives that object the same pool.
	/// </summary>
	public class ResourceRegenerator : MapObject
	{
		[TypeField]
		ResourceRegeneratorType type = null;

		float resource;
		float resourceMax;
		ResourceRegenerator pool;

		public new ResourceRegeneratorType Type { get { return type; } }

		public float Resource
		{
			get { return pool != null ? pool.Resource : resource; }
			set
			{
				if( pool != null )
					pool.Resource = value;
				else
					resource = Math.Max( 0, Math.Min( value, resourceMax ) );
			}
		}

		public float ResourceMax
		{
			get { return pool != null ? pool.ResourceMax : resourceMax; }
			set
			{
				if( pool != null )
				{
					pool.ResourceMax = value;
					return;
				}
				resourceMax = Math.Max( 0, value );
				if( resource > resourceMax )
					resource = resourceMax;
			}
		}

		/// <summary>The regenerator of the resource attached to the object; null when none.</summary>
		public static ResourceRegenerator Get( MapObject owner, ResourceType resource )
		{
			if( owner == null )
				return null;
			foreach( MapObjectAttachedObject attached in owner.AttachedObjects )
			{
				MapObjectAttachedMapObject attachedMapObject = attached as MapObjectAttachedMapObject;
				ResourceRegenerator regenerator = attachedMapObject != null ? attachedMapObject.MapObject as ResourceRegenerator : null;
				if( regenerator != null && !regenerator.IsSetDeleted && regenerator.type.Resource == resource )
					return regenerator;
			}
			return null;
		}

		/// <summary>The plug by which another object joins this pool: a regenerator of the same
		/// type that holds no resource of its own and reads and writes this one's.</summary>
		public MapObject GetPoolConnecterPlug()
		{
			ResourceRegenerator plug = (ResourceRegenerator)Entities.Instance.Create( type, Map.Instance );
			plug.pool = this;
			plug.PostCreate();
			return plug;
		}

		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );
			resourceMax = type.ResourceMax;
			resource = resourceMax;
		}

		/// <summary>Refills at the type's rate, plus the rate of each regenerator attached to it.</summary>
		protected override void OnTick()
		{
			base.OnTick();
			if( pool != null )
				return;
			float rate = type.RegenerationPerSecond;
			foreach( MapObjectAttachedObject attached in AttachedObjects )
			{
				MapObjectAttachedMapObject attachedMapObject = attached as MapObjectAttachedMapObject;
				ResourceRegenerator pooled = attachedMapObject != null ? attachedMapObject.MapObject as ResourceRegenerator : null;
				if( pooled != null && pooled.pool == null && pooled.type.Resource == type.Resource )
					rate += pooled.type.RegenerationPerSecond;
			}
			Resource = resource + rate * TickDelta;
		}
	}
}
