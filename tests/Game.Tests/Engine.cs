/*
 * Checks game code against the engine classes: the program's entry point run on scripted console
 * input, aspect-ratio normalization, class-registry filtering, entity-type loading and
 * channel-group creation. The Run helpers, which the entity tests use too, capture printed output,
 * read private fields by reflection, and parse text blocks, failing the test on a parse error.
 */
using System;
using System.IO;
using System.Reflection;
using Engine;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.SoundSystem;
using Engine.Utils;
using Xunit;

// The engine keeps its state in statics, as the program does: one test at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Game.Tests
{
	static class Run
	{
		/// <summary>Runs the action with standard output captured; returns what it printed.</summary>
		public static string Captured( Action action )
		{
			// The old writer is put back in finally, so a throwing action still leaves later
			// output on the real console; its exception then propagates and the captured text is
			// lost.
			TextWriter old = Console.Out;
			StringWriter writer = new StringWriter();
			Console.SetOut( writer );
			try
			{
				action();
			}
			finally
			{
				Console.SetOut( old );
			}
			return writer.ToString();
		}

		/// <summary>The object's field that the stand-in keeps to itself (a type: its static field).</summary>
		public static T Field<T>( object owner, string name )
		{
			// A Type owner selects its static field and a null target; any other owner selects a
			// field of its runtime type, which misses private fields declared on base classes. An
			// unknown name leaves GetField null and ends in a NullReferenceException.
			Type type = owner as Type ?? owner.GetType();
			return (T)type.GetField( name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic ).GetValue( owner is Type ? null : owner );
		}

		public static TextBlock Block( string text )
		{
			string error;
			TextBlock block = TextBlock.Parse( text, out error );
			Assert.Null( error );
			return block;
		}
	}

	public class StartTests
	{
		[Fact]
		public void StartShowsTheScreenAndQuits()
		{
			TextReader oldIn = Console.In;
			// The scripted input is one world tick, a dump of the screen tree, then quit.
			Console.SetIn( new StringReader( "tick 1\nscreen\nquit\n" ) );
			int exitCode = -1;
			string output;
			try
			{
				// The entry point is taken from the assembly that defines Screens and called with
				// an empty argument array; its result is cast to int.
				output = Run.Captured( () => exitCode = (int)typeof( Screens ).Assembly.EntryPoint.Invoke( null, new object[] { new string[ 0 ] } ) );
			}
			finally
			{
				Console.SetIn( oldIn );
			}
			Assert.Equal( 0, exitCode );
			Assert.StartsWith( "(unnamed) [ScreenControlManager]\n  MainMenuWindow [MainMenuWindow]", output );
		}
	}

	public class AspectRatioTests
	{
		[Fact]
		public void NormalizeScalesTheRendererAndCorrectMapsBothWays()
		{
			new EngineApp();
			EngineApp.Instance.ScreenGuiRenderer.AspectRatio = 4f / 3f;
			AspectRatio.Normalize( 1 );

			Assert.Equal( 1, EngineApp.Instance.ScreenGuiRenderer.AspectRatio, 4 );
			Assert.True( EngineApp.Instance.ScreenGuiRenderer._OutGeometryScalingEnabled );
			Assert.Equal( 0.75f, EngineApp.Instance.ScreenGuiRenderer._OutGeometryScaling.X, 4 );

			// The asserted numbers fit a horizontal scaling by 0.75, the reciprocal of 4/3, about
			// the centre 0.5: forward, x = 1 gives 0.5 + 0.5 × 0.75 = 0.875 and y stays 0.2; back,
			// 0.125 gives 0.5 − 0.375 / 0.75 = 0 and 0.875 gives 0.5 + 0.375 / 0.75 = 1.
			Vec2 forward = AspectRatio.Correct( new Vec2( 1, 0.2f ), true );
			Assert.Equal( 0.875f, forward.X, 4 );
			Assert.Equal( 0.2f, forward.Y, 4 );
			Rect back = AspectRatio.Correct( new Rect( new Vec2( 0.125f, 0 ), forward ), false );
			Assert.Equal( 0, back.Left, 4 );
			Assert.Equal( 1, back.Right, 4 );
		}
	}

	public class ClassesTests
	{
		[Fact]
		public void InitStopsAtItsBlankSearchPattern()
		{
			// The search patterns and the module-list names are blank hidden strings: Mono's
			// Directory.GetFiles refuses the blank pattern (and String.Replace the blank name).
			Assert.Throws<ArgumentException>( () => Classes.Init( typeof( GameCommon.InitializableAttribute ) ) );
		}

		[Fact]
		public void GetByBaseFiltersBaseAndAbstractClasses()
		{
			// Init cannot fill the registry (blank hidden strings), so it is filled as Init would.
			typeof( Classes ).GetField( "allTypes", BindingFlags.Static | BindingFlags.NonPublic ).SetValue( null,
				new System.Collections.Generic.List<Type> { typeof( EntityType ), typeof( Engine.MapSystem.MapGeneralObjectType ),
				typeof( GridPathFindSystemType ), typeof( Modules.LightingAffectorType ), typeof( string ) }.AsReadOnly() );

			// Results keep the registry's order. GetByBase drops the base itself, the abstract
			// GridPathFindSystemType and the unrelated string; the IncludeAbstract and
			// IncludeBaseClass variants each add back one of the first two.
			Assert.Equal( new[] { typeof( Engine.MapSystem.MapGeneralObjectType ), typeof( Modules.LightingAffectorType ) },
				Classes.GetByBase( typeof( EntityType ) ) );
			Assert.Equal( new[] { typeof( GridPathFindSystemType ), typeof( Modules.LightingAffectorType ) },
				Classes.GetByBaseIncludeAbstract( typeof( Engine.MapSystem.MapGeneralObjectType ) ) );
			Assert.Equal( new[] { typeof( Engine.MapSystem.MapGeneralObjectType ), typeof( Modules.LightingAffectorType ) },
				Classes.GetByBaseIncludeBaseClass( typeof( Engine.MapSystem.MapGeneralObjectType ) ) );
			// A null base with both inclusions returns all five registered types, string among
			// them.
			Assert.Equal( 5, Classes.GetByBaseIncludeBaseClassAndAbstract( null ).Count );
		}
	}

	/// <summary>
	/// Gives the Grid type below a concrete type class; the loaded type is cast to
	/// GridPathFindSystemType.
	/// </summary>
	public class TestGridPathFindSystemType : GridPathFindSystemType
	{
	}

	public class TestGridPathFindSystem : Engine.MapSystem.MapGeneralObject
	{
	}

	public class EntityTypeTests
	{
		[Fact]
		public void TypesTakeTheirSerializedSettings()
		{
			TextBlock root = Run.Block( "type Grid\n{\n\tclass = TestGridPathFindSystem\n\tfieldSize = 2.5\n\tsmooth = False\n\tmaxMotionSlope = 45\n}\n" +
				"type Light\n{\n\tclass = LightingAffector\n}\n" );
			GridPathFindSystemType grid = (GridPathFindSystemType)EntityTypes.Instance.LoadType( root.Children[ 0 ] );
			Assert.Equal( 2.5f, grid.FieldSize );
			Assert.False( grid.Smooth );
			Assert.Equal( new Degree( 45 ), grid.MaxMotionSlope );
			// MaxFieldsDistance is not in the block and keeps 1000; the block's data, Grid, is the
			// name the type is registered under.
			Assert.Equal( 1000, grid.MaxFieldsDistance );
			Assert.Same( grid, EntityTypes.Instance.GetByName( "Grid" ) );
			Assert.IsType<Modules.LightingAffectorType>( EntityTypes.Instance.LoadType( root.Children[ 1 ] ) );
		}

		[Fact]
		public void DecorativeObjectCreationIsForbidden()
		{
			EntityType type = EntityTypes.Instance.LoadType( Run.Block( "type Rock\n{\n\tclass = DecorativeObject\n}\n" ).Children[ 0 ] );
			Entity entity = null;
			// Create prints a fatal message instead of throwing and still returns a
			// DecorativeObject of the loaded type, as the next two checks show.
			string output = Run.Captured( () => entity = Entities.Instance.Create( type, null ) );
			Assert.Contains( "Fatal: DecorativeObject: Creation of entity is forbidden.", output );
			Assert.Same( type, ( (Engine.MapSystem.DecorativeObject)entity ).Type );
		}
	}

	public class SoundChannelGroupTests
	{
		[Fact]
		public void CreateChannelGroupAddsANamedGroupUnderTheMaster()
		{
			new EngineApp();
			// The group's private parent field, read through Run.Field, is the master group, and
			// its description is appended last to ChannelGroups.
			ChannelGroup group = SoundWorldExtended.CreateChannelGroup( "Music" );
			Assert.Same( SoundWorld.Instance.MasterChannelGroup, Run.Field<ChannelGroup>( group, "parent" ) );
			SoundWorldExtended.ChannelGroupDescription last = SoundWorldExtended.ChannelGroups[ SoundWorldExtended.ChannelGroups.Count - 1 ];
			Assert.Equal( "Music", last.Name );
			Assert.Same( group, last.ChannelGroup );
			Assert.Equal( "", SoundWorldExtended.ChannelGroups[ 0 ].Name );
		}
	}
}
