/*
 * Drives one rotation axis of a joint toward a target angle on every update, and also saves and
 * loads its settings. The constructor registers the motor with its joint, and Dispose unregisters
 * it. OnUpdate clamps the target to the axis limits when limits are on. It then uses the library's
 * desired-angle call if the axis supports it, or else a desired velocity based on the angle error.
 * If the axis supports neither, it logs a warning once, and the flag for that warning is cleared
 * each time PushedToWorld is set. Disabling or disposing the motor while it is pushed to the world
 * resets the axis target to zero. Angles are stored in radians but written to text blocks in
 * degrees.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

using Engine.PhysicsSystem;
using Engine.MathEx;
using Engine.Utils;

namespace Engine.PhysicsSystem
{
	/// <summary>
	/// Servo motor.
	/// </summary>
	public sealed class ServoMotor : Motor
	{
		Joint joint;
		Joint.RotationAxis jointAxis;
		float desiredAngle;
		bool alreadyShowedNotSupportingWarning;
		/// <summary>
		/// Defaults to 10, which matches the DefaultValue attribute; the setter turns negative
		/// values into 0.
		/// </summary>
		float maxTorque = 10;
		float restoreMultiplier = 1;
		//

		internal ServoMotor( Joint joint, Joint.RotationAxis jointAxis )
			: base( Motor.Type.Servo )
		{
			this.joint = joint;
			this.jointAxis = jointAxis;

			// Registration is undone in Dispose through _RemoveMotorInternal.
			joint._AddMotorInternal( this );
		}

		public override void Dispose()
		{
			// Nulling the joint at the end of this block makes a second Dispose skip the joint
			// work and only call the base.
			if( joint != null )
			{
				// The axis target is reset before the joint and axis references are cleared,
				// because JointAxis is still needed for the reset.
				if( PushedToWorld )
				{
					if( JointAxis.IsDesiredAngleSupported() )
						JointAxis.SetDesiredAngle( (Radian)0, 0, 0 );
					else if( JointAxis.IsDesiredVelocitySupported() )
						JointAxis.SetDesiredVelocity( (Radian)0, 0 );
				}

				joint._RemoveMotorInternal( this );
				joint = null;
				jointAxis = null;
			}

			base.Dispose();
		}

		/// <summary>
		/// Gets the joint for the motor.
		/// </summary>
		[Category( "General" )]
		public Joint Joint
		{
			get { return joint; }
		}

		/// <summary>
		/// Gets the axis for the motor.
		/// </summary>
		[Category( "General" )]
		public Joint.RotationAxis JointAxis
		{
			get { return jointAxis; }
		}

		/// <summary>
		/// Gets or sets desired angle for the motor.
		/// </summary>
		[Category( "General" )]
		[DefaultValue( typeof( Radian ), "0" )]
		[TypeConverter( typeof( RadianAsDegreeConverter ) )]
		public Radian DesiredAngle
		{
			get { return (Radian)desiredAngle; }
			set { desiredAngle = (float)value; }
		}

		/// <summary>
		/// Gets or sets the maximum torque of the motor.
		/// </summary>
		[Category( "General" )]
		[DefaultValue( 10.0f )]
		public float MaxTorque
		{
			get { return maxTorque; }
			set
			{
				// A negative torque becomes 0; for example, -3 is stored as 0.
				if( value < 0 )
					value = 0;
				maxTorque = value;
			}
		}

		/// <summary>
		/// Gets or sets the restore of the motor.
		/// </summary>
		[Category( "General" )]
		[DefaultValue( 1.0f )]
		public float RestoreMultiplier
		{
			get { return restoreMultiplier; }
			set { restoreMultiplier = value; }
		}

		protected override void OnSetEnabled()
		{
			base.OnSetEnabled();

			//reset desired angle or velocity
			if( PushedToWorld && !Enabled )
			{
				if( JointAxis.IsDesiredAngleSupported() )
					JointAxis.SetDesiredAngle( (Radian)0, 0, 0 );
				else if( JointAxis.IsDesiredVelocitySupported() )
					JointAxis.SetDesiredVelocity( (Radian)0, 0 );
			}
		}

		/// <summary>
		/// Returns a string that represents the ServoMotor.
		/// </summary>
		/// <returns>A string that represents the ServoMotor.</returns>
		public override string ToString()
		{
			string result = "Servo";
			if( !string.IsNullOrEmpty( Name ) )
				result += ": " + Name;
			return result;
		}

		/// <summary>
		/// The cast throws if the source is not a ServoMotor. The values are copied through the
		/// setters, so the torque clamp is applied again.
		/// </summary>
		protected internal override void OnCopyDataFrom( Motor source )
		{
			base.OnCopyDataFrom( source );

			ServoMotor s = (ServoMotor)source;
			MaxTorque = s.maxTorque;
			RestoreMultiplier = s.restoreMultiplier;
			DesiredAngle = (Radian)s.desiredAngle;
		}

		/// <summary>
		/// Attributes that are missing keep their current values. desiredAngle is read as degrees
		/// and converted to radians.
		/// </summary>
		protected internal override bool OnLoad( TextBlock block, string modelFileName )
		{
			if( !base.OnLoad( block, modelFileName ) )
				return false;

			//maxTorque
			if( block.IsAttributeExist( "maxTorque" ) )
				MaxTorque = float.Parse( block.GetAttribute( "maxTorque" ) );

			//restoreMultiplier
			if( block.IsAttributeExist( "restoreMultiplier" ) )
				RestoreMultiplier = float.Parse( block.GetAttribute( "restoreMultiplier" ) );

			//desiredAngle
			if( block.IsAttributeExist( "desiredAngle" ) )
				DesiredAngle = (Radian)Degree.Parse( block.GetAttribute( "desiredAngle" ) );

			return true;
		}

		/// <summary>
		/// maxTorque and restoreMultiplier are always written; desiredAngle is written only when it
		/// is not zero, which matches its DefaultValue.
		/// </summary>
		protected internal override void OnSave( TextBlock block )
		{
			base.OnSave( block );

			//maxTorque
			block.SetAttribute( "maxTorque", MaxTorque.ToString() );

			block.SetAttribute( "restoreMultiplier", RestoreMultiplier.ToString() );

			//desiredAngle
			if( DesiredAngle != (Radian)0 )
				block.SetAttribute( "desiredAngle", DesiredAngle.InDegrees().ToString() );
		}

		protected internal override void OnLoadWorldSerialization( TextBlock block )
		{
			base.OnLoadWorldSerialization( block );

			//maxTorque
			if( block.IsAttributeExist( "maxTorque" ) )
				MaxTorque = float.Parse( block.GetAttribute( "maxTorque" ) );

			//restoreMultiplier
			if( block.IsAttributeExist( "restoreMultiplier" ) )
				RestoreMultiplier = float.Parse( block.GetAttribute( "restoreMultiplier" ) );

			//desiredAngle
			if( block.IsAttributeExist( "desiredAngle" ) )
				DesiredAngle = Degree.Parse( block.GetAttribute( "desiredAngle" ) ).InRadians();
		}

		/// <summary>
		/// Only the desired angle is compared with the declaration motor, and it is written only
		/// when it differs; torque and multiplier are always written.
		/// </summary>
		protected internal override void OnSaveWorldSerialization( Motor motorDeclaration, TextBlock block )
		{
			base.OnSaveWorldSerialization( motorDeclaration, block );

			ServoMotor motorDeclaration2 = (ServoMotor)motorDeclaration;

			//maxTorque
			block.SetAttribute( "maxTorque", MaxTorque.ToString() );

			block.SetAttribute( "restoreMultiplier", RestoreMultiplier.ToString() );

			//desiredAngle
			if( DesiredAngle != motorDeclaration2.DesiredAngle )
				block.SetAttribute( "desiredAngle", DesiredAngle.InDegrees().ToString() );
		}

		public override bool PushedToWorld
		{
			get { return base.PushedToWorld; }
			set
			{
				base.PushedToWorld = value;

				// Clearing the flag lets the unsupported-axis warning appear again after each
				// change to the world state.
				alreadyShowedNotSupportingWarning = false;
			}
		}

		protected internal override void OnUpdate()
		{
			base.OnUpdate();

			Radian angle = DesiredAngle;
			// For example, a target of 1.2 rad with limits [-0.5, 0.8] is clamped to 0.8.
			if( JointAxis.LimitsEnabled )
				MathFunctions.Clamp( ref angle, JointAxis.LimitLow, JointAxis.LimitHigh );

			if( JointAxis.IsDesiredAngleSupported() )
				JointAxis.SetDesiredAngle( angle, MaxTorque, RestoreMultiplier );
			else if( JointAxis.IsDesiredVelocitySupported() )
			{
				// Velocity fallback: the error is scaled by RestoreMultiplier. For example, an
				// error of 0.2 rad with a multiplier of 2 requests a velocity of 0.4.
				Radian deltaAngle = angle - JointAxis.Angle;

				//wake up the bodies while the current angle differs from the desired one
				if( (Radian)Math.Abs( (float)deltaAngle ) > new Degree( .5f ).InRadians() )
				{
					joint.Body1.Sleeping = false;
					joint.Body2.Sleeping = false;
				}

				JointAxis.SetDesiredVelocity( deltaAngle * RestoreMultiplier, maxTorque );
			}
			else
			{
				if( !alreadyShowedNotSupportingWarning )
				{
					Log.Warning( "ServoMotor: Motor with \"{0}\" are not supported for this physics library.", joint.ToString() );
					alreadyShowedNotSupportingWarning = true;
				}
			}
		}
	}
}
