/*
 * Helpers for an AI-run capture-the-flag player: small estimate classes pair a unit with a target
 * so that a method of theirs can serve as a remaining-time delegate, and AttackerTracker gathers
 * enemy units and hands out attack orders. Units reach unitsByGroup through OnUnitCreated and
 * RegisterUnit, which filter by intellect, faction and maximum life and hook each unit's
 * destroying event. AssignFighterOrders, AttackNearestUnit, FindTarget and FindPriorityTarget then
 * read those lists to restore, clear or pick orders and targets.
 */
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	public partial class CaptureTheFlagProductionBuildingAI : GameEntities.AI
	{
		protected partial class ArtificialPlayerClass
		{
			private partial class FlagGroupCommander
			{
				private sealed partial class Hq1Q0g0UlZ90jiiQX0
				{
					internal static bool AlwaysTrue()
					{
						return true;
					}

					internal static bool AlwaysFalse()
					{
						return false;
					}
				}

				/// <summary>
				/// Captures a unit and its target so GetRemainingTime can be handed out as a
				/// delegate; each call recomputes travel plus kill time instead of keeping a
				/// snapshot.
				/// </summary>
				internal sealed class KillTargetEstimate
				{
					public Unit unit;
					public GameEntities.Dynamic target;

					[ System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining ) ]
					public float GetRemainingTime()
					{
						return Methods.ETAPlusTimeToKill( unit, target );
					}
				}

				private sealed class FlagStandEstimate
				{
					public Unit unit;
					public Flag flag;

					[ System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining ) ]
					public float GetRemainingTime()
					{
						// Time for the unit to come within that unit's grab radius of the flag
						// stand's current position.
						return Methods.ETA( unit, flag.FlagStand.Position, Flag.GrabCapRadius( unit ) );
					}
				}
			}

			private partial class AttackerTracker
			{
				private CaptureTheFlagProductionBuildingAI owner;
				private List<List<Unit>> unitsByGroup;
				private object data;

				/// <summary>
				/// Pulls every Fighter-group unit out of the given lists, so afterwards they hold
				/// only other units.
				/// </summary>
				public void AssignFighterOrders( List<Unit>[] groups )
				{
					List<Unit>[] groupsToProcess = groups;

					for( int groupIndex = 0; groupIndex < groupsToProcess.Length; groupIndex++ )
					{
						List<Unit> group = groupsToProcess[ groupIndex ];

						for( int n = 0; n < GetCount( group ); n++ )
						{
							ArtificialPlayerClass artificialPlayer = owner.ArtificialPlayer;
							if( GetUnitGroupID( artificialPlayer.Production, GetUnitType( group[ n ] ) ) != CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.UnitGroupID.Fighter )
								continue;

							Unit unit = group[ n ];
							RemoveAt( group, n );
							// Steps back after the removal so the element that slid into index n
							// is not skipped; removing index 2 of 5 means the next pass checks the
							// new index 2.
							n--;

							AttackAI.AttackOrder storedOrder;
							UserDataBlock.Get<AttackAI.AttackOrder>( unit, out storedOrder );

							// A stored order whose target fails the IsTargetDeleted check is discarded, and the
							// unit falls through to the same handling as a unit with no stored
							// order.
							if( storedOrder != null && storedOrder.Target != null && IsTargetDeleted( storedOrder.Target ) )
							{
								ForgetAttackOrder( unit );
								storedOrder = null;
							}

							// A surviving stored order is put back on the intellect, and the
							// remaining time then comes from a kill estimate for its target.
							if( storedOrder != null )
							{
								FlagGroupCommander.KillTargetEstimate remainingTime = new FlagGroupCommander.KillTargetEstimate();
								SetOrder( (OrderableAI)GetIntellect( unit ), storedOrder );
								remainingTime.unit = unit;
								remainingTime.target = storedOrder.Target as GameEntities.Dynamic;
								SetRemainingTime( unit, new DeliverOrderRemainingTimeDelegate( remainingTime.GetRemainingTime ) );
								continue;
							}

							// Units whose intellect is not orderable keep whatever they are doing.
							if( !( GetIntellect( unit ) is OrderableAI ) )
								continue;

							object currentOrder = GetOrder( (OrderableAI)GetIntellect( unit ) );
							// A plain attack order, or an aggressive move aimed at an IFactioned
							// target, is kept; aggressive moves at other targets and every
							// non-attack order are cleared below.
							if( currentOrder is AttackAI.AttackOrder )
							{
								AttackAI.AggressiveMoveOrder aggressiveOrder = currentOrder as AttackAI.AggressiveMoveOrder;
								if( aggressiveOrder == null || aggressiveOrder.Target is IFactioned )
									continue;
							}

							SetOrder( (OrderableAI)GetIntellect( unit ), null );
						}
					}
				}

				/// <summary>
				/// Chooses the tracked unit with the lowest travel plus kill time across all groups
				/// and orders the attacker onto it, then sets up a timer for later retargeting.
				/// </summary>
				private void AttackNearestUnit( Unit attacker )
				{
					AttackerScope attackerData = new AttackerScope();
					attackerData.attacker = attacker;
					attackerData.tracker = this;

					// If every group is empty, nearestUnit stays null and no order is given.
					Unit nearestUnit = null;
					float nearestTime = float.PositiveInfinity;

					for( int groupIndex = 0; groupIndex < GetGroupCount( unitsByGroup ); groupIndex++ )
					{
						foreach( Unit unit in unitsByGroup[ groupIndex ] )
						{
							float time = GetETAPlusTimeToKill( attackerData.attacker, unit );
							// The 3600 penalty only pushes invulnerable units back; one at 100 +
							// 3600 = 3700 still beats a vulnerable unit at 4000.
							if( IsInvulnerable( unit, MapObjectExtended.ConditionValue.ActiveSelf ) )
								time += 3600f;

							// A strict comparison keeps the first unit found when times tie.
							if( nearestTime > time )
							{
								nearestTime = time;
								nearestUnit = unit;
							}
						}
					}

					if( nearestUnit == null || !( GetIntellect( attackerData.attacker ) is AttackAI ) )
						return;

					RetargetTimer tickData = new RetargetTimer();
					tickData.attackerScope = attackerData;
					SetOrder( (OrderableAI)GetIntellect( attackerData.attacker ), new AttackAI.AttackOrder( nearestUnit ) );
					// The order is read back from the intellect so the timer holds the instance
					// that is actually active.
					tickData.order = (AttackAI.AttackOrder)GetOrder( (OrderableAI)GetIntellect( attackerData.attacker ) );
					SetAttackRemainingTime( attackerData.attacker );
					// Half a second plus a value from the world's random source, so attackers
					// created together do not all retarget on the same tick.
					tickData.delay = 0.5f + NextFloat( GetRandom( GetWorld() ) );
					tickData.tickHandler = new Entity.TickDelegate( tickData.OnTick );
					SubscribeTick( GetIntellect( attackerData.attacker ), tickData.tickHandler );
				}

				/// <summary>
				/// Returns the nearest unit of the first non-empty group, or null when every group
				/// is empty; the sort reorders that list in place.
				/// </summary>
				public Unit FindTarget()
				{
					int groupIndex = 0;
					while( groupIndex < GetGroupCount( unitsByGroup ) && GetCount( unitsByGroup[ groupIndex ] ) <= 0 )
						groupIndex++;

					if( groupIndex >= GetGroupCount( unitsByGroup ) )
						return null;

					Methods.Sort.ByDistance( GetPosition( GetControlledObject( owner ) ), unitsByGroup[ groupIndex ] );

					return unitsByGroup[ groupIndex ][ 0 ];
				}

				/// <summary>
				/// Scores each producible unit type that has a spawn spell and an attack AI by how
				/// much its target filters favour the given unit's property IDs, and returns the
				/// highest scorer.
				/// </summary>
				public UnitType FindPriorityTarget( Unit unit )
				{
					UnitType priorityTarget = null;
					float maxFactor = 0;

					IEnumerator<UnitType> enumerator = owner.ArtificialPlayer.Production.UnitTypes.GetEnumerator();
					try
					{
						while( MoveNext( enumerator ) )
						{
							UnitType unitType = enumerator.Current;

							ArtificialPlayerClass artificialPlayer = owner.ArtificialPlayer;
							if( !IsSpawnSpellExists( artificialPlayer.Production, unitType ) || !( GetInitialAI( unitType ) is AttackAIType ) )
								continue;

							float factor = 1;

							foreach( GameEntities.CollectionEditorType.EntityTypeCollectionItem<PropertyIDType> propertyID in ( (MapObjectExtendedType)GetUnitType( unit ) ).PropertyIDs )
							{
								foreach( GameEntities.CollectionEditorType.PropertyIDFilterCollectionItem filter in ( (AttackAIType)GetInitialAI( unitType ) ).TargetPriorityPropertyIDFilters )
								{
									if( propertyID.EntityType != filter.EntityType )
										continue;

									factor *= GetMultiplier( filter );
									// Only the first matching filter counts for each property;
									// with properties A and B and filters A×2, B×1.5 the factor
									// becomes 3.
									break;
								}
							}

							// With maxFactor starting at 0 and a strict comparison, a type scoring
							// 0 or below is never chosen and ties keep the earlier type.
							if( maxFactor < factor )
							{
								maxFactor = factor;
								priorityTarget = unitType;
							}
						}
					}
					finally
					{
						if( enumerator != null )
							DisposeEnumerator( enumerator );
					}

					return priorityTarget;
				}

				private void OnUnitCreated( Entity entity )
				{
					if( !( entity is Unit ) )
						return;

					// Units not yet post-created are registered from their post-create event
					// instead.
					if( IsPostCreated( entity ) )
						RegisterUnit( entity, true );
					else
						SubscribePostCreated( entity, new Entity.PostCreateDelegate( RegisterUnit ) );
				}

				private void RegisterUnit( Entity entity, bool loaded )
				{
					Unit unit = (Unit)entity;

					// Units with no intellect, on the owner's faction, or with zero maximum life
					// are not tracked; the rest go into the first group.
					if( GetIntellect( unit ) == null )
						return;

					if( GetFaction( GetIntellect( unit ) ) == GetFaction( owner ) )
						return;

					if( GetLifeMax( GetDynamicType( (GameEntities.Dynamic)entity ) ) == 0f )
						return;

					unitsByGroup[ 0 ].Add( unit );
					SubscribeDestroying( entity, new Entity.DestroyingDelegate( RemoveFromGroups ) );
				}
			}
		}
	}
}
