/*
 * Tracks which enemy units this faction's units are attacking, keyed by target, and sorts those
 * targets into buckets by their attacker count. OnOrderChange receives order changes for every
 * orderable unit, updates both structures, and sends idle units spawned by this player's
 * production to attack the nearest unit. OnTargetDestroying drops a target's entry and handler,
 * both when the target is destroyed and when it loses its last attacker. OnOwnerDestroying
 * detaches the global CreateEntity and OrderChange handlers. ProductionScheduler's fields hold
 * production counts, timing and the number of unit groups.
 */
using System.Collections.Generic;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities;
using GameEntities.CollectionEditorType;
using Engine.Utils;
using static GameEntities.MoveAI;
using static GameEntities.AttackAI;

namespace Modules.CaptureTheFlag
{
    public partial class CaptureTheFlagProductionBuildingAI : AI
    {
        protected partial class ArtificialPlayerClass
        {
            partial class AttackerTracker
            {
                /// <summary>
                /// Keeps attackersByTarget (target -&gt; attackers) and the count buckets unitsByGroup in step when a
                /// unit of this faction changes order; a target sits in the bucket indexed by its
                /// attacker count.
                /// </summary>
                void OnOrderChange(OrderableAI.GeneralOrder oldOrder, OrderableAI.GeneralOrder.ResultValue result,
                    OrderableAI.GeneralOrder newOrder, Unit unit, OrderableAI intellect)
                {
                    MoveOrder oldMove = oldOrder as MoveOrder;
                    MoveOrder newMove = newOrder as MoveOrder;

                    // Orders of units outside the owner's faction are not tracked.
                    if (intellect.Faction != owner.Faction)
                        return;

                    // The old target comes from any move order, so switching from an attack order
                    // to a plain move still releases it; targets of the owner's own faction are
                    // never counted.
                    Unit oldTarget = oldMove?.Target as Unit;
                    if (oldTarget != null && oldTarget.Intellect != null &&
                        oldTarget.Intellect.Faction == owner.Faction)
                        oldTarget = null;

                    Unit newTarget = null;
                    // Exact type comparison: only an AttackOrder itself, not a subclass, adds the
                    // unit as an attacker.
                    if (newMove?.GetType() == typeof(AttackOrder))
                    {
                        newTarget = newMove.Target as Unit;
                        if (newTarget != null && newTarget.Intellect != null &&
                            newTarget.Intellect.Faction == owner.Faction)
                            newTarget = null;
                    }

                    // Re-issuing an attack on the same target leaves its list as it is, so only
                    // the new side is processed and Contains keeps the unit from being added
                    // twice.
                    if (oldTarget == newTarget)
                        oldTarget = null;

                    bool changed = false;

                    List<Unit> newAttackers = null;
                    if (newTarget != null)
                    {
                        attackersByTarget.TryGetValue(newTarget, out newAttackers);
                        if (newAttackers == null)
                        {
                            newAttackers = new List<Unit>();
                            attackersByTarget.Add(newTarget, newAttackers);
                            // Attached once, when the list is created; OnTargetDestroying detaches
                            // it.
                            newTarget.Destroying += OnTargetDestroying;
                        }
                        if (!newAttackers.Contains(unit))
                        {
                            changed = true;
                            newAttackers.Add(unit);
                        }
                    }

                    List<Unit> oldAttackers = null;
                    if (oldTarget != null)
                    {
                        attackersByTarget.TryGetValue(oldTarget, out oldAttackers);
                        if (oldAttackers != null && oldAttackers.Remove(unit))
                        {
                            changed = true;
                            // With no attackers left the target is unsubscribed and removed from
                            // attackersByTarget just as if it had died.
                            if (oldAttackers.Count == 0)
                                OnTargetDestroying(oldTarget);
                        }
                    }

                    if (changed)
                    {
                        // Each changed target is moved from the bucket it is found in to the
                        // bucket matching its new count, and its side is set to null once moved or
                        // found already in place. Example: a unit moves from A (2 attackers) to B
                        // (1 attacker). At i=1, B leaves bucket 1 for bucket 2. At i=2, A leaves
                        // bucket 2 for bucket 1, and the loop breaks. A target found in no bucket
                        // is not placed.
                        for (int i = 0; i < unitsByGroup.Count; i++)
                        {
                            if (newAttackers != null)
                            {
                                if (newAttackers.Count == i)
                                {
                                    if (unitsByGroup[i].Contains(newTarget))
                                        newAttackers = null;
                                }
                                else if (unitsByGroup[i].Remove(newTarget))
                                {
                                    // Grows the list so the index newAttackers.Count exists, since
                                    // the count may exceed every bucket so far.
                                    while (unitsByGroup.Count <= newAttackers.Count)
                                        unitsByGroup.Add(new List<Unit>());
                                    unitsByGroup[newAttackers.Count].Add(newTarget);
                                    newAttackers = null;
                                }
                            }

                            if (oldAttackers != null)
                            {
                                if (oldAttackers.Count == i)
                                {
                                    if (unitsByGroup[i].Contains(oldTarget))
                                        oldAttackers = null;
                                }
                                else if (unitsByGroup[i].Remove(oldTarget))
                                {
                                    // A target whose count fell to zero still goes to bucket 0,
                                    // although its attackersByTarget entry was already removed
                                    // above.
                                    unitsByGroup[oldAttackers.Count].Add(oldTarget);
                                    oldAttackers = null;
                                }
                            }

                            if (newAttackers == null && oldAttackers == null)
                                break;
                        }
                    }

                    // Continues only when the new order has no target or is not a move order, and
                    // then only for live units spawned by this player's production while the owner
                    // controls an object.
                    if (newMove?.Target != null)
                        return;
                    if (unit.IsSetDeleted)
                        return;
                    if (intellect.IsSetDeleted)
                        return;
                    if (!owner.ArtificialPlayer.Production.UnitTypes.Contains(unit.Type))
                        return;
                    if (owner.ControlledObject == null)
                        return;
                    if (!owner.ArtificialPlayer.Production.SpawnedUnits.Contains(unit))
                        return;

                    AttackNearestUnit(unit);
                }

                void OnTargetDestroying(Entity entity)
                {
                    // Unsubscribes before removal so a destroyed target keeps no handler and no attackersByTarget
                    // entry.
                    entity.Destroying -= OnTargetDestroying;
                    // The cast assumes only Unit instances are subscribed, as in OnOrderChange.
                    attackersByTarget.Remove((Unit)entity);
                }

                void OnOwnerDestroying(Entity entity)
                {
                    // Both are global events, so without this the tracker would keep receiving
                    // callbacks after its owner is gone.
                    Entities.Instance.CreateEntity -= OnUnitCreated;
                    OrderableAI.Global.OrderChange -= OnOrderChange;
                }

                void RemoveFromGroups(Entity entity)
                {
                    // The search stops at the first bucket that held the entity.
                    for (int i = 0; i < unitsByGroup.Count; i++)
                    {
                        if (unitsByGroup[i].Remove((Unit)entity))
                            break;
                    }
                }
            }

            partial class ProductionScheduler
            {
                object owner;
                int[,] producedCounts;
                /// <summary>
                /// Static, so it is computed once from the count of UnitGroupID names and shared by
                /// all schedulers.
                /// </summary>
                static int numberOfGroup = System.Enum.GetNames(typeof(CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.UnitGroupID)).Length;

                float lastProductionTime;
                float[] groupPauseEnds;
            }
        }
    }
}
