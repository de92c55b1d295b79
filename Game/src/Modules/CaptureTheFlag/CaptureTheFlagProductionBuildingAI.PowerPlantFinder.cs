/*
 * Finds, for a ticking entity, the closest object on the map that carries the configured
 * power-plant property, and keeps a shared static list of tracked power plants that drops each one
 * when it is destroyed. PowerPlantSearch.OnTick scans the map's children, filters them by property
 * ID and faction, and stores each better match through the PowerPlant property. That property's
 * setter adds the object to powerPlantsList and hooks its Destroying event. Once a match is found,
 * the search unhooks its tick handler and ties a TargetScope to the plant's destruction. A
 * separate handler lowers per-type building counts as buildings are destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.Utils;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	public partial class CaptureTheFlagProductionBuildingAI : AI
	{
		private partial class Planning
		{
			private partial class TypeCounter
			{
				private sealed partial class CounterScope
				{
					private sealed partial class CountReleaseHandler
					{
						/// <summary>
						/// Lowers the stored count for this handler's building type by one when the
						/// watched entity is destroyed. The entry is removed and re-added rather
						/// than updated in place. A count of 1 or less, or no entry at all, leaves
						/// the type absent instead of at zero. For example, 3 becomes 2, and 1
						/// removes the key.
						/// </summary>
						[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						public void OnEntityDestroying(Engine.EntitySystem.Entity entity)
						{
							Dictionary<Engine.MapSystem.MapObjectType, int> counts = owner.typeCounter.buildingCounts;
							Engine.MapSystem.MapObjectType type = (Engine.MapSystem.MapObjectType)typeHolder.type;

							// TryGetValue writes 0 into count when the type has no entry, so the
							// check below then returns with the dictionary unchanged.
							counts.TryGetValue(type, out count);
							counts.Remove(type);
							if (count <= 1)
								return;

							count = count - 1;
							counts.Add(type, count);
						}
					}

					/// <summary>
					/// Holds the building type as a plain object; OnEntityDestroying casts it back
					/// to MapObjectType.
					/// </summary>
					private sealed class TypeScope
					{
						public object type;
					}
				}
			}

			public partial class PowerPlantFinder
			{
				/// <summary>
				/// The most recent match from the search, or null while a search is running or when
				/// none was found.
				/// </summary>
				private object powerPlant;
				/// <summary>
				/// One delegate instance shared by every finder, created lazily and reused so that
				/// each plant is hooked with the same handler.
				/// </summary>
				private static Engine.EntitySystem.Entity.DestroyingDelegate powerPlantDestroyingHandler;

				private Engine.MapSystem.MapObject PowerPlant
				{
					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					get
					{
						return (Engine.MapSystem.MapObject)powerPlant;
					}
					// Storing null only clears the field. A non-null plant is registered once: the
					// Contains check stops the Destroying handler being attached twice for a plant
					// already in the list.
					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					set
					{
						powerPlant = value;
						if (powerPlant == null)
							return;
						if (CaptureTheFlagProductionBuildingAI.powerPlantsList.Contains((Engine.MapSystem.MapObject)powerPlant))
							return;

						object target = powerPlant;
						if (powerPlantDestroyingHandler == null)
							powerPlantDestroyingHandler = new Engine.EntitySystem.Entity.DestroyingDelegate(OnTrackedPowerPlantDestroying);
						SubscribeDestroying(target, powerPlantDestroyingHandler);
						CaptureTheFlagProductionBuildingAI.powerPlantsList.Add((Engine.MapSystem.MapObject)powerPlant);
					}
				}

				/// <summary>
				/// Removes a destroyed plant from the shared list, so the list keeps no destroyed
				/// objects that the setter registered.
				/// </summary>
				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				private static void OnTrackedPowerPlantDestroying(Engine.EntitySystem.Entity entity)
				{
					CaptureTheFlagProductionBuildingAI.powerPlantsList.Remove((Engine.MapSystem.MapObject)entity);
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				internal static void SubscribeDestroying(object entity, object handler)
				{
					((Engine.EntitySystem.Entity)entity).Destroying += (Engine.EntitySystem.Entity.DestroyingDelegate)handler;
				}

				private sealed partial class PowerPlantSearch
				{
					public object aiType;
					public object tickHandler;
					public object owner;

					/// <summary>
					/// Runs on each tick of the searching entity until a power plant is found. Each
					/// call starts from null and rescans the whole map.
					/// </summary>
					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					public void OnTick(Engine.EntitySystem.Entity entity)
					{
						float bestDistance;
						float distance;
						Engine.MathEx.Vec3 offset;

						EntityScope entityScope = new EntityScope();
						entityScope.entity = entity;

						PowerPlantFinder finder = (PowerPlantFinder)owner;
						finder.PowerPlant = null;

						// With no power-plant property ID configured for players, the search
						// leaves PowerPlant null and stays subscribed for the next tick.
						if (GetPowerPlantPropertyID(GetPowerPlantManagement(GetEachPlayer(aiType))) == null)
							return;

						bestDistance = float.PositiveInfinity;

						foreach (Engine.EntitySystem.Entity child in ((Engine.EntitySystem.Entity)GetMap()).Children)
						{
							if (!(child is GameEntities.MapObjectExtended))
								continue;

							// An object matches once for each PropertyIDs entry equal to the
							// configured ID. Repeated entries only repeat the same distance check.
							foreach (GameEntities.CollectionEditorType.EntityTypeCollectionItem<GameEntities.PropertyIDType> item in
								((GameEntities.MapObjectExtendedType)GetObjectType((GameEntities.MapObjectExtended)child)).PropertyIDs)
							{
								if ((object)item.EntityType != GetPowerPlantPropertyID(GetPowerPlantManagement(GetEachPlayer(aiType))))
									continue;

								// Units count only if they have an intellect and share the
								// searching entity's faction. Other objects skip both checks.
								if (child is GameEntities.Unit)
								{
									if (GetIntellect((GameEntities.Unit)child) == null)
										continue;
									if (GetFaction((GameEntities.IFactioned)child) != GetFaction(entityScope.entity))
										continue;
								}

								offset = Subtract(GetPosition((Engine.MapSystem.MapObject)entityScope.entity), GetPosition((Engine.MapSystem.MapObject)child));
								distance = offset.LengthFast();
								// Non-units get a 1000-unit penalty, so a suitable unit is
								// preferred unless it is far away. A unit at 1200 beats a building
								// at 300 (1300), but loses to a building at 100 (1100).
								if (!(child is GameEntities.Unit))
									distance += 1000f;

								// The comparison is strict, so on a tie the object found first is
								// kept. Every improved candidate passes through the setter, which
								// adds it to powerPlantsList.
								if (!(bestDistance > distance))
									continue;

								bestDistance = distance;
								finder.PowerPlant = (Engine.MapSystem.MapObject)child;
							}
						}

						// With no match, the tick handler stays hooked, so the search repeats next
						// tick.
						if ((object)finder.PowerPlant == null)
							return;

						TargetScope targetScope = new TargetScope();
						targetScope.entityScope = entityScope;
						targetScope.search = this;
						// Stops further searching once a plant is chosen. The plant's Destroying
						// event then drives the TargetScope.
						UnsubscribeTick(entityScope.entity, tickHandler);
						targetScope.spells = new List<GameEntities.Spell>();
						targetScope.tickHandler = new Engine.EntitySystem.Entity.TickDelegate(targetScope.OnTickAfterLoss);
						AddDestroyingHandler(finder.PowerPlant, new Engine.EntitySystem.Entity.DestroyingDelegate(targetScope.OnPowerPlantDestroying));
					}

					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static object GetEachPlayer(object aiType)
					{
						return ((CaptureTheFlagProductionBuildingAIType)aiType).EachPlayer;
					}

					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static object GetPowerPlantManagement(object eachPlayer)
					{
						return ((CaptureTheFlagProductionBuildingAIType.EachPlayerType)eachPlayer).PowerPlantManagement;
					}

					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static object GetPowerPlantPropertyID(object powerPlantManagement)
					{
						return ((CaptureTheFlagProductionBuildingAIType.EachPlayerType.PowerPlantManagementType)powerPlantManagement).PowerPlantPropertyID;
					}

					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static object GetMap()
					{
						return Engine.MapSystem.Map.Instance;
					}

					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static object GetObjectType(object mapObject)
					{
						return ((GameEntities.MapObjectExtended)mapObject).Type;
					}

					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static object GetIntellect(object unit)
					{
						return ((GameEntities.Unit)unit).Intellect;
					}

					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static object GetFaction(object factioned)
					{
						return ((GameEntities.IFactioned)factioned).Faction;
					}

					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static Engine.MathEx.Vec3 GetPosition(object mapObject)
					{
						return ((Engine.MapSystem.MapObject)mapObject).Position;
					}

					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static Engine.MathEx.Vec3 Subtract(Engine.MathEx.Vec3 left, Engine.MathEx.Vec3 right)
					{
						return left - right;
					}

					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static void UnsubscribeTick(object entity, object handler)
					{
						((Engine.EntitySystem.Entity)entity).Tick -= (Engine.EntitySystem.Entity.TickDelegate)handler;
					}

					[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static void AddDestroyingHandler(object entity, object handler)
					{
						((Engine.EntitySystem.Entity)entity).Destroying += (Engine.EntitySystem.Entity.DestroyingDelegate)handler;
					}

					/// <summary>
					/// Wraps the ticking entity so that OnTick and the TargetScope share one
					/// reference to it.
					/// </summary>
					private sealed class EntityScope
					{
						public object entity;
					}

					private sealed partial class TargetScope
					{
						/// <summary>
						/// These fields link back to the entity scope and the search that created
						/// this scope. The tick handler and spell list are created fresh for each
						/// found plant.
						/// </summary>
						public object entityScope;
						public object search;
						public object tickHandler;
						public object spells;
						private static object sharedState;
					}
				}
			}
		}
	}
}
