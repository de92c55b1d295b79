/*
 * Runs the AI of a capture-the-flag production building that controls a MagicianUnit. After
 * post-creation it adds the controlled object to a static list shared by every instance, creates a
 * ProductionManager, and hooks the object's Destroying and PostCreated events through a
 * ControlledObjectScope. Static events and read-only views expose the building and power-plant
 * lists to other code. The nested ArtificialPlayerClass holds order helpers that check where a
 * unit is already moving. It also holds UnitProduction, which decides whether the magician may
 * spawn another unit and maps its spell slots to builder, capper and fighter groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	public partial class CaptureTheFlagProductionBuildingAI : AI
	{
		public CaptureTheFlagProductionBuildingAIType Type
		{
			get { return type; }
		}

		ProductionManager productionManager;

		object userData;

		[Entity.TypeField]
		CaptureTheFlagProductionBuildingAIType type;

		////

		public static LimitBuildingsPerTypeDelegate LimitBuildingsPerType = null;

		////

		public static event TriesToReturnDelegate TriesToReturn;

		public static event PowerPlantDestroyedDelegate PowerPlantDestroyed;
		public static event PowerPlantRebuiltDelegate PowerPlantRebuilt;
		public static event PowerPlantNoMoreInvulnerableDelegate PowerPlantNoMoreInvulnerable;

		/// <summary>
		/// Shared by all instances; AsReadOnly wraps the list without copying, so callers see later
		/// additions.
		/// </summary>
		static readonly List<MapObject> productionBuildingsList = new List<MapObject>();
		public static ReadOnlyCollection<MapObject> ProductionBuildings
		{
			get { return productionBuildingsList.AsReadOnly(); }
		}

		////

		static List<MapObject> powerPlantsList = new List<MapObject>();
		public static ReadOnlyCollection<MapObject> PowerPlants
		{
			get { return powerPlantsList.AsReadOnly(); }
		}

		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );

			MagicianUnit controlledObject = ControlledObject;

			//register
			productionBuildingsList.Add( controlledObject );

			// Drops the production manager when the map is torn down.
			Map.Instance.Destroying += delegate
			{
				productionManager = null;
			};

			productionManager = new ProductionManager( this );

			ControlledObjectScope scope = new ControlledObjectScope();
			scope.owner = this;
			scope.mapObject = controlledObject;
			controlledObject.Destroying += scope.OnMapObjectDestroying;
			Entity.PostCreateDelegate postCreated = null;
			// The same handler is also kept on the scope, next to the object it was attached to.
			postCreated = scope.postCreatedHandler = scope.OnControlledObjectPostCreated;
			ControlledObject.PostCreated += postCreated;
			// Subscribing after post-creation has finished would miss that event, so the handler
			// is called directly with loaded set to true.
			if( ControlledObject.IsPostCreated )
				postCreated( ControlledObject, true );
		}

		/// <summary>
		/// Yields null when the base controlled object is not a MagicianUnit.
		/// </summary>
		public MagicianUnit ControlledObject
		{
			get { return base.ControlledObject as MagicianUnit; }
			set { base.ControlledObject = value; }
		}

		#region ArtificialPlayerClass

		protected partial class ArtificialPlayerClass
		{
			object owner;
			object production;
			object productionScheduler;
			object attackResponder;
			object returnerManager;
			object flagGroupCommander;
			object builderCommander;
			object attackerTracker;

			////

			internal class Orders
			{
				public Orders( CaptureTheFlagProductionBuildingAI productionBuildingAI )
				{
				}

				/// <summary>
				/// Compares against the target's position at call time, so a target that has moved
				/// since the order was given no longer matches.
				/// </summary>
				public static OrderableAI.GeneralOrder GetMoveOrder( Unit unit, MapObject target )
				{
					return GetMoveOrder( unit, target.Position );
				}

				/// <summary>The unit's move order that heads to the position; null when it has none.</summary>
				public static OrderableAI.GeneralOrder GetMoveOrder( Unit unit, Vec3 position )
				{
					OrderableAI ai = unit.Intellect as OrderableAI;
					MoveAI.MoveOrder order = ai != null ? ai.Order as MoveAI.MoveOrder : null;
					Vec3 destination;
					// Vec3 equality is exact, so a destination that differs from the position by
					// any amount makes the method return null.
					if( order != null && order.GetDestination( out destination ) && destination == position )
						return order;
					return null;
				}

				internal class OrderData
				{
					public Vec3 Position;
					public object Tag;
				}
			}

			////

			private partial class UnitProduction
			{
				CaptureTheFlagProductionBuildingAI owner;
				Flag ownFlag;
				Flag enemyFlag;
				int builderSpellIndex;
				int capperSpellIndex;
				List<int> fighterSpellIndices;
				object unitTypes;
				object intermediateUnitTypes;

				public Flag OwnFlag
				{
					get { return ownFlag; }
				}

				public Flag EnemyFlag
				{
					get { return enemyFlag; }
				}

				public ReadOnlyCollection<Unit> SpawnedUnits
				{
					// A live read-only view over the magician's spawned units, not a snapshot.
					get { return new ReadOnlyCollection<Unit>( (IList<Unit>)owner.ControlledObject.SpawnedUnits ); }
				}

				public CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.UnitGroupID GetUnitGroupID( UnitType unitType )
				{
					// Builder is checked before capper; any unit type matching neither slot counts
					// as a fighter.
					if( unitType == GetSpawnUnitType( builderSpellIndex ) )
						return CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.UnitGroupID.Builder;
					if( unitType == GetSpawnUnitType( capperSpellIndex ) )
						return CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.UnitGroupID.Capper;
					return CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.UnitGroupID.Fighter;
				}

				UnitType GetSpawnUnitType( int spellIndex )
				{
					// Gives null when there is no controlled object or the spell in that slot is
					// not a spawn spell.
					if( owner.ControlledObject != null && owner.ControlledObject.Spells[ spellIndex ] is SpellSpawn )
						return GetSpawnedUnitType( GetSpawnSpellType( (SpellSpawn)owner.ControlledObject.Spells[ spellIndex ] ) );
					return null;
				}

				public bool CanProduce()
				{
					MagicianUnit magician = owner.ControlledObject;

					if( magician.Spells.Count == 0 )
						return false;

					float resources = 0;
					// Only the first spell's resource type is checked, and resources stay 0 when
					// the magician has no regenerator for it.
					ResourceRegenerator regenerator = GetResourceRegenerator( magician, GetResourceType( GetSpellType( magician.Spells[ 0 ] ) ) );
					if( regenerator != null )
						resources = GetResourceValue( regenerator );

					int maxCount = GetMaxSpawnedUnits( GetUnitType( magician ) );

					var difficulty = GetDifficulty( owner ) as CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.CaptureTheFlagProductionBuildingAIDifficultyType;
					if( difficulty != null )
					{
						int limit = GetUnitsLimit( GetDifficultySettings( difficulty ) );
						// A limit of -1 keeps the unit type's own maximum.
						if( limit != -1 )
							maxCount = limit;
					}

					// Production waits while the magician is still casting a spell.
					if( magician.ActiveSpell != null )
						return false;

					// Math.Min lets the difficulty limit lower the cap but never raise it: with a
					// type maximum of 5, a limit of 8 gives 5 and a limit of 3 gives 3.
					if( SpawnedUnits.Count >= Math.Min( maxCount, GetMaxSpawnedUnits( GetUnitType( magician ) ) ) )
						return false;

					return resources > 0;
				}

				public bool ProduceBuilder( object[] parameters )
				{
					return ProduceUnit( builderSpellIndex, parameters );
				}

				public bool ProduceCapper( object[] parameters )
				{
					return ProduceUnit( capperSpellIndex, parameters );
				}

				public bool ProduceFighter( int index, object[] parameters )
				{
					// An index past the fighter slots returns false and nothing is produced.
					return fighterSpellIndices.Count > 0 && index < fighterSpellIndices.Count &&
						ProduceUnit( fighterSpellIndices[ index ], parameters );
				}
			}
		}

		#endregion
	}
}
