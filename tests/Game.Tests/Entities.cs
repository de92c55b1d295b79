/*
 * Tests capture-the-flag play, route points and AI types on worlds built in code. CtfMap loads its
 * entity types from one text block, creates the map with two flag stands, adds units on demand
 * with an optional MoveAI, and advances time by feeding a tick command to EngineApp.Run. Its
 * Dispose requests deletion of the map. FlagTests gets a new CtfMap for every test through a field
 * initializer. Flag events are static, so each handler a test adds is removed again in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Utils;
using GameEntities;
using Modules.CaptureTheFlag;
using Xunit;

namespace Game.Tests
{
	/// <summary>A map built in code: two factions, a flag stand each (red at -20, blue at 20), units
	/// that walk at 10 per second; the world steps through the stand-in's "tick" command.</summary>
	public class CtfMap : IDisposable
	{
		public GameMap Map;
		public FactionType Red, Blue;
		public FlagStand RedStand, BlueStand;

		/// <summary>
		/// Types are loaded before any Create, because every entity is created from a type looked
		/// up by name. The map has no parent and the stands are created under it.
		/// </summary>
		public CtfMap()
		{
			new EngineApp();
			foreach( TextBlock block in Run.Block(
				"type CtfMap\n{\n\tclass = GameMap\n}\n" +
				"type Red\n{\n\tclass = Faction\n\tcolor = 1 0 0\n}\n" +
				"type Blue\n{\n\tclass = Faction\n\tcolor = 0 0 1\n}\n" +
				"type CtfFlag\n{\n\tclass = Flag\n}\n" +
				"type CtfStand\n{\n\tclass = FlagStand\n\tflag = CtfFlag\n}\n" +
				"type Runner\n{\n\tclass = UnitWithBodyMovement\n\tmaxVelocity = 10\n\tlifeMax = 100\n}\n" +
				"type Mover\n{\n\tclass = MoveAI\n}\n" ).Children )
				EntityTypes.Instance.LoadType( block );
			Red = (FactionType)EntityTypes.Instance.GetByName( "Red" );
			Blue = (FactionType)EntityTypes.Instance.GetByName( "Blue" );
			Map = (GameMap)Entities.Instance.Create( EntityTypes.Instance.GetByName( "CtfMap" ), null );
			RedStand = Stand( Red, new Vec3( -20, 0, 0 ) );
			BlueStand = Stand( Blue, new Vec3( 20, 0, 0 ) );
		}

		public void Dispose()
		{
			// Deletion is only requested here; the 0.1 s step that follows lets the world carry it
			// out before the next test builds its map.
			Map.SetShouldDelete();
			Step( 0.1f );
		}

		FlagStand Stand( FactionType faction, Vec3 position )
		{
			// Faction and position are set before PostCreate, here and in Runner.
			FlagStand stand = (FlagStand)Entities.Instance.Create( EntityTypes.Instance.GetByName( "CtfStand" ), Map );
			stand.Faction = faction;
			stand.Position = position;
			stand.PostCreate();
			return stand;
		}

		public Unit Runner( FactionType faction, Vec3 position, bool moveAI = false )
		{
			Unit unit = (Unit)Entities.Instance.Create( EntityTypes.Instance.GetByName( "Runner" ), Map );
			unit.Faction = faction;
			unit.Position = position;
			unit.PostCreate();
			if( moveAI )
			{
				// The intellect is created under World.Instance rather than the map, gets the
				// unit's faction and takes over the unit once assigned to unit.Intellect.
				Intellect intellect = (Intellect)Entities.Instance.Create( EntityTypes.Instance.GetByName( "Mover" ), World.Instance );
				intellect.Faction = faction;
				intellect.PostCreate();
				unit.Intellect = intellect;
			}
			return unit;
		}

		public Flag FlagOf( FlagStand stand )
		{
			// Linear search of the static flag list; null when no flag belongs to the stand.
			foreach( Flag flag in Flag.Flags )
				if( flag.FlagStand == stand )
					return flag;
			return null;
		}

		public static void Step( float seconds )
		{
			// Invariant formatting keeps the decimal point, so 0.1 is sent as tick 0.1 under any
			// current culture.
			EngineApp.Instance.Run( new StringReader( "tick " + seconds.ToString( CultureInfo.InvariantCulture ) + "\n" ) );
		}
	}

	public class FlagTests : IDisposable
	{
		/// <summary>
		/// xUnit creates a new FlagTests for every test and disposes it afterwards, so each test
		/// has its own map.
		/// </summary>
		CtfMap ctf = new CtfMap();

		public void Dispose()
		{
			ctf.Dispose();
		}

		[Fact]
		public void AUnitGrabsTheEnemyFlagAndCapsItAtItsOwnStand()
		{
			Unit runner = ctf.Runner( ctf.Red, new Vec3( -10, 0, 0 ), true );
			ctf.Map.PostCreate();
			Flag blueFlag = ctf.FlagOf( ctf.BlueStand );
			List<string> capped = new List<string>();
			Flag.FlagCappedDelegate onCapped = delegate( Flag sender, Unit enemy, int factionNumber )
			{
				capped.Add( sender.Faction.Name + " " + enemy.Faction.Name + " " + factionNumber );
			};
			Flag.FlagCapped += onCapped;
			try
			{
				( (OrderableAI)runner.Intellect ).Order = new MoveAI.MoveOrder( ctf.BlueStand );
				// The runner starts at -10. The blue stand at 20 is 30 away, which is 3 s at 10
				// per second, and the way back to the red stand at -20 is 40 away, which takes 4
				// s.
				CtfMap.Step( 3 );
				Assert.Same( runner, blueFlag.Bearer );
				Assert.False( ctf.BlueStand.IsFlagPresent );

				( (OrderableAI)runner.Intellect ).Order = new MoveAI.MoveOrder( ctf.RedStand );
				CtfMap.Step( 4 );
				Assert.Equal( 1, ctf.RedStand.Caps );
				// The handler records the captured flag's faction, the capturing unit's faction
				// and the faction number, giving Blue Red 0.
				Assert.Equal( new[] { "Blue Red 0" }, capped );
				Assert.Null( blueFlag.Bearer );
				Assert.True( ctf.BlueStand.IsFlagPresent );
				Assert.Equal( ctf.BlueStand.Position, blueFlag.Position );
			}
			finally
			{
				Flag.FlagCapped -= onCapped;
			}
		}

		[Fact]
		public void OnlyAUnitWithinTheGrabRadiusTakesTheFlag()
		{
			Unit blue = ctf.Runner( ctf.Blue, new Vec3( -17.5f, 0, 0 ) );
			ctf.Map.PostCreate();
			Flag redFlag = ctf.FlagOf( ctf.RedStand );
			// This unit has no intellect, so it stays put. At -17.5 it is 2.5 from the red stand
			// and does not take the flag; at -18.5, 1.5 away, it does, so the grab radius lies
			// between the two.
			CtfMap.Step( 0.1f );
			Assert.Null( redFlag.Bearer );
			Assert.True( ctf.RedStand.IsFlagPresent );

			blue.Position = new Vec3( -18.5f, 0, 0 );
			CtfMap.Step( 0.1f );
			Assert.Same( blue, redFlag.Bearer );
			Assert.False( ctf.RedStand.IsFlagPresent );
		}

		[Fact]
		public void NoCapWhileTheOwnFlagIsAwayUntilADroppedFlagIsReturned()
		{
			// Each carrier starts on the enemy stand and takes that flag on the first step. The
			// returner waits at y 60, 10 from where the red flag will later drop, and does not
			// touch it there.
			Unit redCarrier = ctf.Runner( ctf.Red, ctf.BlueStand.Position );
			Unit blueCarrier = ctf.Runner( ctf.Blue, ctf.RedStand.Position );
			Unit redReturner = ctf.Runner( ctf.Red, new Vec3( 0, 60, 0 ) );
			ctf.Map.PostCreate();
			Flag redFlag = ctf.FlagOf( ctf.RedStand );
			List<string> events = new List<string>();
			Flag.StandOffTimerStartedDelegate onStarted = delegate { events.Add( "stand-off" ); };
			Flag.StandOffTimerResetDelegate onReset = delegate { events.Add( "reset" ); };
			Flag.FlagReturnedDelegate onReturned = delegate( Flag sender, Unit unit ) { events.Add( "returned " + sender.Faction.Name ); };
			Flag.StandOffTimerStarted += onStarted;
			Flag.StandOffTimerReset += onReset;
			Flag.FlagReturned += onReturned;
			try
			{
				CtfMap.Step( 0.1f );
				Assert.True( Flag.IsBearer( redCarrier ) && Flag.IsBearer( blueCarrier ) );

				// The red carrier reaches its own stand while the red flag is away with the blue
				// carrier, so there is no cap and the stand-off timer starts.
				blueCarrier.Position = new Vec3( 0, 50, 0 );
				redCarrier.Position = ctf.RedStand.Position;
				CtfMap.Step( 0.1f );
				Assert.Equal( 0, ctf.RedStand.Caps );

				// Killing the blue carrier drops the red flag where he stood, at (0, 50), and
				// there is still no cap.
				blueCarrier.Die( null );
				CtfMap.Step( 0.1f );
				Assert.Null( redFlag.Bearer );
				Assert.Equal( new Vec3( 0, 50, 0 ), redFlag.Position );
				Assert.Equal( 0, ctf.RedStand.Caps );

				// The returner moves 1 unit from the dropped flag. The flag goes home, then the
				// red carrier still waiting on the stand caps, and the events run stand-off,
				// returned, reset.
				redReturner.Position = new Vec3( 0, 51, 0 );
				CtfMap.Step( 0.1f );
				Assert.True( ctf.RedStand.IsFlagPresent );
				Assert.Equal( ctf.RedStand.Position, redFlag.Position );
				Assert.Equal( 1, ctf.RedStand.Caps );
				Assert.Equal( new[] { "stand-off", "returned Red", "reset" }, events );
			}
			finally
			{
				Flag.StandOffTimerStarted -= onStarted;
				Flag.StandOffTimerReset -= onReset;
				Flag.FlagReturned -= onReturned;
			}
		}
	}

	public class RoutePointTests
	{
		[Fact]
		public void RoutePointsAndTheirMirroredTwinsGiveTheSuccessorTowardsATarget()
		{
			new EngineApp();
			// Map-editor mode is switched off again in finally, where the map is also deleted.
			EngineApp.Instance.IsMapEditor = true;
			GameMap map = null;
			try
			{
				foreach( TextBlock block in Run.Block( "type RouteMap\n{\n\tclass = GameMap\n}\ntype Route\n{\n\tclass = RoutePoint\n}\n" ).Children )
					EntityTypes.Instance.LoadType( block );
				map = (GameMap)Entities.Instance.Create( EntityTypes.Instance.GetByName( "RouteMap" ), null );
				RoutePoint a = Point( map, new Vec3( 20, 5, 0 ) );
				RoutePoint b = Point( map, new Vec3( 40, 5, 0 ) );
				RoutePoint c = Point( map, new Vec3( 60, 5, 0 ) );
				// AddSuccessor returns true for a new link; the links run a to b and b to c in
				// both directions.
				Assert.True( a.AddSuccessor( b ) );
				b.AddSuccessor( a );
				b.AddSuccessor( c );
				c.AddSuccessor( b );

				// Toward c at 60, a gives b and b gives c. Toward x 500, c's only successor b is
				// farther from the target than c itself, and null comes back.
				Assert.Same( b, a.GetRandomSuccessorToTarget( c.Position ) );
				Assert.Same( c, b.GetRandomSuccessorToTarget( c.Position ) );
				Assert.Null( c.GetRandomSuccessorToTarget( new Vec3( 500, 0, 0 ) ) );

				// The asserts show a twin at the negated x and y of each point, linked like the
				// originals: near (-20, -5) lies a point other than a, and its successor toward x
				// -60 is the twin of b.
				RoutePoint twinA = RoutePoint.SearchRandomCloseTo( new Vec3( -20, -5, 0 ) );
				RoutePoint twinB = RoutePoint.SearchRandomCloseTo( new Vec3( -40, -5, 0 ) );
				Assert.NotSame( a, twinA );
				Assert.Same( twinB, twinA.GetRandomSuccessorToTarget( new Vec3( -60, -5, 0 ) ) );
			}
			finally
			{
				EngineApp.Instance.IsMapEditor = false;
				if( map != null )
				{
					map.SetShouldDelete();
					CtfMap.Step( 0.1f );
				}
			}
		}

		static RoutePoint Point( GameMap map, Vec3 position )
		{
			RoutePoint point = (RoutePoint)Entities.Instance.Create( EntityTypes.Instance.GetByName( "Route" ), map );
			point.Position = position;
			point.PostCreate();
			return point;
		}
	}

	public class AITypeTests
	{
		[Fact]
		public void AnAIWhoseDifficultyChangesGetsItsNewIntellect()
		{
			new EngineApp();
			foreach( TextBlock block in Run.Block(
				"type Green\n{\n\tclass = Faction\n}\n" +
				"type Tower\n{\n\tclass = Unit\n}\n" +
				"type BuilderAI\n{\n\tclass = AI\n}\n" +
				"type HardAI\n{\n\tclass = OrderableAI\n}\n" +
				"type Gold\n{\n\tclass = AIChangingDifficulty\n\tchangeToAI = HardAI\n}\n" ).Children )
				EntityTypes.Instance.LoadType( block );
			FactionType green = (FactionType)EntityTypes.Instance.GetByName( "Green" );
			AIDifficultyType gold = (AIDifficultyType)EntityTypes.Instance.GetByName( "Gold" );
			Unit tower = (Unit)Entities.Instance.Create( EntityTypes.Instance.GetByName( "Tower" ), null );
			tower.PostCreate();
			AI ai = (AI)Entities.Instance.Create( EntityTypes.Instance.GetByName( "BuilderAI" ), World.Instance );
			ai.Faction = green;
			ai.PostCreate();
			tower.Intellect = ai;

			// Setting a difficulty whose type names changeToAI replaces the tower's intellect with
			// a new HardAI that keeps the faction, the difficulty and the controlled unit, and it
			// marks the old AI for deletion.
			ai.Difficulty = gold;

			OrderableAI newAI = Assert.IsType<OrderableAI>( tower.Intellect );
			Assert.Same( EntityTypes.Instance.GetByName( "HardAI" ), newAI.Type );
			Assert.Same( green, newAI.Faction );
			Assert.Same( gold, newAI.Difficulty );
			Assert.Same( tower, newAI.ControlledObject );
			Assert.True( ai.IsSetDeleted );
			tower.SetShouldDelete();
		}

		[Fact]
		public void TheSimpleCaptureTheFlagAITypeReadsItsSettings()
		{
			// Each value holds two numbers: _pauseSecondsInitially 5 10 becomes a range from 5 to
			// 10, and _unitLimit 3 4 a pair with Y 4. The search pause is not given and keeps a
			// maximum of 0.
			SimpleCaptureTheFlagProductionBuildingAIType type = (SimpleCaptureTheFlagProductionBuildingAIType)EntityTypes.Instance.LoadType( Run.Block(
				"type SimpleCtfAI\n{\n\tclass = SimpleCaptureTheFlagProductionBuildingAI\n\t_pauseSecondsInitially = 5 10\n\t_unitLimit = 3 4\n}\n" ).Children[ 0 ] );
			Assert.Equal( 5, type.PauseSecondsInitially.Minimum );
			Assert.Equal( 10, type.PauseSecondsInitially.Maximum );
			Assert.Equal( 4, type.UnitLimit.Y );
			Assert.Equal( 0, type.PauseSecondsBetweenBuildingPlaceSearch.Maximum );
		}
	}
}
