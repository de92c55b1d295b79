/*
 * Decides on each update which unit group the artificial player's production building should build
 * next, then starts that production. UpdateProduction first checks a global pause. It then picks a
 * group from the difficulty's desired counts and alternation ratios, and calls one of three group
 * handlers through an array indexed by group ID. After a successful production it records timing
 * and ordering state. lastProductionTime, groupPauseEnds and producedCounts persist between calls,
 * so one call's result shapes the next choice.
 */
namespace Modules.CaptureTheFlag {
	using System;
	using System.ComponentModel.Design;
	using GameEntities;
	using Engine;
	using Engine.EntitySystem;
	using Engine.MapSystem;
	using Engine.Renderer;
	using DifficultyType = CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.CaptureTheFlagProductionBuildingAIDifficultyType;
	using UnitTypeType = CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.CaptureTheFlagProductionBuildingAIDifficultyType.UnitProductionType;
	using UnitGroupID = CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.UnitGroupID;

	public partial class CaptureTheFlagProductionBuildingAI : AI {
		protected partial class ArtificialPlayerClass {
			private partial class ProductionScheduler {

				/// <summary>
				/// Starts at most one production per call; every early return leaves the shared
				/// timing and count state unchanged.
				/// </summary>
				public void UpdateProduction() {
					var owner = (CaptureTheFlagProductionBuildingAI)this.owner;
					if( !owner.ArtificialPlayer.Owner.ArtificialPlayer.Production.CanProduce() ) {
						return;
					}

					var pauseSecondsBetweenUnitProductions = 0f;
					if( owner.Difficulty is DifficultyType ) {
						pauseSecondsBetweenUnitProductions = ( ( DifficultyType )owner.Difficulty ).UnitProduction.PauseSecondsBetweenUnitProductions;
					}
					// Applies the global pause since the last successful production; without a
					// difficulty of the expected type the pause is zero, so any strictly later
					// tick passes.
					if( !( lastProductionTime + pauseSecondsBetweenUnitProductions < Simulation.TickTime ) ) {
						return;
					}

					// The handler order must match the numeric group IDs, because the scheduled
					// group is used as the index.
					var productionHandlers = new Action<object>[ numberOfGroup ];
					productionHandlers[ 0 ] = ProduceBuilderGroup;
					productionHandlers[ 1 ] = ProduceCapperGroup;
					productionHandlers[ 2 ] = ProduceFighterGroup;

					var production = owner.ArtificialPlayer.Production;
					// A group is producible when at least one of its unit types has a spawn spell.
					var producibleGroups = new bool[ numberOfGroup ];
					foreach( UnitType unitType in production.UnitTypes ) {
						if( production.IsSpawnSpellExists( unitType ) ) {
							producibleGroups[ (int)production.GetUnitGroupID( unitType ) ] = true;
						}
					}

					var units = new int[ numberOfGroup ];
					foreach( Unit unit in production.SpawnedUnits ) {
						units[ (int)production.GetUnitGroupID( unit.Type ) ]++;
					}

					// Determine unit group rules that are not in dependence of other unit groups
					var scheduledGroup = UnitGroupID.Fighter;
					var scheduledCount = int.MaxValue;
					if( owner.Difficulty is DifficultyType ) {
						foreach( var productionOption in ( ( DifficultyType )owner.Difficulty ).UnitProduction.DesiredUnitGroupCounts ) {
							// Options are tried in their configured order; the first one that is
							// under its count (or has count zero), is producible and is not paused
							// wins.
							if( units[ (int)productionOption.Group ] < productionOption.Count || productionOption.Count == 0 ) {
								if( producibleGroups[ (int)productionOption.Group ] ) {
									var unitGroupCandidate = scheduledGroup;
									var countCandidate = scheduledCount;
									scheduledGroup = productionOption.Group;
									// An always wanted group (count zero) has no count limit.
									scheduledCount = productionOption.Count == 0 ? int.MaxValue : productionOption.Count;
									foreach( var groupRatio in productionOption.SuspendUntilProduced ) {
										// producedCounts[x, y] counts the productions of y since x
										// was last produced, so at most one of these two values is
										// nonzero.
										var producedOfRatioGroup = producedCounts[ (int)groupRatio.Group, (int)productionOption.Group ];
										var producedOfOptionGroup = producedCounts[ (int)productionOption.Group, (int)groupRatio.Group ];
										if( producedOfRatioGroup == 0 && producedOfOptionGroup == 0 ) {
											continue;
										}
										// Example with Ratio 2: after one option unit,
										// (1+1)*2-(0+1)=3, so the ratio group is chosen; after one
										// ratio unit, (0+1)*2-(1+1)=0 with 0<1, so it is chosen
										// again; after two, 2-3=-1, so the option group resumes.
										var ratioBalance = ( producedOfRatioGroup + 1 ) * groupRatio.Ratio - ( producedOfOptionGroup + 1 );
										if( !( ratioBalance > 0 || ( ratioBalance == 0 && producedOfRatioGroup < producedOfOptionGroup ) ) ) {
											continue;
										}
										if( !( groupPauseEnds[ (int)groupRatio.Group ] < Simulation.TickTime ) ) {
											continue;
										}
										if( !producibleGroups[ (int)groupRatio.Group ] ) {
											continue;
										}
										scheduledGroup = groupRatio.Group;
										scheduledCount = int.MaxValue;
										break;
									}
									// A paused option group is dropped, even when a ratio group
									// was picked for it, and the previous candidate is restored
									// before the next option is tried.
									if( groupPauseEnds[ (int)productionOption.Group ] < Simulation.TickTime ) {
										break;
									}
									scheduledGroup = unitGroupCandidate;
									scheduledCount = countCandidate;
								}
							}
						}
					}

					if( !( groupPauseEnds[ (int)scheduledGroup ] < Simulation.TickTime ) ) {
						return;
					}
					// Zero counts were turned into int.MaxValue above, so only a negative
					// configured count stops here.
					if( scheduledCount <= 0 ) {
						return;
					}

					// A one-element array carries the handler's success flag back, because the
					// handlers take a single object argument.
					var scheduledProductions = new bool[ 1 ];
					productionHandlers[ (int)scheduledGroup ]( scheduledProductions );
					if( !scheduledProductions[ 0 ] ) {
						return;
					}

					// State is updated only after the handler reports success, so a failed attempt
					// is retried on a later tick.
					lastProductionTime = Simulation.TickTime;
					if( owner.Difficulty is DifficultyType ) {
						foreach( var groupPause in ( ( DifficultyType )owner.Difficulty ).UnitProduction.PauseSecondsBetweenSameUnitProduction ) {
							if( scheduledGroup == groupPause.Group ) {
								groupPauseEnds[ (int)scheduledGroup ] = Simulation.TickTime + groupPause.PauseSeconds;
								break;
							}
						}
					}
					// Each group's entry for the scheduled group grows by one, and the scheduled
					// group's own row, including its diagonal entry, restarts at zero.
					for( var i = 0; i < numberOfGroup; i++ ) {
						producedCounts[ i, (int)scheduledGroup ]++;
						producedCounts[ (int)scheduledGroup, i ] = 0;
					}
				}

				private void ProduceBuilderGroup( object production ) {
					((bool[])production)[ 0 ] = ( (CaptureTheFlagProductionBuildingAI)owner ).ArtificialPlayer.Production.ProduceBuilder( null );
				}

				private void ProduceCapperGroup( object production ) {
					((bool[])production)[ 0 ] = ( (CaptureTheFlagProductionBuildingAI)owner ).ArtificialPlayer.Production.ProduceCapper( null );
				}

				/// <summary>
				/// Leaves the success flag false when no attack target is found or when no
				/// intermediate unit type equals the priority result.
				/// </summary>
				private void ProduceFighterGroup( object production ) {
					var artificialPlayer = ( (CaptureTheFlagProductionBuildingAI)owner ).ArtificialPlayer;
					var attackTarget = artificialPlayer.AttackPlanner.FindTarget();
					if( attackTarget == null ) {
						return;
					}

					// Counter-strike with the most efficient unit against the players attack unit
					var strongestShooter = artificialPlayer.AttackPlanner.FindPriorityTarget( attackTarget );

					// The index passed to ProduceFighter is the position of the matching type in
					// IntermediateUnitTypes, and the new unit gets an attack order on the found
					// target.
					for( int i = 0; i < artificialPlayer.Production.IntermediateUnitTypes.Count; i++ ) {
						if( artificialPlayer.Production.IntermediateUnitTypes[ i ] == strongestShooter ) {
							((bool[])production)[ 0 ] = artificialPlayer.Production.ProduceFighter( i, new object[] { new GameEntities.AttackAI.AttackOrder( attackTarget ) } );
							break;
						}
					}
				}
			}

			private partial class AttackResponder {
				private object owner;
				private object MnDaJqn19;
				private float qyGePeheN;
				private object attackOrders;
				private object attacksByTarget;
			}
		}
	}
}
