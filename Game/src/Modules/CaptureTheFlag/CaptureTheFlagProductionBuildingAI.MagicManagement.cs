/*
 * Keeps track of which enemy unit each controlled unit is sent against. Two sources feed this:
 * attack orders, held in magicSpells, and weapon shots, held in attackTargets. Each of these maps
 * has an inverse that lists the attackers per target. The inverse for attack orders is updated
 * step by step in GeneralOrderChangedHandler, and a target's Destroying event drops its entry. The
 * inverse for weapon shots is rebuilt in full by WeaponAttackHandler on every shot. Lazily built
 * caches map the Spells enum to names and entity types.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using GameEntities;

namespace Modules.CaptureTheFlag
{
    public partial class CaptureTheFlagProductionBuildingAI : AI
    {
	    protected partial class ArtificialPlayerClass
	    {
		    //обработка магии
            protected partial class MagicManagementClass
            {
                /// <summary>
                /// Maps each controlled unit to the unit its current attack order targets, while
                /// magicSpellsInv lists every controlled unit ordered against a given target.
                /// </summary>
                Dictionary<Unit, Unit> magicSpells = new Dictionary<Unit, Unit>();
                Dictionary<Unit, List<Unit>> magicSpellsInv = new Dictionary<Unit, List<Unit>>();
                /// <summary>
                /// Maps each controlled unit to the unit its weapon last fired at, while
                /// attackTargetsInv lists the shooters per target.
                /// </summary>
                Dictionary<Unit, Unit> attackTargets = new Dictionary<Unit, Unit>();
                Dictionary<Unit, List<Unit>> attackTargetsInv = new Dictionary<Unit, List<Unit>>();
                CaptureTheFlagProductionBuildingAI main;

                ReadOnlyCollection<string> mySpellNames;
                /// <summary>
                /// Fills the name array once, on the first call, and then indexes it by the enum
                /// value cast to int, so the enum values must run 0..n-1 without gaps; for example,
                /// Spells value 2 yields ((Spells)2).ToString().
                /// </summary>
                string MySpellName(Spells spell)
                {
                    if (mySpellNames == null)
                    {
                        string[] spellNames = new string[typeof(Spells).GetEnumValues().Length];
                        for (int i = 0; i < typeof(Spells).GetEnumValues().Length; i++)
                            spellNames[i] = ((Spells)i).ToString();
                        mySpellNames = Array.AsReadOnly(spellNames);
                    }
                    return mySpellNames[(int)spell];
                }

                Dictionary<EntityType, Spells> spellsByType;
		        /// <summary>
		        /// Builds the lookup once, keyed by the entity type found under each enum name;
		        /// every name must resolve to a distinct, non-null type, because Dictionary.Add
		        /// rejects duplicate or null keys.
		        /// </summary>
		        Spells GetSpellTypeBySpell(Spell spell )
		        {
                    if(spellsByType == null)
                    {
			            spellsByType = new Dictionary<EntityType, Spells>();
                        for(int n = 0; n < typeof(Spells).GetEnumValues().Length; n++)
			            {
                            spellsByType.Add(EntityTypes.Instance.GetByName(((Spells)n).ToString()), (Spells)n );
			            }
                    }

                    Spells spellType;
                    if(spellsByType.TryGetValue(spell.Type, out spellType))
                        return spellType;

				    // -1 signals that the spell's type is not one of the enum's entity types, and
				    // callers must test for it.
				    return (Spells)(-1);
		        }

                /// <summary>
                /// Returns a new list holding the controlled object's spells that are
                /// SpellAddInfluence and currently possible; the list is empty if none qualify.
                /// </summary>
                List<SpellAddInfluence> GetValidSpellAddInfluences()
                {
                    List<SpellAddInfluence> ret = new List<SpellAddInfluence>();
                    foreach( Spell spell in main.ControlledObject.Spells)
                    {
                        if (spell is SpellAddInfluence && spell.IsPossible)
                            ret.Add((SpellAddInfluence)spell);
                    }
                    return ret;
                }

                void GeneralOrderChangedHandler( OrderableAI.GeneralOrder oldOrder, OrderableAI.GeneralOrder.ResultValue oldOrderResultValue, OrderableAI.GeneralOrder currentOrder, Unit controlledObject, OrderableAI orderableAI)
                {
                    MoveAI.MoveOrder oldMoveOrder = oldOrder as MoveAI.MoveOrder;
                    MoveAI.MoveOrder currentMoveOrder = currentOrder as MoveAI.MoveOrder;

                    //Remove old dependence
                    magicSpells.Remove(controlledObject);

			        Unit unitTarget = null;
			        Unit oldTarget = oldMoveOrder != null ? oldMoveOrder.Target as Unit : null;

                    // The check compares exact types, so plain move orders and any subclass of
                    // AttackOrder leave unitTarget null.
                    if (currentMoveOrder != null && currentMoveOrder.GetType() == typeof(AttackAI.AttackOrder))
                        unitTarget = currentMoveOrder.Target as Unit;

                    // When the order keeps the same target, the removal below is skipped and the
                    // unit stays in that target's list.
                    if (oldTarget == unitTarget)
                        oldTarget = null;

			        List<Unit> magicSpellInvComponents = null;

                    Entity.DestroyingDelegate DestroyObjectHandler = null;
                    // When the target is destroyed, this drops its attacker list and unsubscribes
                    // itself.
                    DestroyObjectHandler = delegate( Entity entity )
			        {
                        Unit destroyedUnit = entity as Unit;
                        if (destroyedUnit != null)
                            magicSpellsInv.Remove(destroyedUnit);

                        entity.Destroying -= DestroyObjectHandler;
				    };

                    if (unitTarget != null)
                    {
                        magicSpells.Add( controlledObject, unitTarget );
                        magicSpellsInv.TryGetValue(unitTarget, out magicSpellInvComponents);
                        // The handler subscribes only when the list is first created, giving one
                        // subscription per target.
                        if (magicSpellInvComponents == null)
                        {
                            magicSpellInvComponents = new List<Unit>();
                            magicSpellsInv.Add(unitTarget, magicSpellInvComponents);
                            unitTarget.Destroying += DestroyObjectHandler;
                        }

                        if (!magicSpellInvComponents.Contains(controlledObject))
                            magicSpellInvComponents.Add(controlledObject);
                    }

			        if(oldTarget != null)
			        {
				        if(magicSpellsInv.TryGetValue(oldTarget, out magicSpellInvComponents))
				        {
					        if(magicSpellInvComponents != null)
					        {
						        // If the unit was not listed under its old target, there is
						        // nothing more to undo.
						        if(!magicSpellInvComponents.Remove(controlledObject))
							        return;

                                // Once the last attacker leaves, the target no longer needs to be
                                // watched.
                                if (magicSpellInvComponents.Count == 0)
                                    oldTarget.Destroying -= DestroyObjectHandler;
					        }
				        }
			        }
                }

                void WeaponAttackHandler(MapObject target, Weapon weapon, WeaponType.WeaponMode weaponMode, Unit controlledObject, OrderableAI orderableAI)
                {
                    // Removing and then adding keeps at most one entry per unit, and a non-unit
                    // target simply clears the entry.
                    attackTargets.Remove(controlledObject);

                    Unit targetUnit = target as Unit;
                    // Targets whose LifeMax is zero are never recorded.
                    if (targetUnit != null && weapon != null && weaponMode != null && targetUnit.Type.LifeMax != 0f)
                        attackTargets.Add(controlledObject, targetUnit);

                    // The inverse map is rebuilt from scratch, so, for example, A→T and B→T give
                    // T→[A, B].
                    attackTargetsInv.Clear();

                    foreach (KeyValuePair<Unit, Unit> pair in attackTargets)
                    {
                        List<Unit> attackers;
                        if (!attackTargetsInv.TryGetValue(pair.Value, out attackers))
                        {
                            attackers = new List<Unit>();
                            attackTargetsInv.Add(pair.Value, attackers);
                        }
                        attackers.Add(pair.Key);
                    }
                }
            } //end magic
        }
    }
}
