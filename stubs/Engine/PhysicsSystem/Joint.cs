// Engine stand-in: Engine.PhysicsSystem.Joint, the base of the joints between two bodies, and its
// axes. A rotation axis of the stand-in turns at the desired velocity that its motor sets, within
// its limits; the stand-in's joints do not hold the bodies together and do not break.
using System;
using System.Collections.Generic;
using Engine.MathEx;
using Engine.Utils;

namespace Engine.PhysicsSystem
{
	public abstract class Joint
	{
		public enum Type
		{
			Hinge,
			Hinge2,
			Universal,
			Slider,
			Ball,
			Fixed,
		}

		public abstract class BaseAxis
		{
			internal Vec3 direction = new Vec3( 0, 0, 1 );
			Joint joint;

			public Vec3 Direction
			{
				get { return direction; }
				set
				{
					direction = value;
					if( joint != null )
						joint.ReCreateInWorld();
				}
			}

			internal void _InitInternal( Joint joint )
			{
				this.joint = joint;
			}

			internal virtual void _CopyDataFromInternal( BaseAxis source )
			{
				Direction = source.direction;
			}

			internal virtual bool _LoadInternal( TextBlock block, string modelFileName )
			{
				if( block.IsAttributeExist( "direction" ) )
					Direction = Vec3.Parse( block.GetAttribute( "direction" ) );
				return true;
			}

			internal virtual void _SaveInternal( TextBlock block )
			{
				block.SetAttribute( "direction", direction.ToString() );
			}
		}

		public class RotationAxis : BaseAxis
		{
			bool limitsEnabled;
			Radian limitLow;
			Radian limitHigh;
			Radian angle;
			Radian desiredVelocity;

			public bool LimitsEnabled
			{
				get { return limitsEnabled; }
				set { limitsEnabled = value; }
			}

			public Radian LimitLow
			{
				get { return limitLow; }
				set { limitLow = value; }
			}

			public Radian LimitHigh
			{
				get { return limitHigh; }
				set { limitHigh = value; }
			}

			/// <summary>The current angle of the axis.</summary>
			public Radian Angle { get { return angle; } }

			public virtual bool IsDesiredAngleSupported() { return false; }

			/// <summary>Not supported by the stand-in (see IsDesiredAngleSupported).</summary>
			public virtual void SetDesiredAngle( Radian angle, float maxTorque, float restoreMultiplier )
			{
			}

			public virtual bool IsDesiredVelocitySupported() { return true; }

			public virtual void SetDesiredVelocity( Radian velocity, float maxTorque )
			{
				desiredVelocity = velocity;
			}

			/// <summary>One step of the world: the axis turns at the desired velocity, within its limits.</summary>
			internal void Simulate( float delta )
			{
				angle = new Radian( (float)angle + (float)desiredVelocity * delta );
				if( limitsEnabled )
					MathFunctions.Clamp( ref angle, limitLow, limitHigh );
			}

			internal override void _CopyDataFromInternal( BaseAxis source )
			{
				base._CopyDataFromInternal( source );
				RotationAxis axis = (RotationAxis)source;
				LimitsEnabled = axis.limitsEnabled;
				LimitLow = axis.limitLow;
				LimitHigh = axis.limitHigh;
			}

			internal override bool _LoadInternal( TextBlock block, string modelFileName )
			{
				if( !base._LoadInternal( block, modelFileName ) )
					return false;
				if( block.IsAttributeExist( "limitsEnabled" ) )
					LimitsEnabled = bool.Parse( block.GetAttribute( "limitsEnabled" ) );
				if( block.IsAttributeExist( "limitLow" ) )
					LimitLow = (Radian)Degree.Parse( block.GetAttribute( "limitLow" ) );
				if( block.IsAttributeExist( "limitHigh" ) )
					LimitHigh = (Radian)Degree.Parse( block.GetAttribute( "limitHigh" ) );
				return true;
			}

			internal override void _SaveInternal( TextBlock block )
			{
				base._SaveInternal( block );
				if( LimitsEnabled )
				{
					block.SetAttribute( "limitsEnabled", "True" );
					block.SetAttribute( "limitLow", LimitLow.InDegrees().ToString() );
					block.SetAttribute( "limitHigh", LimitHigh.InDegrees().ToString() );
				}
			}
		}

		public class TranslationAxis : BaseAxis
		{
		}

		Type jointType;
		Body body1;
		Body body2;
		string name = "";
		bool contactsEnabled;
		bool pushedToWorld;
		List<Motor> motors = new List<Motor>();

		protected Joint( Type jointType, Body body1, Body body2 )
		{
			this.jointType = jointType;
			this.body1 = body1;
			this.body2 = body2;
			body1._AddJointInternal( this );
			if( body2 != null )
				body2._AddJointInternal( this );
		}

		public Type JointType { get { return jointType; } }
		public Body Body1 { get { return body1; } }
		public Body Body2 { get { return body2; } }

		public string Name
		{
			get { return name; }
			set { name = value ?? ""; }
		}

		/// <summary>Whether the joined bodies touch each other.</summary>
		public bool ContactsEnabled
		{
			get { return contactsEnabled; }
			set
			{
				contactsEnabled = value;
				ReCreateInWorld();
			}
		}

		/// <summary>The stand-in's joints do not break.</summary>
		public bool Broken { get { return false; } }

		public bool PushedToWorld
		{
			get { return pushedToWorld; }
			set
			{
				if( value != pushedToWorld )
					PhysicsWorld.SetPushed( PhysicsWorld.Instance.joints, this, pushedToWorld = value );
			}
		}

		/// <summary>The stand-in's world reads joints as they are: nothing to rebuild.</summary>
		protected void ReCreateInWorld()
		{
		}

		public abstract Vec3 GetPosition();
		public abstract BaseAxis GetAxisByIndex( int index );
		public abstract int GetAxisIndex( BaseAxis axis );

		public virtual bool IsStability()
		{
			return false;
		}

		protected virtual void OnDebugRender( DebugGeometry debugGeometry, float timeInterpolate, float alpha, bool simpleGeometry )
		{
		}

		internal void _AddMotorInternal( Motor motor ) { motors.Add( motor ); }
		internal void _RemoveMotorInternal( Motor motor ) { motors.Remove( motor ); }

		/// <summary>One step of the world: the rotation axes turn.</summary>
		internal void Simulate( float delta )
		{
			for( int index = 1; GetAxisByIndex( index ) != null; index++ )
			{
				RotationAxis axis = GetAxisByIndex( index ) as RotationAxis;
				if( axis != null )
					axis.Simulate( delta );
			}
		}

		protected internal virtual void OnCopyDataFrom( Joint source )
		{
			Name = source.name;
			ContactsEnabled = source.contactsEnabled;
		}

		protected internal virtual bool OnLoad( TextBlock block, string modelFileName )
		{
			if( block.IsAttributeExist( "name" ) )
				Name = block.GetAttribute( "name" );
			if( block.IsAttributeExist( "contactsEnabled" ) )
				ContactsEnabled = bool.Parse( block.GetAttribute( "contactsEnabled" ) );
			return true;
		}

		protected internal virtual void OnSave( TextBlock block )
		{
			if( !string.IsNullOrEmpty( Name ) )
				block.SetAttribute( "name", Name );
			if( ContactsEnabled )
				block.SetAttribute( "contactsEnabled", "True" );
		}

		/// <summary>Places the copy of a model's joint where the model's copy stands.</summary>
		protected internal virtual void OnResetTransformFromModelDeclaration( Joint declarationJoint, ref Vec3 position, ref Quat rotation )
		{
		}

		public void Dispose()
		{
			foreach( Motor motor in motors.ToArray() )
				motor.Dispose();
			PushedToWorld = false;
			body1._RemoveJointInternal( this );
			if( body2 != null )
				body2._RemoveJointInternal( this );
		}
	}
}
