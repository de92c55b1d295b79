/*
 * Issues capture-the-flag orders to this AI's units in two passes over the given unit groups. The
 * first pass finds every bearer of a flag whose stand belongs to another faction, takes each
 * bearer out of the groups, and sends own-faction bearers to the own flag stand. The second pass
 * takes out each Capper unit: the first one escorts or attacks a carrier, and the rest head for
 * the enemy flag stand. Each unit given an order also gets a UserDataBlock delegate that estimates
 * its remaining travel time.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.PhysicsSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.Utils;
using GameEntities;

#endregion

namespace Modules.CaptureTheFlag
{
    public partial class CaptureTheFlagProductionBuildingAI : AI
	{
		protected partial class ArtificialPlayerClass
		{
			private partial class FlagGroupCommander
			{
				public void AssignFlagOrders( List<GameEntities.Unit>[] groups )
				{
					// owner is cast to this AI; the plan is expected to be a FlagPlan.
					var owner = ( CaptureTheFlagProductionBuildingAI )this.owner;
					var plan = owner.ArtificialPlayer.Production;

					//carriers of flags which don't belong to us
					var carriers = new List<GameEntities.Unit>();
					foreach( var flag in Flag.Flags )
					{
						var bearer = flag.Bearer;
						if( bearer == null )
							continue;

						if( flag.FlagStand.Faction == owner.Faction )
							continue;

						carriers.Add( bearer );

						foreach( var group in groups )
						{
							// The bearer is taken out of its group even when it gets no order, so
							// the second pass never sees it.
							if( !group.Remove( bearer ) )
								continue;

							if( bearer.Intellect == null )
								continue;

							if( bearer.Intellect.Faction != owner.Faction )
								continue;

							//own carrier: bring the flag to our flag stand
							var ownFlag = plan.OwnFlag;
							bool isCapper = plan.GetUnitGroupID( bearer.Type ) == CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.UnitGroupID.Capper;
							// Non-cappers always get a new move order; a capper keeps its current
							// order when GetMoveOrder finds one to the stand.
							if( !isCapper || Orders.GetMoveOrder( bearer, ownFlag.FlagStand ) == null )
								( ( GameEntities.OrderableAI )bearer.Intellect ).Order = new GameEntities.MoveAI.MoveOrder( ownFlag.FlagStand );

							UserDataBlock.Set( bearer, new DeliverOrderRemainingTimeDelegate( () => Methods.ETA( bearer, ownFlag.FlagStand.Position, Flag.GrabCapRadius( bearer ) ) ) );
							break;
						}
					}

					int cappersSent = 0;
					foreach( var group in groups )
					{
						for( int n = 0; n < group.Count; n++ )
						{
							if( plan.GetUnitGroupID( group[ n ].Type ) != CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.UnitGroupID.Capper )
								continue;

							var unit = group[ n ];
							// RemoveAt followed by n-- keeps the index on the element that moved
							// into slot n.
							group.RemoveAt( n );
							n--;

							if( cappersSent != 0 )
							{
								//goto the enemy flag stand
								var targetFlag = plan.EnemyFlag;
								// If the enemy flag is off its stand and the unit is within 2.5
								// plus the explosion radius (6.5 for a radius of 4), the capper
								// switches to an aggressive move with no target.
								if( !targetFlag.FlagStand.IsFlagPresent && ( unit.Position - targetFlag.FlagStand.Position ).LengthFast() < 2.5f + owner.Type.EachPlayer.PowerPlantManagement.ExplosionRadius )
									( ( GameEntities.OrderableAI )unit.Intellect ).Order = new GameEntities.AttackAI.AggressiveMoveOrder( ( MapObject )null );
								else if( Orders.GetMoveOrder( unit, targetFlag.FlagStand ) == null )
									( ( GameEntities.OrderableAI )unit.Intellect ).Order = new GameEntities.MoveAI.MoveOrder( targetFlag.FlagStand );

								UserDataBlock.Set( unit, new DeliverOrderRemainingTimeDelegate( () => Methods.ETA( unit, targetFlag.FlagStand.Position, Flag.GrabCapRadius( unit ) ) ) );
							}
							else
							{
								//first capper: escort our carrier or attack the enemy carrier
								bool ordered = false;
								// Only the first carrier with an intellect is used: an own carrier
								// is followed and an enemy one is attacked.
								foreach( var carrier in carriers )
								{
									if( carrier.Intellect == null )
										continue;

									if( carrier.Intellect.Faction == owner.Faction )
									{
										( ( GameEntities.OrderableAI )unit.Intellect ).Order = new GameEntities.MoveAI.MoveOrder( carrier );
										// The lambda reads carrier.Position each time it runs, so
										// the estimate follows the moving carrier and uses no grab
										// radius.
										UserDataBlock.Set( unit, new DeliverOrderRemainingTimeDelegate( () => Methods.ETA( unit, carrier.Position ) ) );
									}
									else
									{
										( ( GameEntities.OrderableAI )unit.Intellect ).Order = new GameEntities.AttackAI.AttackOrder( carrier );
										UserDataBlock.Set( unit, new DeliverOrderRemainingTimeDelegate( () => Methods.ETA( unit, carrier.Position ) ) );
									}
									ordered = true;
									break;
								}

								if( !ordered )
								{
									//no carrier to follow: goto the enemy flag
									var targetFlag = plan.EnemyFlag;
									bool keepOrder = false;
									// The current order to the enemy flag is kept only while that
									// flag is on its stand.
									if( targetFlag.FlagStand.IsFlagPresent && Orders.GetMoveOrder( unit, targetFlag ) != null )
										keepOrder = true;

									if( !keepOrder )
										( ( GameEntities.OrderableAI )unit.Intellect ).Order = new GameEntities.MoveAI.MoveOrder( targetFlag );

									UserDataBlock.Set( unit, new DeliverOrderRemainingTimeDelegate( () => Methods.ETA( unit, targetFlag.FlagStand.Position, Flag.GrabCapRadius( unit ) ) ) );
								}
							}

							// The count runs across all groups, so only the first capper found in
							// any group takes the escort branch.
							cappersSent++;
						}
					}
				}
			}
		}
    }
}
