// Engine stand-in: Engine.EntitySystem.Entities, which creates entities from their types, finds
// them by name, steps the world and deletes the entities set for deletion.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Engine.EntitySystem
{
	public sealed class Entities
	{
		public delegate void CreateDeleteEntityDelegate( Entity entity );

		static Entities instance;
		List<Entity> entities = new List<Entity>();
		List<Entity> deletionQueue = new List<Entity>();
		uint lastIdentifier;
		internal float time;

		public event CreateDeleteEntityDelegate CreateEntity;

		public static Entities Instance
		{
			get
			{
				if( instance == null )
					instance = new Entities();
				return instance;
			}
		}

		public Entity Create( EntityType type, Entity parent )
		{
			if( type == null || type.entityClass == null )
				return null;
			Entity entity = (Entity)Activator.CreateInstance( type.entityClass, true );
			entity.type = type;
			// Numbered from each map on, so that the entities of a map are numbered alike each time it is played.
			if( entity is MapSystem.Map )
				lastIdentifier = 0;
			entity.Identifier = ++lastIdentifier;
			for( Type c = entity.GetType(); c != null && c != typeof( object ); c = c.BaseType )
			{
				foreach( FieldInfo field in c.GetFields( BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly ) )
					if( field.IsDefined( typeof( TypeFieldAttribute ), false ) && field.FieldType.IsInstanceOfType( type ) )
						field.SetValue( entity, type );
			}
			entity.SetParent( parent );
			entities.Add( entity );
			if( CreateEntity != null )
				CreateEntity( entity );
			return entity;
		}

		public Entity GetByName( string name )
		{
			foreach( Entity entity in entities )
				if( entity.Name == name )
					return entity;
			return null;
		}

		/// <summary>The newest entity of that number: the current map's, not one that outlives the
		/// maps (the world ...) numbered before it.</summary>
		public Entity GetByIdentifier( uint identifier )
		{
			for( int n = entities.Count - 1; n >= 0; n-- )
				if( entities[ n ].Identifier == identifier )
					return entities[ n ];
			return null;
		}

		internal void AddToDeletionQueue( Entity entity )
		{
			deletionQueue.Add( entity );
		}

		internal void Remove( Entity entity )
		{
			entities.Remove( entity );
		}

		/// <summary>One step of the world: the root entities tick with their children, then the
		/// entities set for deletion are deleted.</summary>
		internal void Tick( float delta )
		{
			time += delta;
			foreach( Entity entity in entities.ToArray() )
				if( entity.Parent == null )
					entity.DoTick();
			DeleteQueued();
		}

		void DeleteQueued()
		{
			while( deletionQueue.Count != 0 )
			{
				Entity entity = deletionQueue[ 0 ];
				deletionQueue.RemoveAt( 0 );
				entity.Destroy();
			}
		}
	}
}
