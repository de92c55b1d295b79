// Engine stand-in: Engine.PhysicsSystem.PhysicsModel, a set of bodies with their shapes, joints and
// motors, loaded from and saved to a text block (a physics model file), copied for each object that
// uses it (the model cache keeps the loaded one) and pushed to the world. The file's blocks, in
// order (a joint names bodies above it, a motor a joint or bodies above it):
//   body { name  position  rotation  sleeping  shape { type = Sphere ... } }
//   joint { type = Hinge|Hinge2|Universal|Slider|Ball  body1  body2 ... }
//   motor { type = Servo  joint  axis (index of the joint's axis) ... }
//   motor { type = Attractor  body1  body2 ... }
// the rest of each block is read by the shape, joint or motor itself.
using System;
using System.Collections.Generic;
using Engine.MathEx;
using Engine.Utils;

namespace Engine.PhysicsSystem
{
	public class PhysicsModel
	{
		List<Body> bodies = new List<Body>();
		List<Joint> joints = new List<Joint>();
		List<Motor> motors = new List<Motor>();
		bool pushedToWorld;

		public IList<Body> Bodies { get { return bodies.AsReadOnly(); } }
		public IList<Motor> Motors { get { return motors.AsReadOnly(); } }

		/// <summary>The box around all the shapes of the bodies, in world coordinates (an empty box,
		/// minimum above maximum, when there is no shape).</summary>
		public Bounds GetGlobalBounds()
		{
			Vec3 minimum = new Vec3( float.MaxValue, float.MaxValue, float.MaxValue );
			Vec3 maximum = new Vec3( float.MinValue, float.MinValue, float.MinValue );
			foreach( Body body in bodies )
			{
				foreach( Shape shape in body.Shapes )
				{
					Bounds bounds = shape.GetGlobalBounds();
					minimum = new Vec3( Math.Min( minimum.X, bounds.Minimum.X ), Math.Min( minimum.Y, bounds.Minimum.Y ), Math.Min( minimum.Z, bounds.Minimum.Z ) );
					maximum = new Vec3( Math.Max( maximum.X, bounds.Maximum.X ), Math.Max( maximum.Y, bounds.Maximum.Y ), Math.Max( maximum.Z, bounds.Maximum.Z ) );
				}
			}
			return new Bounds( minimum, maximum );
		}

		public Body GetBody( string name )
		{
			return bodies.Find( b => b.Name == name );
		}

		public Joint GetJoint( string name )
		{
			return joints.Find( j => j.Name == name );
		}

		public bool Load( TextBlock block, string modelFileName )
		{
			foreach( TextBlock child in block.Children )
			{
				string error = null;
				if( child.Name == "body" )
					error = LoadBody( child, modelFileName );
				else if( child.Name == "joint" )
				{
					Joint.Type type;
					Joint joint = null;
					if( Enum.TryParse( child.GetAttribute( "type" ), out type ) )
						joint = CreateJoint( type, GetBody( child.GetAttribute( "body1" ) ), GetBody( child.GetAttribute( "body2" ) ) );
					if( joint == null )
						error = "Invalid joint type or bodies";
					else if( !joint.OnLoad( child, modelFileName ) )
						return false;
				}
				else if( child.Name == "motor" )
				{
					Motor.Type type;
					Motor motor = null;
					if( Enum.TryParse( child.GetAttribute( "type" ), out type ) )
					{
						int axis;
						int.TryParse( child.GetAttribute( "axis" ), out axis );
						motor = CreateMotor( type, GetJoint( child.GetAttribute( "joint" ) ), axis,
							GetBody( child.GetAttribute( "body1" ) ), GetBody( child.GetAttribute( "body2" ) ) );
					}
					if( motor == null )
						error = "Invalid motor type, joint, axis or bodies";
					else if( !motor.OnLoad( child, modelFileName ) )
						return false;
				}
				if( error != null )
				{
					Log.Error( "PhysicsModel: {0} in \"{1}\" of \"{2}\".", error, child.Name, modelFileName );
					return false;
				}
			}
			return true;
		}

		string LoadBody( TextBlock block, string modelFileName )
		{
			Body body = new Body();
			bodies.Add( body );
			body.Name = block.GetAttribute( "name" );
			if( block.IsAttributeExist( "position" ) )
				body.Position = Vec3.Parse( block.GetAttribute( "position" ) );
			if( block.IsAttributeExist( "rotation" ) )
				body.Rotation = Quat.Parse( block.GetAttribute( "rotation" ) );
			if( block.IsAttributeExist( "sleeping" ) )
				body.Sleeping = bool.Parse( block.GetAttribute( "sleeping" ) );
			foreach( TextBlock shapeBlock in block.Children )
			{
				Shape.Type type;
				Shape shape = null;
				if( shapeBlock.Name == "shape" && Enum.TryParse( shapeBlock.GetAttribute( "type" ), out type ) )
					shape = body.CreateShape( type );
				if( shape == null )
					return "Invalid shape";
				if( !shape.OnLoad( shapeBlock, modelFileName ) )
					return "Invalid shape";
			}
			return null;
		}

		Joint CreateJoint( Joint.Type type, Body body1, Body body2 )
		{
			if( body1 == null || body2 == null )
				return null;
			Joint joint = PhysicsWorld.Instance.CreateJoint( type, body1, body2 );
			if( joint != null )
				joints.Add( joint );
			return joint;
		}

		Motor CreateMotor( Motor.Type type, Joint joint, int axisIndex, Body body1, Body body2 )
		{
			Motor motor = null;
			if( type == Motor.Type.Servo && joint != null && joint.GetAxisByIndex( axisIndex ) is Joint.RotationAxis )
				motor = new ServoMotor( joint, (Joint.RotationAxis)joint.GetAxisByIndex( axisIndex ) );
			else if( type == Motor.Type.Attractor && body1 != null && body2 != null )
				motor = new AttractorMotor( body1, body2 );
			if( motor != null )
				motors.Add( motor );
			return motor;
		}

		public void Save( TextBlock block )
		{
			foreach( Body body in bodies )
			{
				TextBlock bodyBlock = block.AddChild( "body" );
				bodyBlock.SetAttribute( "name", body.Name );
				if( body.Position != Vec3.Zero )
					bodyBlock.SetAttribute( "position", body.Position.ToString() );
				if( body.Rotation != Quat.Identity )
					bodyBlock.SetAttribute( "rotation", body.Rotation.ToString() );
				if( body.Sleeping )
					bodyBlock.SetAttribute( "sleeping", "True" );
				foreach( Shape shape in body.Shapes )
				{
					TextBlock shapeBlock = bodyBlock.AddChild( "shape" );
					shapeBlock.SetAttribute( "type", shape.ShapeType.ToString() );
					shape.OnSave( shapeBlock );
				}
			}
			foreach( Joint joint in joints )
			{
				TextBlock jointBlock = block.AddChild( "joint" );
				jointBlock.SetAttribute( "type", joint.JointType.ToString() );
				jointBlock.SetAttribute( "body1", joint.Body1.Name );
				jointBlock.SetAttribute( "body2", joint.Body2.Name );
				joint.OnSave( jointBlock );
			}
			foreach( Motor motor in motors )
			{
				TextBlock motorBlock = block.AddChild( "motor" );
				motorBlock.SetAttribute( "type", motor.MotorType.ToString() );
				ServoMotor servo = motor as ServoMotor;
				AttractorMotor attractor = motor as AttractorMotor;
				if( servo != null )
				{
					motorBlock.SetAttribute( "joint", servo.Joint.Name );
					motorBlock.SetAttribute( "axis", servo.Joint.GetAxisIndex( servo.JointAxis ).ToString() );
				}
				else if( attractor != null )
				{
					motorBlock.SetAttribute( "body1", attractor.Body1.Name );
					motorBlock.SetAttribute( "body2", attractor.Body2.Name );
				}
				motor.OnSave( motorBlock );
			}
		}

		/// <summary>A copy of the model placed at the position, turned by the rotation.</summary>
		public PhysicsModel CreateCopy( Vec3 position, Quat rotation )
		{
			PhysicsModel copy = new PhysicsModel();
			foreach( Body source in bodies )
			{
				Body body = new Body();
				copy.bodies.Add( body );
				body.Name = source.Name;
				body.Position = position + source.Position * rotation;
				body.Rotation = rotation * source.Rotation;
				body.Sleeping = source.Sleeping;
				foreach( Shape shape in source.Shapes )
					body.CreateShape( shape.ShapeType ).OnCopyDataFrom( shape );
			}
			foreach( Joint source in joints )
			{
				Joint joint = copy.CreateJoint( source.JointType, copy.bodies[ bodies.IndexOf( source.Body1 ) ], copy.bodies[ bodies.IndexOf( source.Body2 ) ] );
				joint.OnCopyDataFrom( source );
				joint.OnResetTransformFromModelDeclaration( source, ref position, ref rotation );
			}
			foreach( Motor source in motors )
			{
				ServoMotor servo = source as ServoMotor;
				AttractorMotor attractor = source as AttractorMotor;
				Motor motor = copy.CreateMotor( source.MotorType,
					servo != null ? copy.joints[ joints.IndexOf( servo.Joint ) ] : null, servo != null ? servo.Joint.GetAxisIndex( servo.JointAxis ) : 0,
					attractor != null ? copy.bodies[ bodies.IndexOf( attractor.Body1 ) ] : null, attractor != null ? copy.bodies[ bodies.IndexOf( attractor.Body2 ) ] : null );
				motor.OnCopyDataFrom( source );
			}
			return copy;
		}

		/// <summary>Puts the bodies, joints and motors in the world, or takes them out.</summary>
		public bool PushedToWorld
		{
			get { return pushedToWorld; }
			set
			{
				pushedToWorld = value;
				foreach( Body body in bodies )
					body.PushedToWorld = value;
				foreach( Joint joint in joints )
					joint.PushedToWorld = value;
				foreach( Motor motor in motors )
					motor.PushedToWorld = value;
			}
		}

		public void Dispose()
		{
			foreach( Motor motor in motors )
				motor.Dispose();
			foreach( Joint joint in joints )
				joint.Dispose();
			foreach( Body body in bodies )
				body.Dispose();
			motors.Clear();
			joints.Clear();
			bodies.Clear();
			pushedToWorld = false;
		}
	}
}
