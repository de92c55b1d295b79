using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities;
using UnitGroupID = Modules.CaptureTheFlag.CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.UnitGroupID;
using DifficultyType = Modules.CaptureTheFlag.CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.CaptureTheFlagProductionBuildingAIDifficultyType;

namespace Modules.CaptureTheFlag
{
	// The parts of the artificial player that no other file holds: its start, the production it
	// plans, and the steps of its units' orders.
	public partial class CaptureTheFlagProductionBuildingAI
	{
		public delegate void LimitBuildingsPerTypeDelegate( int index, bool isPlayerFaction, ref int limit );
		public delegate void TriesToReturnDelegate( Unit unit );
		public delegate void PowerPlantDestroyedDelegate( MapObject powerPlant );
		public delegate void PowerPlantRebuiltDelegate( MapObject powerPlant );
		public delegate void PowerPlantNoMoreInvulnerableDelegate( MapObject powerPlant );

		/// <summary>The seconds a unit still needs to carry out its order.</summary>
		public delegate float DeliverOrderRemainingTimeDelegate();

		/// <summary>The player that plays the building when it is not the local player's.</summary>
		protected ArtificialPlayerClass ArtificialPlayer { get; set; }

		protected partial class ArtificialPlayerClass
		{
			/// <summary>Starts the player's parts; its units' orders begin once the spawn planner has
			/// found the spells and flags of its production.</summary>
			public ArtificialPlayerClass( CaptureTheFlagProductionBuildingAI owner )
			{
				this.owner = owner;
				productionScheduler = new ProductionScheduler( owner );
				attackResponder = new AttackResponder( owner );
				ReturnerManager returners = new ReturnerManager();
				returners.ai = owner;
				returners.returnerAssets = new List<Unit>();
				returnerManager = returners;
				FlagGroupCommander flags = new FlagGroupCommander();
				flags.owner = owner;
				flagGroupCommander = flags;
				builderCommander = new BuilderCommander( owner );
				attackerTracker = new AttackerTracker( owner );
				new MagicManagementClass( owner );

				SpawnPlanner.EntityHandler planning = new SpawnPlanner.EntityHandler();
				SpawnPlanner.OwnerContext context = new SpawnPlanner.OwnerContext();
				context.Planner = new SpawnPlanner();
				context.Owner = owner;
				planning.context = context;
				planning.tickHandler = new Entity.TickDelegate( planning.OnEntity );
				owner.ControlledObject.Tick += (Entity.TickDelegate)planning.tickHandler;
			}

			public CaptureTheFlagProductionBuildingAI Owner { get { return (CaptureTheFlagProductionBuildingAI)owner; } }

			/// <summary>The spells and flags the player produces with; null until planned.</summary>
			UnitProduction Production { get { return (UnitProduction)production; } }

			AttackerTracker AttackPlanner { get { return (AttackerTracker)attackerTracker; } }

			private partial class UnitProduction
			{
				public UnitProduction( CaptureTheFlagProductionBuildingAI owner, Flag ownFlag, Flag enemyFlag, int builderSpellIndex, int capperSpellIndex, List<int> fighterSpellIndices )
				{
					this.owner = owner;
					this.ownFlag = ownFlag;
					this.enemyFlag = enemyFlag;
					this.builderSpellIndex = builderSpellIndex;
					this.capperSpellIndex = capperSpellIndex;
					this.fighterSpellIndices = fighterSpellIndices;
				}

				/// <summary>Casts the spawn spell; the new unit keeps the attack order among the parameters,
				/// for the fighters' step to give it.</summary>
				bool ProduceUnit( int spellIndex, object[] parameters )
				{
					MagicianUnit magician = owner.ControlledObject;
					int count = magician.SpawnedUnits.Count;
					if( !magician.Spells[ spellIndex ].Perform() )
						return false;
					if( parameters != null && magician.SpawnedUnits.Count > count )
						foreach( object parameter in parameters )
							if( parameter is AttackAI.AttackOrder )
								UserDataBlock.Set( magician.SpawnedUnits[ count ], (AttackAI.AttackOrder)parameter );
					return true;
				}

				static UnitType GetSpawnedUnitType( SpellSpawnType type ) { return type.UnitType; }
				static SpellSpawnType GetSpawnSpellType( SpellSpawn spell ) { return spell.Type; }
				static ResourceRegenerator GetResourceRegenerator( MapObject owner, ResourceType type ) { return ResourceRegenerator.Get( owner, type ); }
				static ResourceType GetResourceType( SpellType type ) { return type.Resource; }
				static SpellType GetSpellType( Spell spell ) { return spell.Type; }
				static float GetResourceValue( ResourceRegenerator regenerator ) { return regenerator.Resource; }
				static int GetMaxSpawnedUnits( MagicianUnitType type ) { return type.MaxSpawnedUnits; }
				static MagicianUnitType GetUnitType( MagicianUnit unit ) { return unit.Type; }
				static AIDifficultyType GetDifficulty( AI ai ) { return ai.Difficulty; }
				static DifficultyType.UnitProductionType GetDifficultySettings( DifficultyType difficulty ) { return difficulty.UnitProduction; }
				static int GetUnitsLimit( DifficultyType.UnitProductionType settings ) { return settings.UnitsLimit; }
			}

			/// <summary>Chooses the spells of the production: the fastest unit is the capper, a unit
			/// that can construct buildings the builder, the rest are fighters; and the flags.</summary>
			private partial class SpawnPlanner
			{
				public CaptureTheFlagProductionBuildingAI Owner;
				public List<int> SpellIndexes = new List<int>();
				public int FastestSpellIndex = -1;
				public int BuilderSpellIndex = -1;
				public Flag OwnFlag;
				public Flag TargetFlag;

				/// <summary>The unit that the owner's spell of that index spawns; null for another spell.</summary>
				public UnitType GetSpellUnitType( int index )
				{
					SpellSpawn spell = Owner.ControlledObject.Spells[ index ] as SpellSpawn;
					return spell != null ? spell.Type.UnitType : null;
				}

				internal sealed class OwnerContext
				{
					public SpawnPlanner Planner;
					public CaptureTheFlagProductionBuildingAI Owner;
				}

				internal sealed partial class EntityHandler
				{
					public object context;
					public object tickHandler;

					/// <summary>Ends the planning: the production is made and the player's step runs on each
					/// tick of the building.</summary>
					void ApplySpawnPlan( CaptureTheFlagProductionBuildingAI owner, object planningHandler )
					{
						SpawnPlanner planner = ( (OwnerContext)context ).Planner;
						owner.ControlledObject.Tick -= (Entity.TickDelegate)planningHandler;
						owner.ArtificialPlayer.production = new UnitProduction( owner, planner.OwnFlag, planner.TargetFlag,
							planner.BuilderSpellIndex, planner.FastestSpellIndex, planner.SpellIndexes );
						PlayerStep step = new PlayerStep();
						step.player = owner.ArtificialPlayer;
						step.ai = owner;
						owner.ControlledObject.Tick += step.OnTick;
					}
				}
			}

			private sealed partial class PlayerStep
			{
				public object player;
				public object ai;
			}

			protected partial class MagicManagementClass
			{
				public MagicManagementClass( CaptureTheFlagProductionBuildingAI owner )
				{
					main = owner;
					this.owner = owner;
					OrderableAI.Global.OrderChange += GeneralOrderChangedHandler;
					orderChangeHandler = GeneralOrderChangedHandler;
					owner.ControlledObject.Destroying += MagicManagement_RemoveOrderChangeHandler;
					AttackAI.Global.TargetChange += WeaponAttackHandler;
					targetChangeHandler = WeaponAttackHandler;
					owner.ControlledObject.Destroying += MagicManagement_RemoveTargetChangeHandler;
					createEntityHandler = MagicManagement_EntityCreated;
					Entities.Instance.CreateEntity += createEntityHandler;
					owner.ControlledObject.Destroying += MagicManagement_RemoveCreateEntityHandler;
					foreach( Entity entity in Map.Instance.Children )
						MagicManagement_EntityCreated( entity );
					owner.ControlledObject.Tick += MagicManagement_Tick;
				}

				/// <summary>A friend counts the enemies that fire at it, an enemy the units ordered to
				/// attack it.</summary>
				int MagicManagement_GetTargetPriority( SpellAddInfluence spell, Spells spells, Unit unit )
				{
					List<Unit> units;
					if( unit.Intellect != null && unit.Intellect.Faction == owner.Faction )
						return attackTargetsInv.TryGetValue( unit, out units ) ? units.Count : 0;
					return magicSpellsInv.TryGetValue( unit, out units ) ? units.Count : 0;
				}
			}

			public static partial class Methods
			{
				/// <summary>The seconds the unit needs to kill the target at its best damage per second,
				/// after reaching its weapon's range when asked; infinite when it cannot damage it.</summary>
				static float ETAPlusTimeToKill( Unit unit, Dynamic target, bool plusETA )
				{
					WeaponType.WeaponMode mode;
					float damagePerSecond = GetDamagePerSecond( unit.Type, target.Type, false, out mode );
					if( damagePerSecond <= 0 )
						return float.PositiveInfinity;
					float time = target.Life / damagePerSecond;
					if( plusETA )
						time += ETA( unit, target.Position, mode.Range );
					return time;
				}
			}

			private partial class FlagGroupCommander
			{
				public object owner;
			}

			private partial class ProductionScheduler
			{
				public ProductionScheduler( CaptureTheFlagProductionBuildingAI owner )
				{
					this.owner = owner;
					producedCounts = new int[ numberOfGroup, numberOfGroup ];
					groupPauseEnds = new float[ numberOfGroup ];
				}
			}

			/// <summary>Tracks the enemies that attack the player's units, and answers them.</summary>
			private partial class AttackResponder
			{
				public AttackResponder( CaptureTheFlagProductionBuildingAI owner )
				{
					this.owner = owner;
					attackOrders = new Dictionary<Unit, AttackOrder>();
					attacksByTarget = new Dictionary<Unit, List<AttackOrder>>();
					AttackAI.Global.TargetChange += OnAttackTargetChanged;
					owner.ControlledObject.Destroying += Delete;
				}

				UnitProduction Production
				{
					get { return ( (CaptureTheFlagProductionBuildingAI)owner ).ArtificialPlayer.Production; }
				}

				/// <summary>A free fighter under attack fires back at its most harmful attacker, when it
				/// can damage it.</summary>
				public void FireBack( List<Unit>[] groups )
				{
					foreach( KeyValuePair<Unit, List<AttackOrder>> pair in (Dictionary<Unit, List<AttackOrder>>)attacksByTarget )
					{
						AttackOrder strongest = null;
						foreach( AttackOrder attack in pair.Value )
							if( attack.TargetDamagePerSecond > 0 && ( strongest == null || attack.DamagePerSecond > strongest.DamagePerSecond ) )
								strongest = attack;
						if( strongest == null || Production.GetUnitGroupID( pair.Key.Type ) != UnitGroupID.Fighter ||
							!( pair.Key.Intellect is OrderableAI ) || !RemoveFromGroups( groups, pair.Key ) )
							continue;
						if( Orders.GetMoveOrder( pair.Key, strongest.Attacker ) == null )
							( (OrderableAI)pair.Key.Intellect ).Order = new AttackAI.AttackOrder( strongest.Attacker );
					}
				}

				/// <summary>The free fighter that kills it soonest goes for each enemy that attacks one of
				/// the player's builders or cappers.</summary>
				public void SendInterceptors( List<Unit>[] groups )
				{
					foreach( KeyValuePair<Unit, AttackOrder> pair in (Dictionary<Unit, AttackOrder>)attackOrders )
					{
						if( Production.GetUnitGroupID( pair.Value.Target.Type ) == UnitGroupID.Fighter )
							continue;
						Unit attacker = pair.Key;
						Unit interceptor = null;
						float best = float.PositiveInfinity;
						foreach( List<Unit> group in groups )
							foreach( Unit unit in group )
							{
								float time = Methods.ETAPlusTimeToKill( unit, attacker );
								if( Production.GetUnitGroupID( unit.Type ) == UnitGroupID.Fighter && unit.Intellect is OrderableAI && time < best )
								{
									best = time;
									interceptor = unit;
								}
							}
						if( interceptor == null )
							continue;
						RemoveFromGroups( groups, interceptor );
						( (OrderableAI)interceptor.Intellect ).Order = new AttackAI.AttackOrder( attacker );
						UserDataBlock.Set( interceptor, new DeliverOrderRemainingTimeDelegate( () => Methods.ETAPlusTimeToKill( interceptor, attacker ) ) );
					}
				}

				static bool RemoveFromGroups( List<Unit>[] groups, Unit unit )
				{
					foreach( List<Unit> group in groups )
						if( group.Remove( unit ) )
							return true;
					return false;
				}
			}

			/// <summary>The builders: each free one casts its construct spell where it stands.</summary>
			private class BuilderCommander
			{
				CaptureTheFlagProductionBuildingAI owner;

				public BuilderCommander( CaptureTheFlagProductionBuildingAI owner )
				{
					this.owner = owner;
				}

				public void AssignBuilderOrders( List<Unit>[] groups )
				{
					foreach( List<Unit> group in groups )
						for( int n = 0; n < group.Count; n++ )
						{
							MagicianUnit builder = group[ n ] as MagicianUnit;
							if( builder == null || owner.ArtificialPlayer.Production.GetUnitGroupID( builder.Type ) != UnitGroupID.Builder )
								continue;
							group.RemoveAt( n-- );
							foreach( Spell spell in builder.Spells )
							{
								if( !( spell is SpellConstructBuilding ) )
									continue;
								spell.SetTarget( builder.Position );
								if( spell.Perform() )
									break;
							}
						}
				}
			}

			private partial class AttackerTracker
			{
				Dictionary<Unit, List<Unit>> attackersByTarget = new Dictionary<Unit, List<Unit>>();

				/// <summary>Tracks the enemy units by the count of the player's units that attack them, and
				/// sends each of the player's fighters left without a target at the least attacked.</summary>
				public AttackerTracker( CaptureTheFlagProductionBuildingAI owner )
				{
					this.owner = owner;
					unitsByGroup = new List<List<Unit>>();
					unitsByGroup.Add( new List<Unit>() );
					Entities.Instance.CreateEntity += OnUnitCreated;
					OrderableAI.Global.OrderChange += OnOrderChange;
					owner.ControlledObject.Destroying += OnOwnerDestroying;
					foreach( Entity entity in Map.Instance.Children )
						OnUnitCreated( entity );
				}

				static int GetCount( List<Unit> list ) { return list.Count; }
				static int GetGroupCount( List<List<Unit>> lists ) { return lists.Count; }
				static UnitGroupID GetUnitGroupID( UnitProduction production, UnitType type ) { return production.GetUnitGroupID( type ); }
				static UnitType GetUnitType( Unit unit ) { return unit.Type; }
				static void RemoveAt( List<Unit> list, int index ) { list.RemoveAt( index ); }
				static Intellect GetIntellect( Unit unit ) { return unit.Intellect; }
				static void SetOrder( OrderableAI ai, OrderableAI.GeneralOrder order ) { ai.Order = order; }
				static OrderableAI.GeneralOrder GetOrder( OrderableAI ai ) { return ai.Order; }
				static void SetRemainingTime( Unit unit, DeliverOrderRemainingTimeDelegate remainingTime ) { UserDataBlock.Set( unit, remainingTime ); }
				static Vec3 GetPosition( MapObject obj ) { return obj.Position; }
				static MagicianUnit GetControlledObject( CaptureTheFlagProductionBuildingAI ai ) { return ai.ControlledObject; }
				static bool MoveNext( IEnumerator<UnitType> enumerator ) { return enumerator.MoveNext(); }
				static void DisposeEnumerator( IEnumerator<UnitType> enumerator ) { enumerator.Dispose(); }
				static bool IsSpawnSpellExists( UnitProduction production, UnitType type ) { return production.IsSpawnSpellExists( type ); }
				static AIType GetInitialAI( UnitType type ) { return type.InitialAI; }
				static float GetMultiplier( GameEntities.CollectionEditorType.PropertyIDFilterCollectionItem filter ) { return filter.Multiplier; }
				static bool IsPostCreated( Entity entity ) { return entity.IsPostCreated; }
				static void SubscribePostCreated( Entity entity, Entity.PostCreateDelegate handler ) { entity.PostCreated += handler; }
				static FactionType GetFaction( Intellect intellect ) { return intellect.Faction; }
				static float GetLifeMax( DynamicType type ) { return type.LifeMax; }
				static DynamicType GetDynamicType( Dynamic dynamic ) { return dynamic.Type; }
				static void SubscribeDestroying( Entity entity, Entity.DestroyingDelegate handler ) { entity.Destroying += handler; }
				static float GetETAPlusTimeToKill( Unit unit, Unit target ) { return Methods.ETAPlusTimeToKill( unit, target ); }
				static World GetWorld() { return World.Instance; }
				static EngineRandom GetRandom( World world ) { return world.Random; }
				static float NextFloat( EngineRandom random ) { return random.NextFloat(); }
				static void SubscribeTick( Intellect intellect, Entity.TickDelegate handler ) { intellect.Tick += handler; }

				/// <summary>Whether the target of a kept order is gone.</summary>
				static bool IsTargetDeleted( MapObject target ) { return target.IsSetDeleted; }

				/// <summary>Forgets the attack order kept for the unit.</summary>
				static void ForgetAttackOrder( Unit unit ) { UserDataBlock.Set<AttackAI.AttackOrder>( unit, null ); }

				/// <summary>Whether the unit is shielded by an invulnerable influence of its own.</summary>
				static bool IsInvulnerable( Unit unit, MapObjectExtended.ConditionValue condition )
				{
					return condition == MapObjectExtended.ConditionValue.ActiveSelf && InvulnerableInfluence.IsOn( unit );
				}

				/// <summary>Tells the remaining time of the unit's attack.</summary>
				static void SetAttackRemainingTime( Unit unit )
				{
					Dynamic target = ( (MoveAI.MoveOrder)( (OrderableAI)unit.Intellect ).Order ).Target as Dynamic;
					if( target != null )
						UserDataBlock.Set( unit, new DeliverOrderRemainingTimeDelegate( () => Methods.ETAPlusTimeToKill( unit, target ) ) );
				}

				private sealed class AttackerScope
				{
					public Unit attacker;
					public AttackerTracker tracker;
				}

				/// <summary>Looks again for the nearest target once the delay has passed, while the attack
				/// it gave is still the unit's order.</summary>
				private sealed class RetargetTimer
				{
					public AttackerScope attackerScope;
					public AttackAI.AttackOrder order;
					public float delay;
					public Entity.TickDelegate tickHandler;

					public void OnTick( Entity entity )
					{
						delay -= Entity.TickDelta;
						if( delay > 0 )
							return;
						entity.Tick -= tickHandler;
						Unit attacker = attackerScope.attacker;
						if( !attacker.IsSetDeleted && attacker.Intellect == entity && ( (OrderableAI)entity ).Order == order )
							attackerScope.tracker.AttackNearestUnit( attacker );
					}
				}
			}
		}
	}
}
