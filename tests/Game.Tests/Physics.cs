/*
 * Tests of physics models read from models/crane.physics, both directly and through the model
 * cache and the entity system. They cover per-object copies, ray casts by contact group, the fixed
 * contact-group pairing, mass from shape volume and density, placed copies of joints and height
 * fields, save and load round trips, and motors stepped by the engine's tick command. The Crane
 * helpers load the model, create a map object that names it, turn a model into text with
 * normalised line ends, and fetch the turn hinge's rotation axis. Each test starts by constructing
 * a fresh EngineApp.
 */
using System;
using System.IO;
using System.Linq;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.PhysicsSystem;
using Engine.Utils;
using ModelCache;
using Xunit;

namespace Game.Tests
{
	static class Crane
	{
		/// <summary>The test model file (Data/models/crane.physics) as the model cache reads it.</summary>
		public static PhysicsModel Load()
		{
			// The Load call is wrapped in an assertion, so a model that fails to load fails the
			// test at this point.
			PhysicsModel model = new PhysicsModel();
			Assert.True( model.Load( TextBlockUtils.LoadFromVirtualFile( "models/crane.physics" ), "crane" ) );
			return model;
		}

		/// <summary>A map object whose type names the crane model, created as the map creates it.</summary>
		public static MapObject Create()
		{
			// The type spells the file as Models/Crane.physics. The cache test shows that case and
			// slash direction do not matter.
			EntityType type = EntityTypes.Instance.LoadType( Run.Block( "type Crane\n{\n\tclass = MapObject\n\tphysicsModel = Models/Crane.physics\n}\n" ).Children[ 0 ] );
			MapObject crane = (MapObject)Entities.Instance.Create( type, null );
			crane.PostCreate();
			return crane;
		}

		public static string Saved( PhysicsModel model )
		{
			TextBlock block = new TextBlock();
			model.Save( block );
			// Line ends are normalised so that comparisons of saved text do not depend on the
			// platform.
			return block.DumpToString().Replace( "\r\n", "\n" );
		}

		public static Joint.RotationAxis TurnAxis( PhysicsModel model )
		{
			// The cast throws if the joint named "turn" is not a hinge.
			return ( (HingeJoint)model.GetJoint( "turn" ) ).Axis;
		}
	}

	public class PhysicsTests
	{
		[Fact]
		public void AMapObjectGetsACopyOfItsModelAndARayHitsItsSphere()
		{
			new EngineApp();
			PhysicsModel model = Crane.Create().PhysicsModel;
			PhysicsModel declaration = ModelRegistry.GetInstance().LoadModel( "models\\crane.physics" );
			// The bodies differ but the saved text is the same, so the map object holds its own
			// copy of the cached model.
			Assert.NotSame( declaration.Bodies[ 0 ], model.Bodies[ 0 ] );
			Assert.Equal( Crane.Saved( declaration ), Crane.Saved( model ) );

			// The ray passes the wheel (no contact group) before it meets the base; a ray of the
			// cast-all group stops at the wheel.
			Ray ray = new Ray( new Vec3( 0, -10, 0 ), new Vec3( 0, 20, 0 ) );
			// The ray starts at (0, -10, 0) and is 20 long along Y. It hits the base's surface at
			// y = -2, which is 8 along the ray, with its normal facing back towards the start.
			RayCastResult hit = PhysicsWorld.Instance.RayCast( ray, PhysicsWorld.Instance.GetContactGroupByName( "castOnlyContact" ) );
			Assert.Same( model.GetBody( "base" ).Shapes[ 0 ], hit.Shape );
			Assert.Equal( new Vec3( 0, -2, 0 ), hit.Position );
			Assert.Equal( new Vec3( 0, -1, 0 ), hit.Normal );
			Assert.Equal( 8, hit.Distance, 4 );
			// Group 0 is castAll in the name list below.
			Assert.Same( model.GetBody( "wheel" ), PhysicsWorld.Instance.RayCast( ray, 0 ).Shape.Body );
			// This ray is only 7 long, so it ends at y = -3, before the base's surface at -2.
			Assert.Null( PhysicsWorld.Instance.RayCast( new Ray( new Vec3( 0, -10, 0 ), new Vec3( 0, 7, 0 ) ), 6 ).Shape );
		}

		[Fact]
		public void TheModelCacheLoadsOnceByNormalisedNameUnloadsAndReleases()
		{
			new EngineApp();
			ModelRegistry registry = ModelRegistry.GetInstance();
			PhysicsModel model = registry.LoadModel( "Models/Crane.physics" );
			// The lookup ignores case and slash direction.
			Assert.Same( model, registry.LoadModel( "models\\CRANE.physics" ) );

			registry.Unload( "MODELS\\crane.physics" );
			// Unload empties the bodies of the model that was handed out. A later load then builds
			// a new object.
			Assert.Empty( model.Bodies );
			PhysicsModel reloaded = registry.LoadModel( "models/crane.physics" );
			Assert.NotSame( model, reloaded );
			registry.ReleaseAll();
			Assert.Empty( reloaded.Bodies );

			// A missing file or a model that fails to load is not kept: the next call tries again.
			RamArchive.RamArchive.Write( "models/broken.physics", "body\n{\n\tshape\n\t{\n\t\ttype = Sphere\n\t\tcontactGroup = nowhere\n\t}\n}\n" );
			// The failure is reported on the captured output, with the name shown in its
			// normalised backslash form, and null is returned.
			string output = Run.Captured( () => Assert.Null( registry.LoadModel( "Models/Broken.physics" ) ) );
			Assert.Contains( "Invalid contact group name \"nowhere\" \"models\\broken.physics\"", output );
			RamArchive.RamArchive.Write( "models/broken.physics", "body\n{\n\tshape\n\t{\n\t\ttype = Sphere\n\t}\n}\n" );
			// Loading under the same name succeeds once the file is valid, so the failed load was
			// not cached.
			Assert.Single( registry.LoadModel( "Models/Broken.physics" ).Bodies );
		}

		[Fact]
		public void ContactGroupSetupPairsTheGroupsAndShapesTouchByGroupAndJoint()
		{
			new EngineApp();
			PhysicsWorld world = PhysicsWorld.Instance;
			string[] names = { "castAll", "collision", "dynamic", "noContact", "castOnlyCollision", "castOnlyDynamic", "castOnlyContact" };
			// Group indices follow the names list: 2 is dynamic and 3 is noContact.
			Assert.Equal( names, Enumerable.Range( 0, names.Length ).Select( world.GetContactGroupName ) );
			Assert.Equal( 2, world.DefaultDynamicContactGroup );
			Assert.Equal( 3, world.NoContactGroup );
			int[][] pairs = { new[] { 2, 2 }, new[] { 2, 1 }, new[] { 4, 1 }, new[] { 5, 2 }, new[] { 6, 1 }, new[] { 6, 2 } };
			for( int a = 0; a < PhysicsWorld.MaxContactGroups; a++ )
			{
				for( int b = 0; b < PhysicsWorld.MaxContactGroups; b++ )
				{
					// castAll (0) pairs with every group. Otherwise only the listed pairs touch,
					// in either order, and groups past the named ones pair only with group 0.
					bool paired = a == 0 || b == 0 || pairs.Any( p => p[ 0 ] == a && p[ 1 ] == b || p[ 0 ] == b && p[ 1 ] == a );
					Assert.True( paired == world.IsContactGroupsContactable( a, b ), a + " " + b );
				}
			}

			PhysicsModel model = Crane.Load();
			Func<string, Shape> shape = name => model.GetBody( name ).Shapes[ 0 ];
			Assert.True( shape( "hook" ).IsContactableWithShape( shape( "base" ) ) );
			Assert.False( shape( "base" ).IsContactableWithShape( shape( "arm" ) ) );
			Assert.True( shape( "arm" ).IsContactableWithShape( shape( "weight" ) ) );
			Assert.False( shape( "hook" ).IsContactableWithShape( shape( "wheel" ) ) );
			Assert.False( shape( "wheel" ).Contact );
			// Switching Contact off moves the shape to the no-contact group. Switching it back on
			// moves it to the default dynamic group, not to the group it had before.
			shape( "hook" ).Contact = false;
			Assert.Equal( world.NoContactGroup, shape( "hook" ).ContactGroup );
			Assert.False( shape( "hook" ).IsContactableWithShape( shape( "base" ) ) );
			shape( "hook" ).Contact = true;
			Assert.Equal( world.DefaultDynamicContactGroup, shape( "hook" ).ContactGroup );
		}

		[Fact]
		public void ShapesGiveTheBodyItsMassFromVolumeAndDensity()
		{
			new EngineApp();
			Body body = Crane.Load().GetBody( "base" );
			SphereShape sphere = (SphereShape)body.Shapes[ 0 ];
			// 33.5103 is 4/3·π·2³, a sphere of radius 2. A mass of twice the volume gives a
			// density of 2.
			Assert.Equal( 33.5103f, sphere.Volume, 3 );
			Assert.Equal( 67.0206f, body.Mass, 3 );

			// A negative radius is measured by its size: -1 gives the volume of radius 1, 4.18879,
			// and at density 2 a mass of 8.37758.
			sphere.Radius = -1;
			Assert.Equal( 4.18879f, sphere.Volume, 4 );
			Assert.Equal( 8.37758f, body.Mass, 4 );
			sphere.Radius = 0;
			// A radius of zero is raised to .01.
			Assert.Equal( .01f, sphere.Radius );
			sphere.Radius = 1;
			sphere.Density = 0;
			// A density of zero counts as .0001, so the mass is .0001 times the unit sphere's
			// volume.
			Assert.Equal( .0001f * 4.18879f, body.Mass, 6 );

			HeightFieldShape field = (HeightFieldShape)body.CreateShape( Shape.Type.HeightField );
			// A height field has no volume and leaves the mass unchanged. It is appended as the
			// body's second shape, with BodyIndex 1.
			Assert.Equal( 0, field.Volume );
			Assert.Equal( .0001f * 4.18879f, body.Mass, 6 );
			Assert.Same( field, body.Shapes[ 1 ] );
			Assert.Equal( 1, field.BodyIndex );
		}

		[Fact]
		public void CopiesStandWhereTheyArePlacedAndOwnTheirData()
		{
			new EngineApp();
			PhysicsModel model = Crane.Load();
			HeightFieldShape field = (HeightFieldShape)model.GetBody( "base" ).CreateShape( Shape.Type.HeightField );
			// This builds a 2 by 2 grid spaced 2 in X and 3 in Y. Only the last sample is at full
			// height, which maps to the Z scale of 10.
			field.SampleCount = new Vec2i( 2, 2 );
			field.SamplesScale = new Vec3( 2, 3, 10 );
			field.Samples = new HeightFieldShape.Sample[ 4 ];
			field.Samples[ 3 ].Height = ushort.MaxValue;

			// Turned a quarter round Z and moved to (10, 0, 0).
			Quat quarter = new Quat( 0, 0, (float)Math.Sqrt( .5 ), (float)Math.Sqrt( .5 ) );
			PhysicsModel copy = model.CreateCopy( new Vec3( 10, 0, 0 ), quarter );
			// A quarter turn about Z takes (x, y, z) to (-y, x, z). So a hook at (4, 0, 3) lands
			// at (0, 4, 3), and moving it by 10 in X gives (10, 4, 3).
			AssertNear( new Vec3( 10, 4, 3 ), copy.GetBody( "hook" ).Position );
			AssertNear( new Vec3( 10, 4, 2 ), ( (UniversalJoint)copy.GetJoint( "cable" ) ).Anchor );
			AssertNear( new Vec3( 0, 1, 0 ), ( (UniversalJoint)copy.GetJoint( "cable" ) ).Axis1.Direction );
			AssertNear( new Vec3( 13, 0, 0 ), ( (Hinge2Joint)copy.GetJoint( "axle" ) ).Anchor );
			AssertNear( new Vec3( 10, -3, 3 ), ( (BallJoint)copy.GetJoint( "mount" ) ).Anchor );
			Assert.Equal( Crane.TurnAxis( model ).LimitHigh, Crane.TurnAxis( copy ).LimitHigh );

			HeightFieldShape fieldCopy = (HeightFieldShape)copy.GetBody( "base" ).Shapes[ 1 ];
			Assert.NotSame( field.Samples, fieldCopy.Samples );
			// The original's sample is lowered after copying. Vertex 3 of the copy still sits at
			// the full height of 10, so the copy keeps its own samples.
			field.Samples[ 3 ].Height = 0;
			Vec3[] vertices;
			int[] indices;
			fieldCopy.GetVerticesAndIndices( false, out vertices, out indices );
			Assert.Equal( new Vec3( 2, 3, 10 ), vertices[ 3 ] );
			// One cell makes two triangles, which is 6 indices.
			Assert.Equal( 6, indices.Length );
			// Bounds of the grid (one spacing wider than its last sample) turned with the body.
			Bounds bounds = fieldCopy.GetGlobalBounds();
			// Locally the grid spans X 0 to 4 and Y 0 to 6. After the turn and move, this becomes
			// X 4 to 10 and Y 0 to 4, with Z from 0 to 10.
			AssertNear( new Vec3( 4, 0, 0 ), bounds.Minimum );
			AssertNear( new Vec3( 10, 4, 10 ), bounds.Maximum );
		}

		[Fact]
		public void EachJointAndMotorSavesWhatItLoads()
		{
			new EngineApp();
			string file = File.ReadAllText( Path.Combine( Engine.FileSystem.VirtualFileSystem.ResourceDirectory, "models", "crane.physics" ) );
			// Comment lines of the file are dropped before comparing, since saving does not write
			// them.
			string withoutComments = string.Concat( file.Replace( "\r\n", "\n" ).Split( '\n' ).Where( l => !l.StartsWith( "//" ) ).Select( l => l + "\n" ) );
			string saved = Crane.Saved( Crane.Load() );
			Assert.Equal( withoutComments.TrimEnd(), saved.TrimEnd() );

			// Values equal to their defaults are left out, and load back as the defaults.
			PhysicsModel model = Crane.Load();
			ServoMotor servo = (ServoMotor)model.Motors[ 0 ];
			AttractorMotor magnet = (AttractorMotor)model.Motors[ 1 ];
			servo.DesiredAngle = (Radian)0;
			servo.Enabled = false;
			magnet.Strength = 1;
			Crane.TurnAxis( model ).LimitsEnabled = false;
			model.GetJoint( "mount" ).ContactsEnabled = false;
			saved = Crane.Saved( model );
			Assert.DoesNotContain( "desiredAngle", saved );
			Assert.DoesNotContain( "strength", saved );
			Assert.DoesNotContain( "limit", saved );
			Assert.DoesNotContain( "contactsEnabled", saved );
			PhysicsModel reloaded = new PhysicsModel();
			Assert.True( reloaded.Load( Run.Block( saved ), "saved" ) );
			// A disabled servo and its MaxTorque of 20 both survive the round trip. The text then
			// saves the same a second time.
			Assert.False( reloaded.Motors[ 0 ].Enabled );
			Assert.Equal( 20, ( (ServoMotor)reloaded.Motors[ 0 ] ).MaxTorque );
			Assert.Equal( saved, Crane.Saved( reloaded ) );
		}

		[Fact]
		public void TheServoTurnsItsAxisToTheDesiredAngleAndTheMagnetPulls()
		{
			new EngineApp();
			PhysicsModel model = Crane.Create().PhysicsModel;
			Joint.RotationAxis axis = Crane.TurnAxis( model );
			ServoMotor servo = (ServoMotor)model.Motors[ 0 ];
			// The arm is put to sleep first; the assertion after the tick shows that the servo
			// wakes it.
			model.GetBody( "arm" ).Sleeping = true;
			Action<string> run = commands => Run.Captured( () => EngineApp.Instance.Run( new StringReader( commands ) ) );

			run( "tick 0.034\n" );
			// After one short tick the axis has moved past 1 degree but not reached 45.
			Assert.InRange( (float)axis.Angle * 180 / MathFunctions.PI, 1, 44 );
			Assert.False( model.GetBody( "arm" ).Sleeping );
			// The magnet pulls the hook down to the load, which sleeps and stays.
			Assert.True( model.GetBody( "hook" ).Position.Z < 3 );
			Assert.Equal( new Vec3( 4, 0, 1 ), model.GetBody( "load" ).Position );

			run( "tick 3\n" );
			// After three more seconds the axis sits at 45 degrees to whole-degree precision.
			Assert.Equal( 45, (float)axis.Angle * 180 / MathFunctions.PI, 0 );

			// Past the axis limits the servo stops at the limit.
			servo.DesiredAngle = (Radian)new Degree( 120 );
			run( "tick 5\n" );
			// A desired angle of 120 degrees stops at 90, the axis limit.
			Assert.Equal( 90, (float)axis.Angle * 180 / MathFunctions.PI, 2 );

			// A disabled servo lets go of the axis.
			servo.DesiredAngle = (Radian)0;
			servo.Enabled = false;
			run( "tick 1\n" );
			// The servo is disabled with a desired angle of 0, and the axis stays at 90.
			Assert.Equal( 90, (float)axis.Angle * 180 / MathFunctions.PI, 2 );
		}

		[Fact]
		public void AMagnetOfExponentOneLeavesAHookThatReachedItsLoadThere()
		{
			new EngineApp();
			PhysicsModel model = Crane.Create().PhysicsModel;
			( (AttractorMotor)model.Motors[ 1 ] ).Exponent = 1;
			// The hook starts exactly at the load. After a tick it has not moved.
			model.GetBody( "hook" ).Position = model.GetBody( "load" ).Position;

			Run.Captured( () => EngineApp.Instance.Run( new StringReader( "tick 0.034\n" ) ) );
			Assert.Equal( new Vec3( 4, 0, 1 ), model.GetBody( "hook" ).Position );
		}

		static void AssertNear( Vec3 expected, Vec3 actual )
		{
			// Compares by the length of the difference, within 1e-4, and puts both vectors in the
			// failure message.
			Assert.True( ( expected - actual ).Length() < 1e-4f, "expected " + expected + ", got " + actual );
		}
	}
}
