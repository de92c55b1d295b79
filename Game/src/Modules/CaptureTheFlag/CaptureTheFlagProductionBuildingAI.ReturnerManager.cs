/*
 * Keeps a set of units assigned to recovering this player's own flag whenever it is not on its
 * stand, re-choosing them at most once per simulated second and holding them between re-choices.
 * When someone carries the flag, units are taken in order of arrival at the bearer and given
 * attack orders until the group's chances of success reach a threshold set by difficulty. When
 * nobody carries it, the single earliest unit to reach it is sent to pick it up. Each chosen unit
 * gets a delegate for its remaining order time, and on every call the chosen units are removed
 * from the group lists passed in.
 */
using System;
using System.Collections.Generic;
using Engine;
using Engine.EntitySystem;
using Engine.Renderer;
using Engine.MathEx;
using Engine.MapSystem;
using GameEntities;

namespace Modules.CaptureTheFlag
{
    /// <summary>
    /// Defines the method of working of any artificial player for any gaming faction
    /// </summary>
    public partial class CaptureTheFlagProductionBuildingAI : AI
    {
        /// <summary>
        /// Descrbes the basic functions of any artificial player
        /// </summary>
        protected partial class ArtificialPlayerClass
        {
            private partial class ReturnerManager
            {
                /// <summary>
                /// Owning AI; its player's own flag and difficulty settings drive every choice.
                /// </summary>
                public CaptureTheFlagProductionBuildingAI ai;
                /// <summary>
                /// Units currently held as returners; kept between calls so they can be withheld
                /// from the groups on calls that do not re-choose.
                /// </summary>
                public List<Unit> returnerAssets;
                /// <summary>
                /// Simulation time after which the returners are chosen again.
                /// </summary>
                public float nextUpdateTime;

                /// <summary>
                /// Updates the units' orders
                /// </summary>
                public void OrderUpdate(List<Unit>[] groups)
                {
                    Flag friendlyFlag = ai.ArtificialPlayer.Production.OwnFlag;
                    // With no flag, or the flag back on its stand, nothing needs recovering, so
                    // all returners are released.
                    if (friendlyFlag == null || friendlyFlag.FlagStand.IsFlagPresent)
                    {
                        returnerAssets.Clear();
                        return;
                    }

                    if (nextUpdateTime < Simulation.TickTime)
                    {
                        // Re-choosing at most once per simulated second; between ticks the earlier
                        // choice stays in force.
                        nextUpdateTime = Simulation.TickTime + 1;
                        // Remembered only for a single returner, so the pick-up branch can tell
                        // whether its carrier is newly chosen.
                        Unit previousReturner = returnerAssets.Count == 1 ? returnerAssets[0] : null;
                        returnerAssets.Clear();

                        // All groups' units are pooled, so a returner may come from any group.
                        List<Unit> candidates = new List<Unit>();
                        foreach (List<Unit> units in groups)
                        {
                            foreach (Unit unit in units)
                            {
                                candidates.Add(unit);
                            }
                        }

                        if (friendlyFlag.Bearer != null)
                        {
                            Unit bearer = friendlyFlag.Bearer;
                            // Nearest-by-time first, so the fewest units are taken before the
                            // threshold is met.
                            Methods.Sort.ByETA(bearer.Position, candidates);
                            foreach (Unit returner in candidates)
                            {
                                // Looks up the stand belonging to the bearer's faction, where the
                                // bearer would take the flag.
                                FlagStand oldFlagStand = null;
                                foreach (Flag flag in Flag.Flags)
                                {
                                    if (flag.FlagStand != null && flag.FlagStand.Faction == bearer.Faction) { oldFlagStand = flag.FlagStand; break; }
                                }
                                // Units carrying a flag themselves are never diverted, and only
                                // attack-capable intellects can take an attack order.
                                if (!Flag.IsBearer(returner) && returner.Intellect is AttackAI)
                                {
                                    // A unit is skipped when it cannot reach and kill the bearer
                                    // before the bearer reaches its stand (e.g. 8 s against 5 s),
                                    // unless the bearer is within 10 of that stand and the stand's
                                    // own flag is missing, so the capture cannot complete yet.
                                    if (!(Methods.ETAPlusTimeToKill(returner, bearer) <= Methods.ETA(bearer, oldFlagStand.Position)))
                                    {
                                        if (!((oldFlagStand.Position - bearer.Position).LengthFast() < 10) || oldFlagStand.IsFlagPresent) { continue; }
                                    }
                                    returnerAssets.Add(returner);
                                    ((OrderableAI)returner.Intellect).Order = new AttackAI.AttackOrder(bearer);

                                    Unit localReturner = returner;
                                    Unit localBearer = bearer;
                                    // Lets other code read how long this unit still needs to reach
                                    // and kill the bearer.
                                    UserDataBlock.Set(localReturner, (DeliverOrderRemainingTimeDelegate)(() => Methods.ETAPlusTimeToKill(localReturner, localBearer)));
                                    // Defaults used when the difficulty is not the
                                    // capture-the-flag difficulty type.
                                    Single cowardice = 1f;
                                    Single minimumChancesOfSuccess = 4.5f;
                                    if (ai.Difficulty is CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.CaptureTheFlagProductionBuildingAIDifficultyType)
                                    {
                                        cowardice = ((CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.CaptureTheFlagProductionBuildingAIDifficultyType)ai.Difficulty).ReturnerManagement.Cowardice;
                                        minimumChancesOfSuccess = ((CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.CaptureTheFlagProductionBuildingAIDifficultyType)ai.Difficulty).ReturnerManagement.MinimumChancesOfSuccess;
                                    }
                                    // Measured over all returners so far, so adding stops once the
                                    // group as a whole is judged strong enough.
                                    if (Methods.ChancesOfSuccess(returnerAssets, bearer, cowardice) >= minimumChancesOfSuccess) { break; }
                                }
                            }
                        }
                        else
                        {
                            // Only one unit is sent to pick up a dropped flag.
                            Unit earliestCarrier = Methods.GetEarliestAt(friendlyFlag, candidates);
                            if (earliestCarrier != null)
                            {
                                returnerAssets.Add(earliestCarrier);
                                ((OrderableAI)earliestCarrier.Intellect).Order = new MoveAI.MoveOrder(friendlyFlag);
                                // Remaining time is the travel time until the unit is within grab
                                // radius of the flag.
                                UserDataBlock.Set(earliestCarrier, (DeliverOrderRemainingTimeDelegate)(() => Methods.ETA(earliestCarrier, friendlyFlag.Position, Flag.GrabCapRadius(earliestCarrier))));
                                // The event is raised only when the carrier differs from the last
                                // single returner, not on every re-choice.
                                if (earliestCarrier != previousReturner && earliestCarrier.Intellect != null && TriesToReturn != null)
                                {
                                    TriesToReturn(earliestCarrier);
                                }
                            }
                        }
                    }

                    // This runs on every call, not only on re-evaluation ticks, so the units held
                    // as returners are taken out of every list of groups each time and are
                    // never handed to other tasks.
                    foreach (Unit asset in returnerAssets)
                    {
                        foreach (List<Unit> units in groups)
                        {
                            units.Remove(asset);
                        }
                    }
                }
            }
        }
    }
}
