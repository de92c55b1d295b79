// Engine stand-in: Engine.PhysicsSystem.Body, a rigid body: its shapes (each shape adds itself),
// its mass from the shapes' volume and density, position and rotation, forces, joints and motors.
// In the world a body moves by the forces added to it (no collisions; rotation is kept as set).
using System;
using System.Collections.Generic;
using Engine.MathEx;

namespace Engine.PhysicsSystem
{
	public class Body
	{
		/// <summary>Array helpers of the physics system.</summary>
		public static class ArrayUtils
		{
			public static void AddElement<T>( ref T[] array, T element )
			{
				Array.Resize( ref array, array.Length + 1 );
				array[ array.Length - 1 ] = element;
			}
		}

		internal Shape[] shapes = new Shape[ 0 ];
		internal Vec3 _positionInternal;
		internal Quat _rotationInternal = Quat.Identity;
		string name = "";
		float mass;
		bool sleeping;
		bool pushedToWorld;
		Vec3 linearVelocity;
		Vec3 force;
		List<Joint> joints = new List<Joint>();
		List<Motor> motors = new List<Motor>();

		internal Body()
		{
		}

		public string Name
		{
			get { return name; }
			set { name = value ?? ""; }
		}

		public Shape[] Shapes { get { return shapes; } }

		public Vec3 Position
		{
			get { return _positionInternal; }
			set { _positionInternal = value; }
		}

		public Quat Rotation
		{
			get { return _rotationInternal; }
			set { _rotationInternal = value; }
		}

		/// <summary>The sum of the shapes' volume times density.</summary>
		public float Mass { get { return mass; } }

		/// <summary>A sleeping body does not move.</summary>
		public bool Sleeping
		{
			get { return sleeping; }
			set { sleeping = value; }
		}

		public IList<Joint> Joints { get { return joints.AsReadOnly(); } }

		public bool PushedToWorld
		{
			get { return pushedToWorld; }
			set
			{
				if( value != pushedToWorld )
					PhysicsWorld.SetPushed( PhysicsWorld.Instance.bodies, this, pushedToWorld = value );
			}
		}

		/// <summary>Creates a shape of the type on the body, in the default dynamic contact group;
		/// null for a type the stand-in lacks.</summary>
		public Shape CreateShape( Shape.Type type )
		{
			Shape shape = null;
			if( type == Shape.Type.Sphere )
				shape = new SphereShape( this );
			else if( type == Shape.Type.HeightField )
				shape = new HeightFieldShape( this );
			if( shape != null )
				shape.Contact = true;
			return shape;
		}

		/// <summary>Adds a force that acts during the next step of the world. Local forces are turned
		/// by the body's rotation; torques do not turn the stand-in's bodies.</summary>
		public void AddForce( ForceType type, float time, Vec3 vector, Vec3 pos )
		{
			switch( type )
			{
			case ForceType.Global:
			case ForceType.GlobalAtLocalPos:
			case ForceType.GlobalAtGlobalPos:
				force += vector;
				break;
			case ForceType.Local:
			case ForceType.LocalAtLocalPos:
			case ForceType.LocalAtGlobalPos:
				force += _rotationInternal * vector;
				break;
			}
		}

		internal void RecalculateMass()
		{
			mass = 0;
			foreach( Shape shape in shapes )
				mass += shape.Volume * shape.Density;
		}

		/// <summary>The stand-in's world reads bodies and shapes as they are: nothing to rebuild.</summary>
		public void _ReCreateInWorldInternal()
		{
		}

		internal void OnShapeSetContactGroup( Shape shape )
		{
			_ReCreateInWorldInternal();
		}

		internal void _AddJointInternal( Joint joint ) { joints.Add( joint ); }
		internal void _RemoveJointInternal( Joint joint ) { joints.Remove( joint ); }
		internal void _AddMotorInternal( Motor motor ) { motors.Add( motor ); }
		internal void _RemoveMotorInternal( Motor motor ) { motors.Remove( motor ); }

		/// <summary>One step of the world: the forces added since the last step change the velocity.</summary>
		internal void Simulate( float delta )
		{
			if( !sleeping && mass > 0 )
			{
				linearVelocity += force * ( delta / mass );
				_positionInternal += linearVelocity * delta;
			}
			force = Vec3.Zero;
		}

		public void Dispose()
		{
			PushedToWorld = false;
			foreach( Shape shape in shapes )
				shape._Dispose();
			shapes = new Shape[ 0 ];
		}
	}
}
