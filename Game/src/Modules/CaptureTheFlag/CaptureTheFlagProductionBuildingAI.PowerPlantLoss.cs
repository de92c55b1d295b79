/*
 * Handles the loss of a faction's power plant in the capture-the-flag production AI.
 * OnPowerPlantDestroying raises the destroyed event and hooks tickHandler onto the map's tick.
 * OnTickAfterLoss then stops the owner's spawn spells and sets off an explosion at the owner's
 * flag stand. It also recreates the building in place with a timed invulnerability influence and
 * starts a rebuild timer. When that influence is destroyed, InfluenceDestroying raises the
 * no-more-invulnerable event for the object it was attached to. The spells list, tickHandler and
 * sharedState are fields that the scope keeps across calls.
 */
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities;

namespace Modules.CaptureTheFlag
{
    public partial class CaptureTheFlagProductionBuildingAI : AI
    {
        private partial class Planning
        {
            public partial class PowerPlantFinder
            {
                private sealed partial class PowerPlantSearch
                {
                    private sealed partial class TargetScope
                    {
                        public void OnTickAfterLoss(Entity entity)
                        {
                            EntityScope owner = (EntityScope)entityScope;
                            PowerPlantSearch outer = (PowerPlantSearch)search;

                            // The timer is built first because the explosion scope below needs a
                            // reference to it. It is only subscribed at the end, once
                            // remainingTime has been set.
                            RebuildTimer timer = new RebuildTimer();
                            timer.targetScope = this;
                            timer.entityScope = entityScope;
                            timer.search = search;

                            // Removing tickHandler from the ticking entity makes this a one-shot
                            // handler. Without it, every later tick would recreate the building
                            // again.
                            entity.Tick -= (Entity.TickDelegate)tickHandler;

                            //stop summoning spells
                            List<Spell> spellsToStop = (List<Spell>)spells;
                            // The shared list is cleared and then refilled with only the spawn
                            // spells that still exist. Each of those is collected and then
                            // switched off by setting Exists to false.
                            spellsToStop.Clear();
                            foreach (Spell spell in ((MagicianUnit)owner.entity).Spells)
                            {
                                if (spell is SpellSpawn && spell.Exists)
                                {
                                    spellsToStop.Add(spell);
                                    spell.Exists = false;
                                }
                            }

                            //explosion at the flag stand of the faction
                            Map.GetObjectsDelegate getObjects = null;
                            // The explosion scope carries the same references as the timer, plus
                            // the current flag, for use by OnObjectInExplosion.
                            ExplosionScope flagScope = new ExplosionScope();
                            flagScope.timer = timer;
                            flagScope.targetScope = this;
                            flagScope.entityScope = entityScope;
                            flagScope.search = search;

                            // Flags without a stand, or whose stand belongs to another faction,
                            // are skipped. The break at the end stops the loop after the first
                            // matching flag, so at most one stand explodes.
                            foreach (Flag flag in Flag.Flags)
                            {
                                // This is assigned before the faction check, so if no flag matches
                                // it is left holding the last flag visited.
                                flagScope.flag = flag;

                                if (flag.FlagStand == null || flag.FlagStand.Faction != ((IFactioned)owner.entity).Faction)
                                    continue;

                                CaptureTheFlagProductionBuildingAIType.EachPlayerType.PowerPlantManagementType powerPlantManagement =
                                    ((CaptureTheFlagProductionBuildingAIType)outer.aiType).EachPlayer.PowerPlantManagement;

                                // The visual explosion object is optional and is created only when
                                // the configuration names a type.
                                if (powerPlantManagement.ExplosionMapObjectType != null)
                                {
                                    MapObject explosion = (MapObject)Entities.Instance.Create(powerPlantManagement.ExplosionMapObjectType, Map.Instance);
                                    if (explosion != null)
                                    {
                                        // Both the current and previous position and rotation are
                                        // copied from the stand before PostCreate.
                                        explosion.Position = flag.FlagStand.Position;
                                        explosion.OldPosition = flag.FlagStand.OldPosition;
                                        explosion.Rotation = flag.FlagStand.Rotation;
                                        explosion.OldRotation = flag.FlagStand.OldRotation;
                                        explosion.PostCreate();
                                    }
                                }

                                if (powerPlantManagement.ExplosionRadius > 0f)
                                {
                                    Map map = Map.Instance;
                                    // The query sphere is 2 units larger than the configured
                                    // radius; for example, a radius of 10 queries a sphere of
                                    // radius 12. The delegate is created lazily, only when a query
                                    // is actually made.
                                    Sphere sphere = new Sphere(flag.FlagStand.Position, powerPlantManagement.ExplosionRadius + 2f);
                                    if (getObjects == null)
                                        getObjects = new Map.GetObjectsDelegate(flagScope.OnObjectInExplosion);
                                    map.GetObjects(sphere, getObjects);
                                }

                                break;
                            }

                            //recreate the building
                            PowerPlantFinder finder = (PowerPlantFinder)outer.owner;
                            MapObject building = finder.PowerPlant;

                            // The replacement is created from the lost building's own type and
                            // takes its transform and name below. Only a Unit receives the owner's
                            // faction.
                            MapObject recreated = (MapObject)Entities.Instance.Create(building.Type, Map.Instance);
                            if (recreated is Unit)
                                ((Unit)recreated).Faction = ((IFactioned)owner.entity).Faction;

                            recreated.Position = building.Position;
                            recreated.OldPosition = building.OldPosition;
                            recreated.Rotation = building.Rotation;
                            recreated.OldRotation = building.OldRotation;
                            recreated.Name = building.Name;

                            bool allowEmptyName = recreated.Type.AllowEmptyName;
                            // The type's AllowEmptyName flag is set to true only for the duration
                            // of PostCreate, and the previous value is restored right after.
                            recreated.Type.AllowEmptyName = true;
                            recreated.PostCreate();
                            recreated.Type.AllowEmptyName = allowEmptyName;

                            //invulnerability
                            CaptureTheFlagProductionBuildingAIType.EachPlayerType.PowerPlantManagementType management =
                                ((CaptureTheFlagProductionBuildingAIType)outer.aiType).EachPlayer.PowerPlantManagement;

                            // When the configuration gives no influence type, a type looked up by
                            // a fixed encoded name is used instead.
                            InfluenceType invulnerableInfluenceType = management.InvulnerableInfluenceType;
                            if (invulnerableInfluenceType == null)
                                invulnerableInfluenceType = (InfluenceType)GetInfluenceType(StringCodec.DecodeBase64Text("UABvAHcAZQByAFAAbABhAG4AdABSAGUAYwByAGUAYQB0AGkAbwBuAEkAbgB2AHUAbABuAGUAcgBhAGIAaQBsAGkAdAB5AA=="));

                            // The influence can only be attached to a Dynamic object; a unit is
                            // its owner as well, any other object gets none.
                            if (recreated is Dynamic)
                            {
                                bool influenceAllowEmptyName = invulnerableInfluenceType.AllowEmptyName;
                                invulnerableInfluenceType.AllowEmptyName = true;

                                // The duration covers both phases. For example, a down time of 30
                                // and an invulnerable time of 10 give 40. The unit owner is null
                                // when the recreated object is not a Unit.
                                Influence influence = (Influence)AddInfluence(invulnerableInfluenceType, (Dynamic)recreated,
                                    GetDownTime(management) + GetInvulnerableTime(management), recreated as Unit);

                                invulnerableInfluenceType.AllowEmptyName = influenceAllowEmptyName;

                                if (influence != null)
                                {
                                    // The destroying delegate is created once and kept in
                                    // sharedState, so later losses reuse the same instance.
                                    if (sharedState == null)
                                        sharedState = new Entity.DestroyingDelegate(InfluenceDestroying);
                                    SubscribeDestroying(influence, sharedState);
                                }
                            }

                            // The finder forgets the lost plant, and the outer search's tick
                            // handler is attached to the owner entity again.
                            finder.PowerPlant = null;
                            SubscribeTick(owner.entity, outer.tickHandler);

                            timer.remainingTime = GetDownTime(((CaptureTheFlagProductionBuildingAIType)outer.aiType).EachPlayer.PowerPlantManagement);
                            // A fresh delegate bound to this timer's OnTick replaces any earlier
                            // handler before it is subscribed on the owner.
                            timer.tickHandler = null;
                            timer.tickHandler = new Entity.TickDelegate(timer.OnTick);
                            SubscribeTick(owner.entity, timer.tickHandler);
                        }

                        /// <summary>
                        /// The event is raised only when it has subscribers. The rest of the work
                        /// is deferred to the map's next tick through tickHandler, which
                        /// OnTickAfterLoss unsubscribes again.
                        /// </summary>
                        public void OnPowerPlantDestroying(Entity entity)
                        {
                            if (CaptureTheFlagProductionBuildingAI.PowerPlantDestroyed != null)
                                RaisePowerPlantDestroyed(CaptureTheFlagProductionBuildingAI.PowerPlantDestroyed, (MapObject)entity);

                            SubscribeTick(Map.Instance, tickHandler);
                        }

                        /// <summary>
                        /// This method is static and receives the destroyed influence. GetParent
                        /// supplies the object the influence was attached to, which is passed on as
                        /// the event argument.
                        /// </summary>
                        private static void InfluenceDestroying(Entity entity)
                        {
                            if (CaptureTheFlagProductionBuildingAI.PowerPlantNoMoreInvulnerable != null)
                                RaisePowerPlantNoMoreInvulnerable(CaptureTheFlagProductionBuildingAI.PowerPlantNoMoreInvulnerable, (MapObject)GetParent(entity));
                        }
                    }
                }
            }
        }
    }
}
