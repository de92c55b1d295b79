/*
 * Tests of the capture-the-flag production building AI, run on a map that ProductionMap builds in
 * code. It loads entity types from text and places a red and a blue production building, each with
 * an attached credit regenerator and a CtfAI entity at Normal difficulty as its intellect, plus a
 * blue power plant. xUnit makes a new ProductionAITests, and so a new map, for every test and
 * disposes it afterwards. Each test calls Ctf.Map.PostCreate before stepping time with
 * CtfMap.Step. Handlers on static events and hooks are removed in finally blocks, since they would
 * otherwise outlive the test. Probe subclasses the AI class to reach the estimates it computes.
 */
using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.UISystem;
using Engine.Utils;
using GameEntities;
using Modules.CaptureTheFlag;
using Xunit;

namespace Game.Tests
{
	/// <summary>A capture-the-flag map built in code: the player (red, base at -40) and the artificial
	/// player (blue, base at 40) play production buildings that spawn fighters, scouts and builders
	/// for credits; blue has a power plant at 30 10; the production building AI type and a difficulty.</summary>
	public class ProductionMap : IDisposable
	{
		// The clock starts with the map, as the program constructs it at its start.
		Simulation simulation = new Simulation();
		/// <summary>
		/// Owns the map, both factions and both flag stands. Dispose tears it down.
		/// </summary>
		public CtfMap Ctf = new CtfMap();
		public MagicianUnit RedBase, BlueBase;
		public Unit PowerPlant;

		/// <summary>
		/// The figures in these types drive the expected results of the tests. The store holds at
		/// most 100 credits and regains 5 a second, and each spawn costs 10. Normal waits 2 seconds
		/// at the start, then 1 second between productions and 3 between fighters. A blown-up plant
		/// stays down for 5 seconds, kills within a radius of 6, and is then invulnerable for 10.
		/// Tower is limited to one per faction.
		/// </summary>
		public ProductionMap()
		{
			// LoadType is asserted non-null for every block, so a mistyped type fails here and not
			// later.
			foreach( TextBlock block in Run.Block( @"
type Credits { class = Resource }
type Armour { class = Influence }
type Silence { class = Influence }
type CreditStore
{
	class = ResourceRegenerator
	resource = Credits
	resourceMax = 100
	regenerationPerSecond = 5
}
type Hunter { class = AttackAI }
type Walker { class = MoveAI }
type Gun
{
	class = Weapon
	damage = 10
	range = 3
}
type Fighter
{
	class = ArmedUnit
	maxVelocity = 5
	lifeMax = 50
	weapon = Gun
	initialAI = Hunter
}
type Scout
{
	class = UnitWithBodyMovement
	maxVelocity = 12
	lifeMax = 30
	initialAI = Walker
}
type Tower
{
	class = Unit
	lifeMax = 200
	attachedObjects
	{
		mapObject
		{
			type = CreditStore
		}
	}
}
type BuildTower
{
	class = SpellConstructBuilding
	buildingType = Tower
}
type Builder
{
	class = MagicianUnit
	lifeMax = 20
	spells = BuildTower
	initialAI = Walker
}
type SpawnFighter
{
	class = SpellSpawn
	unitType = Fighter
	resource = Credits
	resourceExpense = 10
}
type SpawnScout
{
	class = SpellSpawn
	unitType = Scout
	resource = Credits
	resourceExpense = 10
}
type SpawnBuilder
{
	class = SpellSpawn
	unitType = Builder
	resource = Credits
	resourceExpense = 10
}
type Base
{
	class = MagicianUnit
	lifeMax = 1000
	spells = SpawnFighter SpawnScout SpawnBuilder Protection01_Shield
}
type Protection01_Shield
{
	class = SpellAddInfluence
	targetFaction = Friend
	influenceType = Armour
	influenceTime = 5
	resource = Credits
	resourceExpense = 5
}
type PowerPlantID { class = PropertyID }
type Shield { class = InvulnerableInfluence }
type Plant
{
	class = Unit
	lifeMax = 100
	initialAI = Walker
	propertyIDs
	{
		item PowerPlantID
		{
		}
	}
}
type CtfAI
{
	class = CaptureTheFlagProductionBuildingAI
	eachPlayer
	{
		powerPlantManagement
		{
			powerPlantPropertyID = PowerPlantID
			explosionRadius = 6
			invulnerableInfluenceType = Shield
			downTime = 5
			invulnerableTime = 10
		}
		limitBuildingConstruction
		{
			limitedBuildingTypes
			{
				item Tower
				{
				}
			}
			limitBuildingsPerType = 1
			limitBuildingsTotal = 5
		}
		noMagicManagement
		{
			noMagicInfluenceType = Silence
			noMagicTime = 4
		}
	}
}
type Normal
{
	class = CaptureTheFlagProductionBuildingAIDifficulty
	pauseSecondsInitially = 2
	unitProduction
	{
		pauseSecondsBetweenUnitProductions = 1
		desiredUnitGroupCounts
		{
			item
			{
				group = Capper
				count = 1
			}
			item
			{
				group = Fighter
				count = 3
				suspendUntilProduced
				{
					item
					{
						group = Builder
						ratio = 1
					}
				}
			}
		}
		pauseSecondsBetweenSameUnitProduction
		{
			item
			{
				group = Fighter
				pauseSeconds = 3
			}
		}
	}
	magicManagement
	{
		pauseSecondsBetweenCastingSpell = 3
	}
}
" ).Children )
				Assert.NotNull( EntityTypes.Instance.LoadType( block ) );
			// The artificial player knows its spells by these names.
			foreach( string name in ( "Damage01_High_Damage Damage02_Shot_Blocker Damage03_Grenade Damage04_Time_Bomb Neutralize01_Ice Neutralize02_Magic_Resistance " +
				"Neutralize03_Freeze_Region Neutralize04_Block_Magic Protection02_Heal Protection03_Shelter Protection04_Regeneration Speed01_Boost Speed02_Burden " +
				"Speed03_Haste Speed04_Slow_Motion" ).Split( ' ' ) )
				EntityTypes.Instance.LoadType( Run.Block( "type " + name + " { class = SpellAddInfluence }" ).Children[ 0 ] );
			// The player's faction is set before the units are created. Later tests see red as the
			// player's faction, with isPlayerFaction true.
			PlayerAvatar.Faction = Ctf.Red;
			RedBase = Base( Ctf.Red, new Vec3( -40, 0, 0 ) );
			BlueBase = Base( Ctf.Blue, new Vec3( 40, 0, 0 ) );
			// The plant carries PowerPlantID, the property that CtfAI's power plant management
			// looks for.
			PowerPlant = Create<Unit>( "Plant", Ctf.Blue, new Vec3( 30, 10, 0 ) );
		}

		public void Dispose()
		{
			// PlayerAvatar.Faction is static, so it is cleared to keep it from leaking into the
			// next test.
			PlayerAvatar.Faction = null;
			Ctf.Dispose();
		}

		/// <summary>What the unit's order goes to; null when it has no order.</summary>
		public static MapObject Target( Unit unit )
		{
			// The cast throws for a unit whose intellect is not an OrderableAI. Any order that is
			// not a MoveAI.MoveOrder also yields null.
			MoveAI.MoveOrder order = ( (OrderableAI)unit.Intellect ).Order as MoveAI.MoveOrder;
			return order != null ? order.Target : null;
		}

		public List<Unit> Spawned( string type )
		{
			// Only units that blue's building spawned are searched, matched by type name.
			return BlueBase.SpawnedUnits.FindAll( delegate( Unit unit ) { return unit.Type.Name == type; } );
		}

		public T Create<T>( string type, FactionType faction, Vec3 position ) where T : Unit
		{
			// Faction and position are set before PostCreate. The faction may be null, as the
			// neutral builder test uses.
			T unit = (T)Entities.Instance.Create( EntityTypes.Instance.GetByName( type ), Ctf.Map );
			unit.Faction = faction;
			unit.Position = position;
			unit.PostCreate();
			return unit;
		}

		/// <summary>A production building with its credits, played by the production building AI.</summary>
		MagicianUnit Base( FactionType faction, Vec3 position )
		{
			MagicianUnit unit = Create<MagicianUnit>( "Base", faction, position );
			// The credit store is created on the map and attached to the building. The spawn
			// spells draw their credits from it.
			ResourceRegenerator store = (ResourceRegenerator)Entities.Instance.Create( EntityTypes.Instance.GetByName( "CreditStore" ), Ctf.Map );
			store.PostCreate();
			MapObjectAttachedMapObject attached = new MapObjectAttachedMapObject();
			attached.MapObject = store;
			unit.Attach( attached );
			// The CtfAI entity is created under World.Instance, not under the map. It gets its
			// faction and the Normal difficulty before it becomes the unit's intellect and is
			// post-created.
			AI ai = (AI)Entities.Instance.Create( EntityTypes.Instance.GetByName( "CtfAI" ), World.Instance );
			ai.Faction = faction;
			ai.Difficulty = (AIDifficultyType)EntityTypes.Instance.GetByName( "Normal" );
			unit.Intellect = ai;
			ai.PostCreate();
			return unit;
		}
	}

	public class ProductionAITests : IDisposable
	{
		ProductionMap map = new ProductionMap();

		public void Dispose()
		{
			map.Dispose();
		}

		[Fact]
		public void TheArtificialPlayerProducesByGroupWithinItsPausesAndRatiosAndSendsItsUnits()
		{
			List<string> made = new List<string>();
			SpellSpawn.CreateUnitDelegate onCreate = delegate( Unit unit, float time, ResourceType resource, MagicianUnit magician )
			{
				made.Add( magician.Faction.Name + " " + unit.Type.Name + " " + time.ToString( "0" ) );
			};
			// The event is static. The handler is removed in finally, so that a failed assertion
			// does not leave it attached.
			SpellSpawn.Global.CreateUnit += onCreate;
			try
			{
				map.Ctf.Map.PostCreate();
				// Nothing is made before 2 seconds, the difficulty's opening pause.
				CtfMap.Step( 1.9f );
				Assert.Empty( made );

				// The capper first (1 wanted), then fighters up to 3 with builders in a ratio of 1 to
				// them: a second apart at least, fighters 3 seconds apart.
				CtfMap.Step( 9.6f );
				// Times are whole seconds. After the capper, fighters come at 3, 7 and 11, at
				// least 3 apart, each after the first preceded by a builder, and no two
				// productions are less than a second apart.
				Assert.Equal( new[] { "Blue Scout 2", "Blue Fighter 3", "Blue Builder 6", "Blue Fighter 7", "Blue Builder 10", "Blue Fighter 11" }, made );
				Assert.Equal( 1, map.Ctf.BlueStand.Caps );
				// The scout heads for the red flag and has already made one capture. The fighters
				// head for the red building.
				Assert.Same( map.Ctf.FlagOf( map.Ctf.RedStand ), ProductionMap.Target( map.Spawned( "Scout" )[ 0 ] ) );
				Assert.All( map.Spawned( "Fighter" ), delegate( Unit fighter ) { Assert.Same( map.RedBase, ProductionMap.Target( fighter ) ); } );

				// The first builder built a tower and is gone; the tower limit holds the second.
				Assert.Single( map.Spawned( "Builder" ) );
				Assert.Single( map.Ctf.Map.Children, delegate( Entity entity ) { return entity.Type.Name == "Tower"; } );

				CtfMap.Step( 3 );
				// Three more seconds allow exactly one more fighter, 3 seconds after the one at
				// 11.
				Assert.Equal( "Blue Fighter 14", made[ made.Count - 1 ] );
			}
			finally
			{
				SpellSpawn.Global.CreateUnit -= onCreate;
			}
		}

		[Fact]
		public void AGroupWantedAtACountOfZeroIsAlwaysProduced()
		{
			EntityTypes.Instance.LoadType( Run.Block( "type Eager\n{\n\tclass = CaptureTheFlagProductionBuildingAIDifficulty\n\tunitProduction\n\t{\n" +
				"\t\tpauseSecondsBetweenUnitProductions = 1\n\t\tdesiredUnitGroupCounts\n\t\t{\n\t\t\titem\n\t\t\t{\n\t\t\t\tgroup = Capper\n\t\t\t\tcount = 0\n\t\t\t}\n\t\t}\n\t}\n}\n" ).Children[ 0 ] );
			( (AI)map.BlueBase.Intellect ).Difficulty = (AIDifficultyType)EntityTypes.Instance.GetByName( "Eager" );
			map.Ctf.Map.PostCreate();
			CtfMap.Step( 3.5f );
			Assert.Equal( 3, map.Spawned( "Scout" ).Count );
		}

		[Fact]
		public void ReturnersChaseTheBearerOfTheOwnFlagAndGoForItOnceDropped()
		{
			List<Unit> tries = new List<Unit>();
			CaptureTheFlagProductionBuildingAI.TriesToReturnDelegate onTries = delegate( Unit unit ) { tries.Add( unit ); };
			CaptureTheFlagProductionBuildingAI.TriesToReturn += onTries;
			try
			{
				map.Ctf.Map.PostCreate();
				CtfMap.Step( 12 );
				Flag blueFlag = map.Ctf.FlagOf( map.Ctf.BlueStand );
				// A red fighter is put on the blue stand and ordered home, so it picks up the blue
				// flag.
				Unit thief = map.Create<Unit>( "Fighter", map.Ctf.Red, map.Ctf.BlueStand.Position );
				( (OrderableAI)thief.Intellect ).Order = new MoveAI.MoveOrder( map.Ctf.RedStand );
				CtfMap.Step( 0.1f );
				Assert.Same( thief, blueFlag.Bearer );
				List<Unit> chasers = map.BlueBase.SpawnedUnits.FindAll( delegate( Unit unit ) { return ProductionMap.Target( unit ) == thief; } );
				Assert.NotEmpty( chasers );
				// Blue answers the flag bearer only with fighters.
				Assert.All( chasers, delegate( Unit unit ) { Assert.Equal( "Fighter", unit.Type.Name ); } );

				// Dropped where no unit of blue reaches it, the flag is fetched by the unit there first.
				thief.Position = new Vec3( 0, 20, 0 );
				CtfMap.Step( 0.05f );
				thief.Die( null );
				CtfMap.Step( 1 );
				Assert.Single( tries );
				Assert.Same( blueFlag, ProductionMap.Target( tries[ 0 ] ) );
				CtfMap.Step( 8 );
				Assert.True( map.Ctf.BlueStand.IsFlagPresent );
				// The hook fired exactly once, even though the flag took 8 seconds to get back to
				// its stand.
				Assert.Single( tries );
			}
			finally
			{
				CaptureTheFlagProductionBuildingAI.TriesToReturn -= onTries;
			}
		}

		[Fact]
		public void AUnitUnderAttackIsShieldedAndFightsBack()
		{
			map.Ctf.Map.PostCreate();
			CtfMap.Step( 3.5f );
			Unit fighter = map.Spawned( "Fighter" )[ 0 ];
			Unit attacker = map.Create<Unit>( "Fighter", map.Ctf.Red, fighter.Position + new Vec3( 0, 2, 0 ) );
			( (OrderableAI)attacker.Intellect ).Order = new AttackAI.AttackOrder( fighter );
			// The attacked fighter turns on its attacker, and blue's shield spell gives it one
			// Armour influence.
			CtfMap.Step( 0.2f );
			Assert.Same( attacker, ProductionMap.Target( fighter ) );
			Assert.Single( fighter.Children, delegate( Entity child ) { return child.Type.Name == "Armour"; } );
			// Casts wait for the difficulty's pause.
			CtfMap.Step( 2 );
			// Two more seconds are within the 3-second pause between casts, so no second Armour is
			// added.
			Assert.Single( fighter.Children, delegate( Entity child ) { return child.Type.Name == "Armour"; } );
		}

		[Fact]
		public void ThePlayerBuildsWithTheSpellsOfTheBuilderHeChoosesWithinTheLimits()
		{
			map.Ctf.Map.PostCreate();
			MagicianUnit builder = map.Create<MagicianUnit>( "Builder", map.Ctf.Red, new Vec3( -30, 0, 0 ) );
			// Emphasising the stand and then the builder puts the builder's spell on the red
			// building, after its own four.
			map.Ctf.Map.GameTypeHandler.EmphasizedObject = map.Ctf.RedStand;
			CtfMap.Step( 0.1f );
			map.Ctf.Map.GameTypeHandler.EmphasizedObject = builder;
			CtfMap.Step( 0.1f );
			Spell build = map.RedBase.Spells[ 4 ];
			Assert.Same( builder.Spells[ 0 ], build );
			build.SetTarget( new Vec3( -30, 5, 0 ) );
			Assert.True( build.Perform() );
			CtfMap.Step( 0.1f );
			// The builder goes into the building, its spell with it.
			Assert.True( builder.IsSetDeleted );
			// The builder is deleted into the building, and its spell leaves the red building's
			// list.
			Assert.Equal( 4, map.RedBase.Spells.Count );

			MagicianUnit second = map.Create<MagicianUnit>( "Builder", map.Ctf.Red, new Vec3( -30, 0, 0 ) );
			second.Spells[ 0 ].SetTarget( new Vec3( -30, 9, 0 ) );
			// The one red tower already meets the limit of 1. The hook is then asked for type
			// index 0 of the player's faction and raises the limit to 2.
			Assert.False( second.Spells[ 0 ].IsPossible );
			List<string> asked = new List<string>();
			CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = delegate( int index, bool isPlayerFaction, ref int limit )
			{
				asked.Add( index + " " + isPlayerFaction );
				limit = 2;
			};
			Assert.True( second.Spells[ 0 ].IsPossible );
			Assert.Equal( new[] { "0 True" }, asked );
			map.Ctf.Map.SetShouldDelete();
			CtfMap.Step( 0.1f );
			// Deleting the map resets the hook to null.
			Assert.Null( CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType );
		}

		[Fact]
		public void BuildingsOfATypePastItsLimitStillBlockItsConstruction()
		{
			map.Ctf.Map.PostCreate();
			CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = delegate( int index, bool isPlayerFaction, ref int limit ) { limit = 2; };
			for( int n = 0; n < 2; n++ )
			{
				Spell build = map.Create<MagicianUnit>( "Builder", map.Ctf.Red, new Vec3( -30, 0, 0 ) ).Spells[ 0 ];
				build.SetTarget( new Vec3( -30, 5 + 5 * n, 0 ) );
				Assert.True( build.Perform() );
			}
			// Without the hook the type's limit of 1 holds, which the two towers pass.
			CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = null;
			// Two towers now stand against a limit of 1. Construction stays blocked; the surplus
			// towers are not pulled down.
			Assert.False( map.Create<MagicianUnit>( "Builder", map.Ctf.Red, new Vec3( -30, 0, 0 ) ).Spells[ 0 ].IsPossible );
		}

		[Fact]
		public void ANeutralBuilderBuildsOutsideTheFactionsLimits()
		{
			EntityTypes.Instance.LoadType( Run.Block( "type Hermit\n{\n\tclass = MagicianUnit\n\tspells = BuildTower\n}\n" ).Children[ 0 ] );
			map.Ctf.Map.PostCreate();
			// The hermit has no faction. It keeps existing after building, and its tower does not
			// count against red's limit.
			MagicianUnit hermit = map.Create<MagicianUnit>( "Hermit", null, new Vec3( 0, 30, 0 ) );
			hermit.Spells[ 0 ].SetTarget( new Vec3( 0, 35, 0 ) );
			Assert.True( hermit.Spells[ 0 ].Perform() );
			CtfMap.Step( 0.1f );
			Assert.False( hermit.IsSetDeleted );
			Assert.True( map.Create<MagicianUnit>( "Builder", map.Ctf.Red, new Vec3( -30, 0, 0 ) ).Spells[ 0 ].IsPossible );
		}

		[Fact]
		public void ThePlayerEmphasizingHisOwnBuildingSharesNothingWithIt()
		{
			foreach( TextBlock block in Run.Block( "type Lodge\n{\n\tclass = MagicianUnit\n\tlifeMax = 50\n\tspells = BuildTower\n}\n" +
				"type BuildLodge\n{\n\tclass = SpellConstructBuilding\n\tbuildingType = Lodge\n}\n" +
				"type Carpenter\n{\n\tclass = MagicianUnit\n\tspells = BuildLodge\n\tinitialAI = Walker\n}\n" ).Children )
				EntityTypes.Instance.LoadType( block );
			map.Ctf.Map.PostCreate();
			MagicianUnit carpenter = map.Create<MagicianUnit>( "Carpenter", map.Ctf.Red, new Vec3( -30, 0, 0 ) );
			carpenter.Spells[ 0 ].SetTarget( new Vec3( -30, 5, 0 ) );
			Assert.True( carpenter.Spells[ 0 ].Perform() );
			// The lodge's construct spell joins the building, which the player then emphasizes.
			Assert.Equal( 5, map.RedBase.Spells.Count );
			map.Ctf.Map.GameTypeHandler.EmphasizedObject = map.RedBase;
			CtfMap.Step( 0.1f );
			Assert.Equal( 5, map.RedBase.Spells.Count );
		}

		[Fact]
		public void TheSpellsOfTheMagiciansAFactionBuildsJoinItsProductionBuildingWhileOneOfThemStands()
		{
			foreach( TextBlock block in Run.Block( "type Shrine\n{\n\tclass = MagicianUnit\n\tlifeMax = 50\n\tspells = Protection02_Heal Speed01_Boost\n}\n" +
				"type BuildShrine\n{\n\tclass = SpellConstructBuilding\n\tbuildingType = Shrine\n}\n" +
				"type Mason\n{\n\tclass = MagicianUnit\n\tspells = BuildShrine\n\tinitialAI = Walker\n}\n" ).Children )
				EntityTypes.Instance.LoadType( block );
			map.Ctf.Map.PostCreate();
			List<Unit> shrines = new List<Unit>();
			for( int n = 0; n < 2; n++ )
			{
				Spell build = map.Create<MagicianUnit>( "Mason", map.Ctf.Red, new Vec3( -30, 0, 0 ) ).Spells[ 0 ];
				build.SetTarget( new Vec3( -30, 5 + 5 * n, 0 ) );
				Assert.True( build.Perform() );
				shrines.Add( (Unit)map.Ctf.Map.Children[ map.Ctf.Map.Children.Count - 1 ] );
			}
			// The first shrine's spells join, the second's of the same kinds wait behind them.
			Assert.Equal( 6, map.RedBase.Spells.Count );
			Assert.Equal( new[] { shrines[ 0 ], shrines[ 0 ] }, new[] { map.RedBase.Spells[ 4 ].Parent, map.RedBase.Spells[ 5 ].Parent } );
			shrines[ 0 ].Die( null );
			CtfMap.Step( 0.1f );
			Assert.Equal( new[] { shrines[ 1 ], shrines[ 1 ] }, new[] { map.RedBase.Spells[ 4 ].Parent, map.RedBase.Spells[ 5 ].Parent } );
			shrines[ 1 ].Die( null );
			CtfMap.Step( 0.1f );
			Assert.Equal( 4, map.RedBase.Spells.Count );
		}

		[Fact]
		public void TheRegeneratorOfABuildingAFactionConstructsPoolsIntoItsProductionBuildings()
		{
			map.Ctf.Map.PostCreate();
			ResourceType creditType = (ResourceType)EntityTypes.Instance.GetByName( "Credits" );
			ResourceRegenerator credits = ResourceRegenerator.Get( map.RedBase, creditType );
			credits.Resource = 40;
			Spell build = map.Create<MagicianUnit>( "Builder", map.Ctf.Red, new Vec3( -30, 0, 0 ) ).Spells[ 0 ];
			build.SetTarget( new Vec3( -30, 5, 0 ) );
			Assert.True( build.Perform() );
			Unit tower = (Unit)new List<Entity>( map.Ctf.Map.Children ).FindLast( delegate( Entity entity ) { return entity.Type.Name == "Tower"; } );

			// The tower's own regenerator (its type's) joins the building's, which fills up; the tower gets the pool's plug.
			Assert.Equal( 100, credits.Resource );
			ResourceRegenerator plug = ResourceRegenerator.Get( tower, creditType );
			plug.Resource = 30;
			Assert.Equal( 30, credits.Resource );
			// It refills at the building's rate and the tower's: 5 and 5 a second.
			CtfMap.Step( 1 );
			// One second at 5 plus 5 a second takes 30 to about 40.
			Assert.InRange( credits.Resource, 39, 41 );

			tower.Die( null );
			CtfMap.Step( 0.1f );
			// Once the tower dies, nothing is left attached to the building's store.
			Assert.Empty( credits.AttachedObjects );
		}

		[Fact]
		public void ANoMagicInfluenceOnAUnitTakesTheMagicOfItsProductionBuildingForATime()
		{
			map.Ctf.Map.PostCreate();
			Unit scout = map.Create<Unit>( "Scout", map.Ctf.Red, new Vec3( -30, 0, 0 ) );
			Influence.Add( (InfluenceType)EntityTypes.Instance.GetByName( "Silence" ), scout, 1, null );
			Spell shield = map.RedBase.Spells[ 3 ];
			CtfMap.Step( 0.1f );
			// The silence on the scout removes the building's shield spell, at index 3, but keeps
			// the spawn spell at index 0. Both are back 4 seconds later, the noMagicTime.
			Assert.False( shield.Exists );
			Assert.True( map.RedBase.Spells[ 0 ].Exists );
			CtfMap.Step( 4 );
			Assert.True( shield.Exists );
		}

		[Fact]
		public void ALostPowerPlantExplodesAtTheOwnStandAndComesBackInvulnerable()
		{
			List<string> events = new List<string>();
			CaptureTheFlagProductionBuildingAI.PowerPlantDestroyedDelegate onDestroyed = delegate( MapObject plant ) { events.Add( "destroyed " + Simulation.TickTime.ToString( "0" ) ); };
			CaptureTheFlagProductionBuildingAI.PowerPlantRebuiltDelegate onRebuilt = delegate( MapObject plant ) { events.Add( "rebuilt " + Simulation.TickTime.ToString( "0" ) ); };
			CaptureTheFlagProductionBuildingAI.PowerPlantNoMoreInvulnerableDelegate onVulnerable = delegate( MapObject plant ) { events.Add( "vulnerable " + Simulation.TickTime.ToString( "0" ) ); };
			CaptureTheFlagProductionBuildingAI.PowerPlantDestroyed += onDestroyed;
			CaptureTheFlagProductionBuildingAI.PowerPlantRebuilt += onRebuilt;
			CaptureTheFlagProductionBuildingAI.PowerPlantNoMoreInvulnerable += onVulnerable;
			try
			{
				map.Ctf.Map.PostCreate();
				CtfMap.Step( 1 );
				Assert.Equal( new[] { map.PowerPlant }, CaptureTheFlagProductionBuildingAI.PowerPlants );
				// Scouts 5 and 7 from the blue stand fall on either side of the explosion radius
				// of 6.
				Unit nearStand = map.Create<Unit>( "Scout", map.Ctf.Red, map.Ctf.BlueStand.Position + new Vec3( 0, 5, 0 ) );
				Unit farFromStand = map.Create<Unit>( "Scout", map.Ctf.Red, map.Ctf.BlueStand.Position + new Vec3( 0, 7, 0 ) );
				map.PowerPlant.Die( null );
				CtfMap.Step( 0.2f );
				Assert.True( nearStand.IsSetDeleted );
				Assert.False( farFromStand.IsSetDeleted );
				Unit plant = (Unit)CaptureTheFlagProductionBuildingAI.PowerPlants[ 0 ];
				Assert.NotSame( map.PowerPlant, plant );
				Assert.Equal( map.PowerPlant.Position, plant.Position );
				plant.DoDamage( null, 50 );
				// The rebuilt plant is a new object at the old position. Damage leaves its life at
				// 100, and blue's spawn spell is gone while this lasts.
				Assert.Equal( 100, plant.Life );
				Assert.False( map.BlueBase.Spells[ 0 ].Exists );

				CtfMap.Step( 16 );
				// Destroyed at 1, rebuilt 5 seconds later at 6, and vulnerable 10 seconds after
				// that at 16, when the spawn spell returns and damage takes effect again.
				Assert.Equal( new[] { "destroyed 1", "rebuilt 6", "vulnerable 16" }, events );
				Assert.True( map.BlueBase.Spells[ 0 ].Exists );
				plant.DoDamage( null, 50 );
				Assert.Equal( 50, plant.Life );
			}
			finally
			{
				CaptureTheFlagProductionBuildingAI.PowerPlantDestroyed -= onDestroyed;
				CaptureTheFlagProductionBuildingAI.PowerPlantRebuilt -= onRebuilt;
				CaptureTheFlagProductionBuildingAI.PowerPlantNoMoreInvulnerable -= onVulnerable;
			}
		}

		[Fact]
		public void ALostPowerPlantThatIsNoUnitComesBackInvulnerableWhileTheHudIsShown()
		{
			EntityTypes.Instance.LoadType( Run.Block( "type Pump\n{\n\tclass = Dynamic\n\tlifeMax = 100\n\tpropertyIDs\n\t{\n\t\titem PowerPlantID\n\t\t{\n\t\t}\n\t}\n}\n" ).Children[ 0 ] );
			Dynamic pump = (Dynamic)Entities.Instance.Create( EntityTypes.Instance.GetByName( "Pump" ), map.Ctf.Map );
			pump.Position = new Vec3( -30, 10, 0 );
			pump.PostCreate();
			ECaptureTheFlagDisplayManager hud = new ECaptureTheFlagDisplayManager();
			ScreenControlManager.Instance.Controls.Add( hud );
			// Both the HUD control and FactionNames are static state, so both are undone in
			// finally.
			Modules.WinConditions.FactionNames = new[] { new[] { "Red" } };
			try
			{
				map.Ctf.Map.PostCreate();
				CtfMap.Step( 1 );
				pump.Die( null );
				CtfMap.Step( 0.2f );
				Dynamic rebuilt = (Dynamic)new List<Entity>( map.Ctf.Map.Children ).Find( delegate( Entity entity ) { return entity.Type.Name == "Pump"; } );
				// A plant that is a Dynamic rather than a Unit is also replaced by a new,
				// invulnerable object.
				Assert.NotSame( pump, rebuilt );
				rebuilt.DoDamage( null, 50 );
				Assert.Equal( 100, rebuilt.Life );
			}
			finally
			{
				Modules.WinConditions.FactionNames = null;
				ScreenControlManager.Instance.Controls.Remove( hud );
			}
		}

		[Fact]
		public void TheEstimatesTheArtificialPlayerRestsOn()
		{
			foreach( TextBlock block in Run.Block( "type Cannon\n{\n\tclass = Weapon\n\tdamage = 30\n\tbetweenFireTime = 2\n\trange = 4\n}\n" +
				"type Gunner\n{\n\tclass = ArmedUnit\n\tmaxVelocity = 5\n\tlifeMax = 60\n\tweapon = Cannon\n}\n" ).Children )
				EntityTypes.Instance.LoadType( block );
			Unit gunner = map.Create<Unit>( "Gunner", map.Ctf.Blue, new Vec3( 0, 0, 0 ) );
			Unit tower = map.Create<Unit>( "Tower", map.Ctf.Red, new Vec3( 24, 0, 0 ) );
			Unit fighter = map.Create<Unit>( "Fighter", map.Ctf.Red, new Vec3( 5, 0, 0 ) );
			Unit scout = map.Create<Unit>( "Scout", map.Ctf.Red, new Vec3( -20, 0, 0 ) );

			// The gunner moves at 5 a second. It must travel 24 less the range of 4, which is 20,
			// taking 4 seconds. With a range of 30 it is already there, and a tower cannot move,
			// giving infinity.
			Assert.Equal( 4, Probe.ETA( gunner, tower.Position, 4 ) );
			Assert.Equal( 0, Probe.ETA( gunner, tower.Position, 30 ) );
			Assert.Equal( float.PositiveInfinity, Probe.ETA( tower, gunner.Position, 0 ) );

			// 30 a shot, a shot each 2 seconds; a tower does no damage.
			Assert.Equal( 30, Probe.DamageOnTargetPerShot( gunner.Type, tower.Type ) );
			Assert.Equal( 15, Probe.DamageOnTargetPerSecond( gunner.Type, tower.Type ) );
			Assert.Equal( 0, Probe.DamageOnTargetPerSecond( tower.Type, gunner.Type ) );
			// The tower's 200 life at 15 a second takes 200/15 seconds. Adding the 4 seconds to
			// get in range gives ETAPlusTimeToKill.
			Assert.Equal( 200f / 15, Probe.TimeToKill( gunner, tower ), 3 );
			Assert.Equal( 4 + 200f / 15, Probe.ETAPlusTimeToKill( gunner, tower ), 3 );

			// The gunner takes 15/50 of the fighter's life a second, the fighter 10/60 of the gunner's.
			Assert.Equal( 1.8f, Probe.ChancesOfSuccess( new List<Unit> { gunner }, fighter, 1 ), 3 );
			Assert.Equal( 3.6f, Probe.ChancesOfSuccess( new List<Unit> { gunner, gunner }, fighter, 1 ), 3 );
			Assert.Equal( 0.9f, Probe.ChancesOfSuccess( new List<Unit> { gunner }, fighter, 2 ), 3 );
			Assert.Equal( float.PositiveInfinity, Probe.ChancesOfSuccess( new List<Unit> { gunner }, tower, 1 ) );

			// Towards 30 0 0: the scout is the farthest but the first there.
			List<Unit> units = new List<Unit> { scout, gunner, fighter };
			// Towards (30, 0, 0) the distances are fighter 25, gunner 30 and scout 50. By time,
			// the scout at 12 a second comes first, ahead of the two units moving at 5.
			Probe.ByDistance( new Vec3( 30, 0, 0 ), units );
			Assert.Equal( new[] { fighter, gunner, scout }, units );
			Probe.ByETA( new Vec3( 30, 0, 0 ), units );
			Assert.Equal( new[] { scout, fighter, gunner }, units );

			// Ties keep their order, at 0 (on the spot) as at infinity (a tower does not move).
			Unit second = map.Create<Unit>( "Tower", map.Ctf.Red, tower.Position );
			units = new List<Unit> { second, fighter, tower };
			Probe.ByDistance( tower.Position, units );
			Assert.Equal( new[] { second, tower, fighter }, units );
			Probe.ByETA( tower.Position, units );
			// The towers tie at infinity and keep their input order after the fighter, which has a
			// finite time.
			Assert.Equal( new[] { fighter, second, tower }, units );
		}

		/// <summary>The estimates of the artificial player, reached as an AI derived from its class reaches them.</summary>
		class Probe : CaptureTheFlagProductionBuildingAI
		{
			/// <summary>
			/// Each method forwards its arguments unchanged to the estimate it names.
			/// </summary>
			public static float ETA( Unit unit, Vec3 target, float range ) { return ArtificialPlayerClass.Methods.ETA( unit, target, range ); }
			public static float DamageOnTargetPerShot( UnitType shooter, UnitType target ) { return ArtificialPlayerClass.Methods.DamageOnTargetPerShot( shooter, target ); }
			public static float DamageOnTargetPerSecond( UnitType shooter, UnitType target ) { return ArtificialPlayerClass.Methods.DamageOnTargetPerSecond( shooter, target ); }
			public static float TimeToKill( Unit unit, Dynamic target ) { return ArtificialPlayerClass.Methods.TimeToKill( unit, target ); }
			public static float ETAPlusTimeToKill( Unit unit, Dynamic target ) { return ArtificialPlayerClass.Methods.ETAPlusTimeToKill( unit, target ); }
			public static float ChancesOfSuccess( List<Unit> units, Unit target, float cowardice ) { return ArtificialPlayerClass.Methods.ChancesOfSuccess( units, target, cowardice ); }
			public static void ByDistance( Vec3 position, List<Unit> units ) { ArtificialPlayerClass.Methods.Sort.ByDistance( position, units ); }
			public static void ByETA( Vec3 position, List<Unit> units ) { ArtificialPlayerClass.Methods.Sort.ByETA( position, units ); }
		}
	}
}
