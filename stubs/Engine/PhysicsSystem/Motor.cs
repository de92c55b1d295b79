// Engine stand-in: Engine.PhysicsSystem.Motor, the base of the motors. A motor pushed to the world
// and enabled updates at each step of the world, before the joints and bodies move.
using System;
using Engine.Utils;

namespace Engine.PhysicsSystem
{
	public abstract class Motor
	{
		public enum Type
		{
			Servo,
			Attractor,
		}

		Type motorType;
		string name = "";
		bool enabled = true;
		bool pushedToWorld;

		protected Motor( Type motorType )
		{
			this.motorType = motorType;
		}

		public Type MotorType { get { return motorType; } }

		public string Name
		{
			get { return name; }
			set { name = value ?? ""; }
		}

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				if( enabled == value )
					return;
				enabled = value;
				OnSetEnabled();
			}
		}

		protected virtual void OnSetEnabled()
		{
		}

		public virtual bool PushedToWorld
		{
			get { return pushedToWorld; }
			set
			{
				if( value != pushedToWorld )
					PhysicsWorld.SetPushed( PhysicsWorld.Instance.motors, this, pushedToWorld = value );
			}
		}

		public virtual void Dispose()
		{
			PushedToWorld = false;
		}

		protected internal virtual void OnCopyDataFrom( Motor source )
		{
			Name = source.name;
			Enabled = source.enabled;
		}

		protected internal virtual bool OnLoad( TextBlock block, string modelFileName )
		{
			if( block.IsAttributeExist( "name" ) )
				Name = block.GetAttribute( "name" );
			if( block.IsAttributeExist( "enabled" ) )
				Enabled = bool.Parse( block.GetAttribute( "enabled" ) );
			return true;
		}

		protected internal virtual void OnSave( TextBlock block )
		{
			if( !string.IsNullOrEmpty( Name ) )
				block.SetAttribute( "name", Name );
			if( !Enabled )
				block.SetAttribute( "enabled", "False" );
		}

		protected internal virtual void OnLoadWorldSerialization( TextBlock block )
		{
		}

		protected internal virtual void OnSaveWorldSerialization( Motor motorDeclaration, TextBlock block )
		{
		}

		protected internal virtual void OnUpdate()
		{
		}
	}
}
