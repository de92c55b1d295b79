// Engine stand-in: Engine.EntitySystem.World, the root entity of a game session, under which the
// session's non-map entities (intellects ...) live; it holds the session's random numbers. The
// world is made the first time it is asked for, unless a host made one.
using System;

namespace Engine.EntitySystem
{
	public class WorldType : EntityType
	{
	}

	public class World : Entity
	{
		static World instance;
		EngineRandom random = new EngineRandom();

		public World()
		{
			instance = this;
		}

		public static World Instance
		{
			get
			{
				if( instance == null )
				{
					WorldType type = new WorldType();
					type.name = "World";
					type.entityClass = typeof( World );
					Entities.Instance.Create( type, null ).PostCreate();
				}
				return instance;
			}
		}

		public EngineRandom Random { get { return random; } }

		protected override void OnDestroy()
		{
			if( instance == this )
				instance = null;
			base.OnDestroy();
		}
	}

	public class EngineRandom : Random
	{
		/// <summary>A number from 0 up to (not including) 1.</summary>
		public float NextFloat()
		{
			return (float)NextDouble();
		}
	}
}
