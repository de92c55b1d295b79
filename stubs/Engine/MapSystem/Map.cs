// Engine stand-in: Engine.MapSystem, the map and the kinds of objects placed on it. Map files
// (scenes) are not read: a map starts empty and its objects are created in code.
using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.PhysicsSystem;
using Engine.Renderer;

namespace Engine.MapSystem
{
	public class MapType : EntityType
	{
	}

	public class Map : Entity
	{
		public delegate void GetObjectsDelegate( MapObject obj );

		/// <summary>The groups a map object's type puts it in, for the queries that filter by them.</summary>
		[Flags]
		public enum FilterGroups
		{
			Buildings = 1,
		}

		static Map instance;

		public Map()
		{
			instance = this;
		}

		public static Map Instance { get { return instance; } }

		/// <summary>The file the map was loaded from; null for a map made in code.</summary>
		public string VirtualFileName { get; set; }

		/// <summary>The folder of the map's file, where the files that belong to the map lie.</summary>
		public string GetVirtualFileDirectory()
		{
			return System.IO.Path.GetDirectoryName( VirtualFileName ?? "" );
		}

		/// <summary>Calls the callback for each object of the map that the default camera shows inside
		/// the rectangle of the screen (0..1).</summary>
		public void GetObjectsByScreenRectangle( Rect rectangle, GetObjectsDelegate callback )
		{
			GetObjectsOnScreen( rectangle, null, callback );
		}

		/// <summary>The same, only for the objects in one of the groups.</summary>
		public void GetObjectsByScreenRectangle( Rect rectangle, FilterGroups groups, GetObjectsDelegate callback )
		{
			GetObjectsOnScreen( rectangle, groups, callback );
		}

		void GetObjectsOnScreen( Rect rectangle, FilterGroups? groups, GetObjectsDelegate callback )
		{
			Camera camera = RendererWorld.Instance.DefaultCamera;
			foreach( Entity child in new List<Entity>( Children ) )
			{
				MapObject obj = child as MapObject;
				if( obj == null || obj.IsSetDeleted )
					continue;
				if( groups != null && ( ( (MapObjectType)obj.Type ).FilterGroups & groups.Value ) == 0 )
					continue;
				if( rectangle.IsContainsPoint( camera.ProjectToScreenCoordinates( obj.Position ) ) )
					callback( obj );
			}
		}

		/// <summary>Where the map editor's camera stood and looked: the camera's place at the start.</summary>
		public Vec3 EditorCameraPosition { get; }

		public SphereDir EditorCameraDirection { get; }

		/// <summary>The camera's field of view on the map.</summary>
		public Degree Fov { get; } = new Degree( 90 );

		Range nearFarClipDistance = new Range( 0.1f, 1000 );

		/// <summary>The nearest and farthest distances that the map's cameras see.</summary>
		public Range GetRealNearFarClipDistance()
		{
			return nearFarClipDistance;
		}

		/// <summary>Calls the delegate for each object of the map whose position lies in the sphere.</summary>
		public void GetObjects( Sphere sphere, GetObjectsDelegate callback )
		{
			foreach( Entity child in Children )
			{
				MapObject obj = child as MapObject;
				if( obj != null && !obj.IsSetDeleted && ( obj.Position - sphere.Origin ).Length() <= sphere.Radius )
					callback( obj );
			}
		}

		/// <summary>The sizes of the textures that shadows are drawn into (data only: nothing is drawn).</summary>
		public enum ShadowTextureSizes
		{
			Size256,
			Size512,
			Size1024,
			Size2048,
		}

		/// <summary>How the map's shadows are drawn.</summary>
		public ShadowTechniques ShadowTechnique { get; set; }

		public ShadowTextureSizes ShadowTextureSize { get; set; }

		protected override void OnDestroy()
		{
			if( instance == this )
				instance = null;
			base.OnDestroy();
		}
	}

	public class MapObjectType : EntityType
	{
		[FieldSerialize( "physicsModel" )]
		string physicsModel = "";

		[FieldSerialize( "filterGroups" )]
		Map.FilterGroups filterGroups;

		[FieldSerialize( "attachedObjects" )]
		internal List<AttachedMapObjectItem> attachedObjects = new List<AttachedMapObjectItem>();

		/// <summary>The physics model file of the objects of this type.</summary>
		public string PhysicsModel { get { return physicsModel; } }

		/// <summary>The groups the objects of this type are in (e.g. Buildings).</summary>
		public Map.FilterGroups FilterGroups { get { return filterGroups; } }

		/// <summary>What each object of the type gets attached when it is made: a map object of the type
		/// its block names ("attachedObjects { mapObject { type = CreditStore } }"), or a particle system
		/// read from the file it names ("particle { particleName = Particles/Dust.particle }").</summary>
		internal class AttachedMapObjectItem
		{
			[FieldSerialize( "type" )]
			internal MapObjectType type;

			[FieldSerialize( "particleName" )]
			internal string particleName = "";
		}
	}

	/// <summary>An object placed on the map. When it is made, it gets the map objects (where it is) and
	/// the particle systems its type declares attached. When its type names a physics model, it gets a
	/// copy of the model (loaded once through the model cache) in the physics world, placed where the
	/// object is and moved with it.</summary>
	public class MapObject : Entity
	{
		PhysicsModel physicsModel;
		Vec3 position;
		Quat rotation = Quat.Identity;
		Vec3 scale = new Vec3( 1, 1, 1 );
		bool visible = true;
		List<MapObjectAttachedObject> attachedObjects = new List<MapObjectAttachedObject>();
		MapObject attachedMapObjectParent;

		public PhysicsModel PhysicsModel { get { return physicsModel; } }

		public new MapObjectType Type { get { return (MapObjectType)base.Type; } }

		public Vec3 Position
		{
			get { return position; }
			set { SetTransform( value, rotation, scale ); }
		}

		public Quat Rotation
		{
			get { return rotation; }
			set { SetTransform( position, value, scale ); }
		}

		public Vec3 Scale
		{
			get { return scale; }
		}

		/// <summary>The rotation at the step before (the stand-in keeps what is set).</summary>
		public Quat OldRotation { get; set; }

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		/// <summary>The position at the step before, from which the object would be drawn moving.</summary>
		public Vec3 OldPosition { get; set; }

		/// <summary>The map editor's settings of the object: how it aligns when placed, and its layer.</summary>
		public EditorAlignmentMethods EditorAlignmentMethod { get; set; }

		public object EditorLayer { get; set; }

		public void SetTransform( Vec3 pos, Quat rot, Vec3 scl )
		{
			OnSetTransform( ref pos, ref rot, ref scl );
			Vec3 move = pos - position;
			position = pos;
			rotation = rot;
			scale = scl;
			if( physicsModel != null && move != Vec3.Zero )
				foreach( Body body in physicsModel.Bodies )
					body.Position = body.Position + move;
			foreach( MapObjectAttachedObject attached in attachedObjects )
			{
				MapObjectAttachedMapObject attachedMapObject = attached as MapObjectAttachedMapObject;
				if( attachedMapObject != null && attachedMapObject.MapObject != null && move != Vec3.Zero )
					attachedMapObject.MapObject.Position = attachedMapObject.MapObject.Position + move;
			}
		}

		/// <summary>Called before a new position, rotation or scale is set; may change them.</summary>
		protected virtual void OnSetTransform( ref Vec3 pos, ref Quat rot, ref Vec3 scl )
		{
		}

		/// <summary>Called when the object would be drawn for the camera (the stand-in draws nothing).</summary>
		protected virtual void OnRender( Camera camera )
		{
		}

		public IList<MapObjectAttachedObject> AttachedObjects { get { return attachedObjects.AsReadOnly(); } }

		/// <summary>The object this one is attached to; null when none.</summary>
		public MapObject AttachedMapObjectParent { get { return attachedMapObjectParent; } }

		public void Attach( MapObjectAttachedObject attached )
		{
			if( attached.owner != null )
				attached.owner.Detach( attached );
			attached.owner = this;
			attachedObjects.Add( attached );
			MapObjectAttachedMapObject attachedMapObject = attached as MapObjectAttachedMapObject;
			if( attachedMapObject != null && attachedMapObject.MapObject != null )
				attachedMapObject.MapObject.attachedMapObjectParent = this;
		}

		public void Detach( MapObjectAttachedObject attached )
		{
			if( !attachedObjects.Remove( attached ) )
				return;
			attached.owner = null;
			MapObjectAttachedMapObject attachedMapObject = attached as MapObjectAttachedMapObject;
			if( attachedMapObject != null && attachedMapObject.MapObject != null && attachedMapObject.MapObject.attachedMapObjectParent == this )
				attachedMapObject.MapObject.attachedMapObjectParent = null;
		}

		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );
			MapObjectType type = Type as MapObjectType;
			if( type == null )
				return;
			foreach( MapObjectType.AttachedMapObjectItem item in type.attachedObjects )
			{
				if( item.particleName != "" )
				{
					Attach( new MapObjectAttachedParticle { ParticleSystem = ParticleSystem.Load( item.particleName ) } );
					continue;
				}
				MapObject obj = (MapObject)Entities.Instance.Create( item.type, Map.Instance );
				obj.Position = position;
				obj.PostCreate();
				Attach( new MapObjectAttachedMapObject { MapObject = obj } );
			}
			if( type.PhysicsModel == "" )
				return;
			PhysicsModel declaration = ModelCache.ModelRegistry.GetInstance().LoadModel( type.PhysicsModel );
			if( declaration == null )
				return;
			physicsModel = declaration.CreateCopy( position, rotation );
			physicsModel.PushedToWorld = true;
		}

		/// <summary>Attached map objects go with their owner, unless they are to be detached.</summary>
		protected override void OnDestroy()
		{
			if( physicsModel != null )
			{
				physicsModel.Dispose();
				physicsModel = null;
			}
			foreach( MapObjectAttachedObject attached in attachedObjects.ToArray() )
			{
				MapObjectAttachedMapObject attachedMapObject = attached as MapObjectAttachedMapObject;
				Detach( attached );
				if( attachedMapObject != null && attachedMapObject.MapObject != null && !attachedMapObject.DetachOnOwnerDestroy )
					attachedMapObject.MapObject.SetShouldDelete();
			}
			base.OnDestroy();
		}
	}

	public enum EditorAlignmentMethods
	{
	}

	public class MapGeneralObjectType : MapObjectType
	{
	}

	/// <summary>An object of the map that is not placed in its scene (such as the path-find grid); like
	/// every child of the map, a map object.</summary>
	public class MapGeneralObject : MapObject
	{
	}

	public class DecorativeObjectType : EntityType
	{
	}
}
