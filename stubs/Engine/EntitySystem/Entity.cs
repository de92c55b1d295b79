// Engine stand-in: Engine.EntitySystem.Entity, the base of every object of the world.
// Entities form a tree, tick in fixed steps and are deleted at the end of a step.
using System;
using System.Collections.Generic;

namespace Engine.EntitySystem
{
	public class Entity
	{
		public delegate void TickDelegate( Entity entity );
		public delegate void DestroyingDelegate( Entity entity );
		public delegate void PostCreateDelegate( Entity entity, bool loaded );

		/// <summary>The length of one world step, in seconds.</summary>
		public const float TickDelta = 1.0f / 30.0f;

		internal EntityType type;
		string name = "";
		Entity parent;
		List<Entity> children = new List<Entity>();
		bool postCreated;
		bool shouldDelete;
		bool destroyed;
		float createTime = Entities.Instance.time;

		public event TickDelegate Tick;
		public event DestroyingDelegate Destroying;
		public event PostCreateDelegate PostCreated;

		public EntityType Type { get { return type; } }

		/// <summary>The entity's number in the world, the same at both ends of a game (see Entities.Create).</summary>
		public uint Identifier { get; internal set; }

		public string Name
		{
			get { return name; }
			set { name = value ?? ""; }
		}

		public Entity Parent { get { return parent; } }

		/// <summary>The text that the map's author gave the object; null when none.</summary>
		public string TextUserData { get; set; }

		public bool IsPostCreated { get { return postCreated; } }

		public bool IsSetDeleted { get { return shouldDelete || destroyed; } }

		/// <summary>The world time (seconds stepped) at which the entity was created.</summary>
		public float CreateTime { get { return createTime; } }

		public IList<Entity> Children { get { return children.AsReadOnly(); } }

		internal void SetParent( Entity newParent )
		{
			parent = newParent;
			if( parent != null )
				parent.children.Add( this );
		}

		public void PostCreate()
		{
			if( postCreated )
				return;
			postCreated = true;
			OnPostCreate( false );
			if( PostCreated != null )
				PostCreated( this, false );
		}

		protected virtual void OnPostCreate( bool loaded )
		{
		}

		internal void DoTick()
		{
			if( destroyed || shouldDelete )
				return;
			OnTick();
			foreach( Entity child in children.ToArray() )
				child.DoTick();
		}

		protected virtual void OnTick()
		{
			if( Tick != null )
				Tick( this );
		}

		public void SetShouldDelete()
		{
			if( shouldDelete || destroyed )
				return;
			shouldDelete = true;
			Entities.Instance.AddToDeletionQueue( this );
		}

		public void SetDeleted()
		{
			if( !destroyed )
				Destroy();
		}

		internal void Destroy()
		{
			if( destroyed )
				return;
			foreach( Entity child in children.ToArray() )
				child.Destroy();
			OnDestroy();
			if( Destroying != null )
				Destroying( this );
			destroyed = true;
			if( parent != null )
				parent.children.Remove( this );
			Entities.Instance.Remove( this );
		}

		protected virtual void OnDestroy()
		{
		}

		/// <summary>The attributes as entity classes name them ([Entity.TypeField], [Entity.FieldSerialize]).</summary>
		[AttributeUsage( AttributeTargets.Field )]
		public sealed class TypeFieldAttribute : EntitySystem.TypeFieldAttribute
		{
		}

		[AttributeUsage( AttributeTargets.Field )]
		public sealed class FieldSerializeAttribute : EntitySystem.FieldSerializeAttribute
		{
			public FieldSerializeAttribute( string propertyName )
				: base( propertyName )
			{
			}
		}
	}

	/// <summary>Extra properties attached to an entity; the class registry looks for its subclasses.</summary>
	public class EntityExtendedProperties
	{
	}
}
