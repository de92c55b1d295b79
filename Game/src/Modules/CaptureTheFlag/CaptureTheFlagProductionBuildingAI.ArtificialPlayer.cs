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
				data1 = owner;
				data3 = new GroupWeights( owner );
				data4 = new Xnyly7wRrtTbL9nVyj7( owner );
				ReturnerManager returners = new ReturnerManager();
				returners.ai = owner;
				returners.returnerAssets = new List<Unit>();
				data5 = returners;
				FlagGroupCommander flags = new FlagGroupCommander();
				flags.tSwRlU95P = owner;
				data6 = flags;
				data7 = new mKue4Y8ghy4pfqNWam( owner );
				data8 = new AttackerTracker( owner );
				new MagicManagementClass( owner );

				SpawnPlanner.EntityHandler planning = new SpawnPlanner.EntityHandler();
				SpawnPlanner.OwnerContext context = new SpawnPlanner.OwnerContext();
				context.Planner = new SpawnPlanner();
				context.Owner = owner;
				planning.erVlMSnbR = context;
				planning.XZ5W2OIki = new Entity.TickDelegate( planning.OnEntity );
				owner.ControlledObject.Tick += (Entity.TickDelegate)planning.XZ5W2OIki;
			}

			public CaptureTheFlagProductionBuildingAI Owner { get { return (CaptureTheFlagProductionBuildingAI)data1; } }

			/// <summary>The spells and flags the player produces with; null until planned.</summary>
			UnitProduction Production { get { return (UnitProduction)data2; } }

			AttackerTracker AttackPlanner { get { return (AttackerTracker)data8; } }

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
					public object erVlMSnbR;
					public object XZ5W2OIki;

					/// <summary>Ends the planning: the production is made and the player's step runs on each
					/// tick of the building.</summary>
					void ApplySpawnPlan( CaptureTheFlagProductionBuildingAI owner, object planningHandler )
					{
						SpawnPlanner planner = ( (OwnerContext)erVlMSnbR ).Planner;
						owner.ControlledObject.Tick -= (Entity.TickDelegate)planningHandler;
						owner.ArtificialPlayer.data2 = new UnitProduction( owner, planner.OwnFlag, planner.TargetFlag,
							planner.BuilderSpellIndex, planner.FastestSpellIndex, planner.SpellIndexes );
						ZdLyZlGn1dw9J6qORY step = new ZdLyZlGn1dw9J6qORY();
						step.erVlMSnbR = owner.ArtificialPlayer;
						step.XZ5W2OIki = owner;
						owner.ControlledObject.Tick += step.YiowGRsGD;
					}
				}
			}

			private sealed partial class ZdLyZlGn1dw9J6qORY
			{
				public object erVlMSnbR;
				public object XZ5W2OIki;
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
				public object tSwRlU95P;
			}

			private partial class GroupWeights
			{
				public GroupWeights( CaptureTheFlagProductionBuildingAI owner )
				{
					this.owner = owner;
					clampedTexture = new int[ numberOfGroup, numberOfGroup ];
					weights = new float[ numberOfGroup ];
				}
			}

			/// <summary>Tracks the enemies that attack the player's units, and answers them.</summary>
			private partial class Xnyly7wRrtTbL9nVyj7
			{
				public Xnyly7wRrtTbL9nVyj7( CaptureTheFlagProductionBuildingAI owner )
				{
					SgRCdsQQN = owner;
					gBFKw70xK = new Dictionary<Unit, AttackOrder>();
					vW9k8SYcB = new Dictionary<Unit, List<AttackOrder>>();
					AttackAI.Global.TargetChange += OnAttackTargetChanged;
					owner.ControlledObject.Destroying += Delete;
				}

				UnitProduction Production
				{
					get { return ( (CaptureTheFlagProductionBuildingAI)SgRCdsQQN ).ArtificialPlayer.Production; }
				}

				/// <summary>A free fighter under attack fires back at its most harmful attacker, when it
				/// can damage it.</summary>
				public void YiowGRsGD( List<Unit>[] groups )
				{
					foreach( KeyValuePair<Unit, List<AttackOrder>> pair in (Dictionary<Unit, List<AttackOrder>>)vW9k8SYcB )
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
				public void ee( List<Unit>[] groups )
				{
					foreach( KeyValuePair<Unit, AttackOrder> pair in (Dictionary<Unit, AttackOrder>)gBFKw70xK )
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
			private class mKue4Y8ghy4pfqNWam
			{
				CaptureTheFlagProductionBuildingAI owner;

				public mKue4Y8ghy4pfqNWam( CaptureTheFlagProductionBuildingAI owner )
				{
					this.owner = owner;
				}

				public void YiowGRsGD( List<Unit>[] groups )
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
				Dictionary<Unit, List<Unit>> dk = new Dictionary<Unit, List<Unit>>();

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

				static int erVlMSnbR( List<Unit> list ) { return list.Count; }
				static int EfU6GeNk4( List<List<Unit>> lists ) { return lists.Count; }
				static UnitGroupID e4Yhghy4p( UnitProduction production, UnitType type ) { return production.GetUnitGroupID( type ); }
				static UnitType dn( Unit unit ) { return unit.Type; }
				static void fqNxWamCX( List<Unit> list, int index ) { list.RemoveAt( index ); }
				static Intellect dq( Unit unit ) { return unit.Intellect; }
				static void y1xgRRwCX( OrderableAI ai, OrderableAI.GeneralOrder order ) { ai.Order = order; }
				static OrderableAI.GeneralOrder v99Bmww78( OrderableAI ai ) { return ai.Order; }
				static void vnJUdTNkA( Unit unit, DeliverOrderRemainingTimeDelegate remainingTime ) { UserDataBlock.Set( unit, remainingTime ); }
				static Vec3 Zhsm7RoPt( MapObject obj ) { return obj.Position; }
				static MagicianUnit CTqDoaOXg( CaptureTheFlagProductionBuildingAI ai ) { return ai.ControlledObject; }
				static bool NZc967QbJ( IEnumerator<UnitType> enumerator ) { return enumerator.MoveNext(); }
				static void FdypNEUm0( IEnumerator<UnitType> enumerator ) { enumerator.Dispose(); }
				static bool Vr6c96YhH( UnitProduction production, UnitType type ) { return production.IsSpawnSpellExists( type ); }
				static AIType o7lHQwthE( UnitType type ) { return type.InitialAI; }
				static float ds( GameEntities.CollectionEditorType.PropertyIDFilterCollectionItem filter ) { return filter.Multiplier; }
				static bool CEj4CPtwY( Entity entity ) { return entity.IsPostCreated; }
				static void SgRCdsQQN( Entity entity, Entity.PostCreateDelegate handler ) { entity.PostCreated += handler; }
				static FactionType MnDaJqn19( Intellect intellect ) { return intellect.Faction; }
				static float gBFKw70xK( DynamicType type ) { return type.LifeMax; }
				static DynamicType qyGePeheN( Dynamic dynamic ) { return dynamic.Type; }
				static void vW9k8SYcB( Entity entity, Entity.DestroyingDelegate handler ) { entity.Destroying += handler; }
				static float g6gtAWZr4( Unit unit, Unit target ) { return Methods.ETAPlusTimeToKill( unit, target ); }
				static World s2dZoQuQF() { return World.Instance; }
				static EngineRandom dr( World world ) { return world.Random; }
				static float jdV1JJPYP( EngineRandom random ) { return random.NextFloat(); }
				static void WOoL0rylv( Intellect intellect, Entity.TickDelegate handler ) { intellect.Tick += handler; }

				/// <summary>Whether the target of a kept order is gone.</summary>
				static bool dp( MapObject target ) { return target.IsSetDeleted; }

				/// <summary>Forgets the attack order kept for the unit.</summary>
				static void nn0q0rLyb( Unit unit ) { UserDataBlock.Set<AttackAI.AttackOrder>( unit, null ); }

				/// <summary>Whether the unit is shielded by an invulnerable influence of its own.</summary>
				static bool SRW00KxoX( Unit unit, MapObjectExtended.ConditionValue condition )
				{
					return condition == MapObjectExtended.ConditionValue.ActiveSelf && InvulnerableInfluence.IsOn( unit );
				}

				/// <summary>Tells the remaining time of the unit's attack.</summary>
				static void tSwRlU95P( Unit unit )
				{
					Dynamic target = ( (MoveAI.MoveOrder)( (OrderableAI)unit.Intellect ).Order ).Target as Dynamic;
					if( target != null )
						UserDataBlock.Set( unit, new DeliverOrderRemainingTimeDelegate( () => Methods.ETAPlusTimeToKill( unit, target ) ) );
				}

				private sealed class Fv2JGqLqW4rZT1GaNh
				{
					public Unit dw;
					public AttackerTracker YiowGRsGD;
				}

				/// <summary>Looks again for the nearest target once the delay has passed, while the attack
				/// it gave is still the unit's order.</summary>
				private sealed class l
				{
					public Fv2JGqLqW4rZT1GaNh ln17dw9J6;
					public AttackAI.AttackOrder qORdYJkrU;
					public float dt;
					public Entity.TickDelegate du;

					public void YiowGRsGD( Entity entity )
					{
						dt -= Entity.TickDelta;
						if( dt > 0 )
							return;
						entity.Tick -= du;
						Unit attacker = ln17dw9J6.dw;
						if( !attacker.IsSetDeleted && attacker.Intellect == entity && ( (OrderableAI)entity ).Order == qORdYJkrU )
							ln17dw9J6.YiowGRsGD.AttackNearestUnit( attacker );
					}
				}
			}
		}
	}
}
