// Engine stand-in: Engine.MapSystem, the map and the kinds of objects placed on it. Map files
// (scenes) are not read: a map starts empty and its objects are created in code.
using System;
using Engine.EntitySystem;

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
	}

	public class MapObject : Entity
	{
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
