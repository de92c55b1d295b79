// Engine stand-in: Engine.PhysicsSystem.PhysicsWorld, the physics world. The engine app creates it
// at start: the contact groups are set up (PhysicsSetup.ContactGroupSetup) and the model cache
// (ModelCache.ModelRegistry) starts. It holds the bodies, joints and motors pushed to it, steps them
// with the app, and casts rays against the shapes' bounds. Its joints are the stand-in's own
// subclasses of the joints of the physics system.
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using Engine.MathEx;

namespace Engine.PhysicsSystem
{
	public class PhysicsWorld
	{
		public const int MaxContactGroups = 32;

		public sealed class MaterialData
		{
			public MaterialData( string name )
			{
				Name = name;
			}

			public string Name { get; }
			public float DefaultHardness { get; } = .5f;
			public float DefaultStaticFriction { get; } = .5f;
			public float DefaultDynamicFriction { get; } = .5f;
			public float DefaultBounciness { get; } = .5f;
			public float DefaultDensity { get; } = .5f;
		}

		/// <summary>Picks a material name in the property grid.</summary>
		public class MaterialNameEditor : UITypeEditor
		{
		}

		static PhysicsWorld instance;
		bool[,] contactGroups = new bool[ MaxContactGroups, MaxContactGroups ];
		string[] contactGroupNames = new string[ MaxContactGroups ];
		int noContactGroup;
		int defaultDynamicContactGroup;
		List<MaterialData> materials = new List<MaterialData> { new MaterialData( "Default" ) };
		internal List<Body> bodies = new List<Body>();
		internal List<Joint> joints = new List<Joint>();
		internal List<Motor> motors = new List<Motor>();

		public static PhysicsWorld Instance { get { return instance; } }

		/// <summary>Creates the world (a new one replaces the last): sets up its contact groups and
		/// starts the model cache.</summary>
		internal static void Init()
		{
			ModelCache.ModelRegistry.Shutdown();
			instance = new PhysicsWorld();
			PhysicsSetup.ContactGroupSetup.ConfigureContactGroups();
			ModelCache.ModelRegistry.Initialize();
		}

		/// <summary>Puts the body, joint or motor in the world's list, or takes it out.</summary>
		internal static void SetPushed<T>( List<T> list, T item, bool pushed )
		{
			if( pushed )
				list.Add( item );
			else
				list.Remove( item );
		}

		public string DriverName { get { return "Stand-in"; } }

		public int NoContactGroup
		{
			get { return noContactGroup; }
			set { noContactGroup = value; }
		}

		public int DefaultDynamicContactGroup
		{
			get { return defaultDynamicContactGroup; }
			set { defaultDynamicContactGroup = value; }
		}

		/// <summary>Lets the group touch every group, or none.</summary>
		public void SetupContactGroup( int group, bool contactable )
		{
			for( int other = 0; other < MaxContactGroups; other++ )
				SetupContactGroups( group, other, contactable );
		}

		public void SetupContactGroups( int group1, int group2, bool contactable )
		{
			contactGroups[ group1, group2 ] = contactable;
			contactGroups[ group2, group1 ] = contactable;
		}

		public bool IsContactGroupsContactable( int group1, int group2 )
		{
			return contactGroups[ group1, group2 ];
		}

		public void SetContactGroupName( int group, string name )
		{
			contactGroupNames[ group ] = name;
		}

		public string GetContactGroupName( int group )
		{
			return contactGroupNames[ group ];
		}

		/// <summary>The group of that name, or -1.</summary>
		public int GetContactGroupByName( string name )
		{
			return Array.IndexOf( contactGroupNames, name );
		}

		public MaterialData GetMaterialDataByName( string name )
		{
			return materials.Find( m => m.Name == name );
		}

		/// <summary>The nearest shape in the world whose bounds the ray crosses, among the shapes whose
		/// group touches the given group; a result with a null shape when none.</summary>
		public RayCastResult RayCast( Ray ray, int contactGroup )
		{
			RayCastResult result = new RayCastResult();
			float nearest = float.MaxValue;
			foreach( Body body in bodies )
			{
				foreach( Shape shape in body.Shapes )
				{
					float scale;
					Vec3 normal;
					if( !IsContactGroupsContactable( contactGroup, shape.ContactGroup ) ||
						!shape.GetGlobalBounds().RayIntersection( ray, out scale, out normal ) || scale >= nearest )
						continue;
					nearest = scale;
					result.Shape = shape;
					result.Position = ray.GetPointOnRay( scale );
					result.Normal = normal;
					result.Distance = scale * ray.Direction.Length();
				}
			}
			return result;
		}

		/// <summary>One step: the motors update, then the joints' axes and the bodies move.</summary>
		internal void Simulate( float delta )
		{
			foreach( Motor motor in motors.ToArray() )
				if( motor.Enabled )
					motor.OnUpdate();
			foreach( Joint joint in joints )
				joint.Simulate( delta );
			foreach( Body body in bodies )
				body.Simulate( delta );
		}

		/// <summary>Creates a joint of the type between the bodies; null for a type the stand-in lacks.</summary>
		public Joint CreateJoint( Joint.Type type, Body body1, Body body2 )
		{
			switch( type )
			{
			case Joint.Type.Hinge: return new StandInHingeJoint( body1, body2 );
			case Joint.Type.Hinge2: return new StandInHinge2Joint( body1, body2 );
			case Joint.Type.Universal: return new StandInUniversalJoint( body1, body2 );
			case Joint.Type.Slider: return new StandInSliderJoint( body1, body2 );
			case Joint.Type.Ball: return new StandInBallJoint( body1, body2 );
			}
			return null;
		}

		sealed class StandInHingeJoint : HingeJoint
		{
			public StandInHingeJoint( Body body1, Body body2 ) : base( body1, body2, new RotationAxis() ) { }
		}

		sealed class StandInHinge2Joint : Hinge2Joint
		{
			public StandInHinge2Joint( Body body1, Body body2 ) : base( body1, body2, new RotationAxis(), new RotationAxis() ) { }
		}

		sealed class StandInUniversalJoint : UniversalJoint
		{
			public StandInUniversalJoint( Body body1, Body body2 ) : base( body1, body2, new RotationAxis(), new RotationAxis() ) { }
		}

		sealed class StandInSliderJoint : SliderJoint
		{
			public StandInSliderJoint( Body body1, Body body2 ) : base( body1, body2, new TranslationAxis() ) { }
		}

		sealed class StandInBallJoint : BallJoint
		{
			public StandInBallJoint( Body body1, Body body2 ) : base( body1, body2, new RotationAxis(), new RotationAxis(), new RotationAxis() ) { }
		}
	}
}
