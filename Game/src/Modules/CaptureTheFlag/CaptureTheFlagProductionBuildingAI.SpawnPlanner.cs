/*
 * Builds a spawn plan for an artificial player, storing each choice on the shared planner so that
 * later calls redo only the steps still unset. It collects the owner's unit-spawning spell
 * indexes, picks the fastest unit not excluded by the flag-stand filters, then a magician able to
 * construct buildings, and removes each pick from the index list. When a builder and at least one
 * other spell remain, it picks the own flag and a random enemy flag, then calls ApplySpawnPlan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.SoundSystem;
using Engine.Renderer;
using Engine.MapSystem;
using Engine.PhysicsSystem;
using Engine.FileSystem;
using Engine.Utils;
using GameCommon;
using GameEntities;
using GameEntities.CollectionEditorType;

namespace Modules.CaptureTheFlag
{
	public partial class CaptureTheFlagProductionBuildingAI : AI
	{
		protected partial class ArtificialPlayerClass
		{
			private partial class SpawnPlanner
			{
				internal sealed partial class EntityHandler
				{
					public void OnEntity(Entity entity)
					{
						OwnerContext context = (OwnerContext)this.context;
						SpawnPlanner planner = context.Planner;

						planner.Owner = context.Owner;

						//collect spells that spawn units
						if (planner.SpellIndexes.Count == 0)
						{
							// A spell is kept only if GetSpellUnitType gives a unit type; if none
							// qualify the list stays empty and this scan repeats on the next call.
							for (int n = 0; n < context.Owner.ControlledObject.Spells.Count; n++)
							{
								if (planner.GetSpellUnitType(n) != null)
									planner.SpellIndexes.Add(n);
							}
						}

						//get the largest ignore filter list of the flag stands
						List<EntityTypeCollectionItem<PropertyIDType>> ignoreFilters =
							new List<EntityTypeCollectionItem<PropertyIDType>>();
						foreach (Flag flag in Flag.Flags)
						{
							if (flag.FlagStand == null)
								continue;

							List<EntityTypeCollectionItem<PropertyIDType>> standFilters =
								flag.FlagStand.Type.IgnoreFlagPropertyIDFilters;
							// Only the single longest list is used, not a union: with stands
							// holding 2 and 3 filters, the 3-entry list is kept and the other is
							// never checked.
							if (ignoreFilters.Count < standFilters.Count)
								ignoreFilters = standFilters;
						}

						//select the fastest unit that is not ignored by the filters
						if (planner.FastestSpellIndex == -1 && planner.SpellIndexes.Count > 0)
						{
							// Starting at zero with a strict comparison means a unit whose max
							// velocity is 0 is never chosen, and on a tie the earlier index wins.
							float maxVelocity = 0;
							for (int n = 0; n < planner.SpellIndexes.Count; n++)
							{
								UnitType unitType = planner.GetSpellUnitType(planner.SpellIndexes[n]);

								bool ignored = false;
								// The break leaves only the inner loop, so the remaining property
								// IDs are still scanned; the result is the same.
								foreach (var propertyID in ((MapObjectExtendedType)unitType).PropertyIDs)
								{
									foreach (var filter in ignoreFilters)
									{
										if (propertyID.EntityType == filter.EntityType)
										{
											ignored = true;
											break;
										}
									}
								}
								if (ignored)
									continue;

								UnitWithBodyMovementType movementType = unitType as UnitWithBodyMovementType;
								if (movementType == null)
									continue;

								if (maxVelocity < movementType.BodyMovementModuleProperties.MaxVelocity)
								{
									maxVelocity = movementType.BodyMovementModuleProperties.MaxVelocity;
									planner.FastestSpellIndex = planner.SpellIndexes[n];
								}
							}
							// If no unit qualified, the index is still -1, nothing is removed, and
							// this block runs again on the next call.
							planner.SpellIndexes.Remove(planner.FastestSpellIndex);
						}

						//select a unit that can construct buildings
						if (planner.FastestSpellIndex != -1 && planner.BuilderSpellIndex == -1 &&
							planner.SpellIndexes.Count > 0)
						{
							for (int n = 0; n < planner.SpellIndexes.Count; n++)
							{
								UnitType unitType = planner.GetSpellUnitType(planner.SpellIndexes[n]);
								if (!(unitType is MagicianUnitType))
									continue;

								bool canBuild = false;
								foreach (var spell in ((MagicianUnitType)unitType).Spells)
								{
									if (spell.EntityType is SpellConstructBuildingType)
									{
										canBuild = true;
										break;
									}
								}
								if (!canBuild)
									continue;

								planner.BuilderSpellIndex = planner.SpellIndexes[n];
								break;
							}
							planner.SpellIndexes.Remove(planner.BuilderSpellIndex);
						}

						// Planning stops until a builder exists and at least one spell is left for
						// the other units.
						if (planner.BuilderSpellIndex == -1)
							return;
						if (planner.SpellIndexes.Count <= 0)
							return;

						//select a random enemy flag
						List<Flag> enemyFlags = new List<Flag>();
						foreach (Flag flag in Flag.Flags)
						{
							// As in the filter loop, a flag without a stand is skipped. With
							// several own flags, the last one wins.
							if (flag.FlagStand == null)
								continue;
							if (flag.FlagStand.Faction != context.Owner.Faction)
								enemyFlags.Add(flag);
							else
								planner.OwnFlag = flag;
						}

						// Otherwise TargetFlag keeps any earlier value, so the check below can
						// still pass with a previous target.
						if (enemyFlags.Count > 0 && planner.OwnFlag != null)
						{
							planner.TargetFlag =
								enemyFlags[World.Instance.Random.Next(enemyFlags.Count)];
						}

						if (planner.TargetFlag == null)
							return;

						ApplySpawnPlan(context.Owner, tickHandler);
					}
				}
			}
		}
	}
}
