// Engine stand-in: Engine.MapSystem, the map and the kinds of objects placed on it. Map files
// (scenes) are not read: a map starts empty and its objects are created in code.
using System;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.PhysicsSystem;

namespace Engine.MapSystem
{
	public class MapType : EntityType
	{
	}

	public class Map : Entity
	{
		static Map instance;

		public Map()
		{
			instance = this;
		}

		public static Map Instance { get { return instance; } }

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

		/// <summary>The physics model file of the objects of this type.</summary>
		public string PhysicsModel { get { return physicsModel; } }
	}

	/// <summary>An object placed on the map. When its type names a physics model, the object gets a
	/// copy of the model (loaded once through the model cache) in the physics world.</summary>
	public class MapObject : Entity
	{
		PhysicsModel physicsModel;

		public PhysicsModel PhysicsModel { get { return physicsModel; } }

		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );
			MapObjectType type = Type as MapObjectType;
			if( type == null || type.PhysicsModel == "" )
				return;
			PhysicsModel declaration = ModelCache.ModelRegistry.GetInstance().LoadModel( type.PhysicsModel );
			if( declaration == null )
				return;
			physicsModel = declaration.CreateCopy( Vec3.Zero, Quat.Identity );
			physicsModel.PushedToWorld = true;
		}

		protected override void OnDestroy()
		{
			if( physicsModel != null )
			{
				physicsModel.Dispose();
				physicsModel = null;
			}
			base.OnDestroy();
		}
	}

	public class MapGeneralObjectType : EntityType
	{
	}

	public class MapGeneralObject : Entity
	{
	}

	public class DecorativeObjectType : EntityType
	{
	}
}
