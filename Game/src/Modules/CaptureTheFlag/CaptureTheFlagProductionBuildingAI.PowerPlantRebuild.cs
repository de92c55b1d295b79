/*
 * Handles what follows from a power plant's loss and rebuild, and shares spells between magician
 * units. TargetScope's static helpers cast loosely typed arguments to engine types to look up
 * influence types, read power plant management timings, subscribe entity events and invoke
 * delegates. ExplosionScope decides which objects caught in an explosion near a flag stand are
 * killed. RebuildTimer counts down on an entity's Tick and, once the time is up, turns the stored
 * spells back on and raises PowerPlantRebuilt. BuildingSpellScope copies spells from a newly
 * constructed magician unit to a target magician unit and removes or replaces them when they are
 * destroyed. It keeps a spell-to-index map in the owning BuildingSpellSharing.
 */
namespace Modules.CaptureTheFlag
{
	public partial class CaptureTheFlagProductionBuildingAI : GameEntities.AI 
	{
		private partial class Planning 
		{
			public partial class PowerPlantFinder 
			{
				private sealed partial class PowerPlantSearch 
				{
					private sealed partial class TargetScope 
					{
						/// <summary>
						/// Casts name to String and asks InvulnerableInfluence.GetStaticType for
						/// the matching influence type; an argument that is not a string throws
						/// InvalidCastException.
						/// </summary>
						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static object GetInfluenceType (
							object name)
						{
							return GameEntities.InvulnerableInfluence.GetStaticType (
								(System.String)name);
						}

						/// <summary>
						/// Reads DownTime from a PowerPlantManagementType; any other argument type
						/// makes the cast throw.
						/// </summary>
						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static System.Single GetDownTime (
							object management)
						{
							return ((
								CaptureTheFlagProductionBuildingAIType.
								EachPlayerType.PowerPlantManagementType)management).DownTime;
						}

						/// <summary>
						/// Reads InvulnerableTime from the same management settings that
						/// GetDownTime reads.
						/// </summary>
						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static System.Single GetInvulnerableTime (
							object management)
						{
							return ((
								CaptureTheFlagProductionBuildingAIType.
								EachPlayerType.PowerPlantManagementType)management).InvulnerableTime;
						}

						/// <summary>
						/// Casts each argument to the type Influence.Add expects and passes time
						/// through unchanged; the result comes back typed as object.
						/// </summary>
						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static object AddInfluence (
							object type,
							object dynamic,
							System.Single time,
							object owner)
						{
							return GameEntities.Influence.Add (
								(GameEntities.InfluenceType)type,
								(GameEntities.Dynamic)dynamic,
								time,
								(GameEntities.Unit)owner);
						}

						/// <summary>
						/// handler must be a DestroyingDelegate, otherwise the cast throws before
						/// anything is subscribed.
						/// </summary>
						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static void SubscribeDestroying (
							object entity,
							object handler)
						{
							((Engine.EntitySystem.Entity)entity).Destroying +=
								(Engine.EntitySystem.Entity.DestroyingDelegate)handler;
						}

						/// <summary>
						/// RebuildTimer.OnTick removes the delegate held in its tickHandler field,
						/// so that field must hold this delegate or an equal one, or the countdown
						/// keeps being ticked.
						/// </summary>
						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static void SubscribeTick (
							object entity,
							object handler)
						{
							((Engine.EntitySystem.Entity)entity).Tick +=
								(Engine.EntitySystem.Entity.TickDelegate)handler;
						}

						/// <summary>
						/// Reads no state and returns a constant; AlwaysFalse below is its
						/// counterpart.
						/// </summary>
						internal static System.Boolean AlwaysTrue ()
						{
							return true;
						}

						internal static System.Boolean AlwaysFalse ()
						{
							return false;
						}

						/// <summary>
						/// The handler is invoked with no null check, so the caller must pass a
						/// non-null delegate; RebuildTimer.OnTick makes that check for its own
						/// event.
						/// </summary>
						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static void RaisePowerPlantDestroyed (
							object handler,
							object powerPlant)
						{
							((PowerPlantDestroyedDelegate)handler).Invoke ((Engine.MapSystem.MapObject)powerPlant);
						}

						/// <summary>
						/// Returns the entity's Parent typed as object so callers can cast it as
						/// needed.
						/// </summary>
						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static object GetParent (
							object entity)
						{
							return ((Engine.EntitySystem.Entity)entity).Parent;
						}

						/// <summary>
						/// Like RaisePowerPlantDestroyed, this invokes the handler directly, so
						/// handler must not be null.
						/// </summary>
						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static void RaisePowerPlantNoMoreInvulnerable (
							object handler,
							object powerPlant)
						{
							((
								CaptureTheFlagProductionBuildingAI.
								PowerPlantNoMoreInvulnerableDelegate)handler).Invoke (
								(Engine.MapSystem.MapObject)powerPlant);
						}

						/// <summary>
						/// Holds the state that OnObjectInExplosion reads: flag, search and
						/// entityScope. These must be set to a Flag, a PowerPlantSearch and an
						/// EntityScope before the handler runs, or its casts throw.
						/// </summary>
						private sealed class ExplosionScope 
						{
							public System.Object timer;
							public System.Object targetScope;
							public System.Object entityScope;
							public System.Object search;
							public System.Object flag;

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							public ExplosionScope ()
							{
							}

							static ExplosionScope ()
							{
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							public void OnObjectInExplosion (
								Engine.MapSystem.MapObject mapObject)
							{
								// The offset runs from the flag's stand to the object, so the
								// radius test measures distance from the stand, not from the
								// object that exploded.
								Engine.MathEx.Vec3 offset = Subtract (
									GetPosition (mapObject),
									GetPosition (((Flag)this.flag).FlagStand));
								// The radius comes from the search's aiType through EachPlayer and
								// PowerPlantManagement. The test is inclusive: with a radius of
								// 10, an object at distance 10 goes on to be checked and one at
								// 10.5 returns.
								if (!(offset.LengthFast () <=
										GetExplosionRadius (GetPowerPlantManagement (
										GetEachPlayer (((PowerPlantSearch)this.search).aiType)))))
								{
									return;
								}

								// Only Dynamic objects can be killed through Die; other map
								// objects are left alone.
								GameEntities.Dynamic dynamic = mapObject as GameEntities.Dynamic;
								if (dynamic == null)
								{
									return;
								}
								// Objects whose type has a LifeMax of exactly zero are skipped.
								if (GetLifeMax (GetDynamicType (dynamic)) == (System.Single)0)
								{
									return;
								}
								// The activity value is compared as an integer, so only values
								// above 1 go on to be killed.
								if ((System.Int32)GetActivity (mapObject) <= 1)
								{
									return;
								}

								// The entity held by entityScope is passed to Die as the killer.
								Kill (dynamic,
									(Engine.MapSystem.MapObject)(
									(PowerPlantSearch.EntityScope)this.entityScope)
										.entity);
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static Engine.MathEx.Vec3 GetPosition (
								System.Object mapObject)
							{
								return ((Engine.MapSystem.MapObject)mapObject).Position;
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static Engine.MathEx.Vec3 Subtract (
								Engine.MathEx.Vec3 left,
								Engine.MathEx.Vec3 right)
							{
								return left - right;
							}

							/// <summary>
							/// GetEachPlayer, GetPowerPlantManagement and GetExplosionRadius are
							/// chained in OnObjectInExplosion to reach the radius from the AI type.
							/// </summary>
							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static System.Object GetEachPlayer (
								System.Object type)
							{
								return ((CaptureTheFlagProductionBuildingAIType)type).EachPlayer;
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static System.Object GetPowerPlantManagement (
								System.Object eachPlayer)
							{
								return ((CaptureTheFlagProductionBuildingAIType.EachPlayerType)eachPlayer).
									PowerPlantManagement;
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static System.Single GetExplosionRadius (
								System.Object management)
							{
								return ((
									CaptureTheFlagProductionBuildingAIType.
									EachPlayerType.PowerPlantManagementType)management).ExplosionRadius;
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static System.Object GetDynamicType (
								System.Object dynamic)
							{
								return ((GameEntities.Dynamic)dynamic).Type;
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static System.Single GetLifeMax (
								System.Object dynamicType)
							{
								return ((GameEntities.DynamicType)dynamicType).LifeMax;
							}

							/// <summary>
							/// Forwards to RemoteAccess.GetActivity; OnObjectInExplosion reads the
							/// result only as an integer.
							/// </summary>
							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static GameEntities.RemoteAccess.Activity GetActivity (
								System.Object mapObject)
							{
								return GameEntities.RemoteAccess.GetActivity ((Engine.MapSystem.MapObject)mapObject);
							}

							/// <summary>
							/// Casts both arguments and calls Die on the victim with the killer as
							/// a MapObject.
							/// </summary>
							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static void Kill (
								System.Object dynamic,
								System.Object killer)
							{
								((GameEntities.Dynamic)dynamic).Die (
									(Engine.MapSystem.MapObject)killer);
							}
						}

						/// <summary>
						/// Countdown state for one rebuild. remainingTime must be set to the wait
						/// before the first tick, and tickHandler must hold the delegate subscribed
						/// to Tick so OnTick can unsubscribe itself.
						/// </summary>
						private sealed class RebuildTimer 
						{
							public System.Object targetScope;
							public System.Object entityScope;
							public System.Object search;
							public System.Single remainingTime;
							public System.Object tickHandler;

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							public RebuildTimer ()
							{
							}

							static RebuildTimer ()
							{
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							public void OnTick (
								Engine.EntitySystem.Entity entity)
							{
								// Each tick subtracts the engine's TickDelta; with remainingTime
								// 1.0 and a delta of 0.25, the fourth tick brings it to 0 and the
								// rebuild runs.
								this.remainingTime -= GetTickDelta ();
								// While time is still positive nothing else happens on this tick.
								if (!(this.remainingTime <= (System.Single)0))
								{
									return;
								}

								// Unsubscribing first makes the rebuild run only once. Resetting
								// to zero discards any overshoot, such as -0.1 left by a large
								// final delta.
								RemoveTickHandler (entity, this.tickHandler);
								this.remainingTime = (System.Single)0;

								// The spells list is read from the TargetScope shared through
								// targetScope; each spell is turned back on by setting Exists to
								// true.
								System.Collections.Generic.List<GameEntities.Spell> spells =
									(System.Collections.Generic.List<GameEntities.Spell>)
									((TargetScope)this.targetScope).spells;
								foreach (GameEntities.Spell spell in spells)
								{
									SetExists (spell, true);
								}
								// Clearing the list stops a later timer from turning the same
								// spells on again.
								ClearSpells (spells);

								// With no subscribers the spells are still restored; only the
								// notification is skipped.
								if (CaptureTheFlagProductionBuildingAI.PowerPlantRebuilt == null)
								{
									return;
								}
								// The event receives the PowerPlant of the PowerPlantFinder that
								// owns this search.
								RaiseRebuilt (
									CaptureTheFlagProductionBuildingAI.PowerPlantRebuilt,
									((PowerPlantFinder)
									((PowerPlantSearch)this.search).owner).
										PowerPlant);
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static System.Single GetTickDelta ()
							{
								// TickDelta is a static engine value, the same for every entity.
								return Engine.EntitySystem.Entity.TickDelta;
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static void RemoveTickHandler (
								System.Object entity,
								System.Object handler)
							{
								((Engine.EntitySystem.Entity)entity).Tick -=
									(Engine.EntitySystem.Entity.TickDelegate)handler;
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static void SetExists (
								System.Object spell,
								System.Boolean exists)
							{
								((GameEntities.Spell)spell).Exists = exists;
							}

							/// <summary>
							/// The cast does not copy, so this empties the same list instance that
							/// TargetScope holds.
							/// </summary>
							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static void ClearSpells (
								System.Object spells)
							{
								((System.Collections.Generic.List<GameEntities.Spell>)spells)
									.Clear ();
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static void RaiseRebuilt (
								System.Object handler,
								System.Object powerPlant)
							{
								((PowerPlantRebuiltDelegate)handler).Invoke (
									(Engine.MapSystem.MapObject)powerPlant);
							}
						}
					}
				}
			}

			private partial class BuildingSpellSharing 
			{
				private const System.Int32 VRcJIsOtl = 2;
				/// <summary>
				/// Maps each shared spell to its index in the source unit's Spells list.
				/// BuildingSpellScope reads it through owner, and OnSpellDestroying uses the stored
				/// index to choose between removing and replacing.
				/// </summary>
				private System.Object spellIndices;

				static BuildingSpellSharing ()
				{
				}

				internal static System.Boolean AlwaysTrue ()
				{
					return true;
				}

				internal static System.Boolean AlwaysFalse ()
				{
					return false;
				}

				internal sealed partial class BuildingSpellScope 
				{
					/// <summary>
					/// target is the magician that receives spells, faction filters which builders
					/// count, and owner is the BuildingSpellSharing that holds spellIndices.
					/// </summary>
					public System.Object target;
					public System.Object faction;
					public System.Object buildingConstructedHandler;
					public System.Object owner;

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					public BuildingSpellScope ()
					{
					}

					static BuildingSpellScope ()
					{
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					public void OnBuildingConstructed (
						Engine.MapSystem.MapObject mapObject,
						GameEntities.Unit unit)
					{
						// The destroying delegate is created at most once per call and shared by
						// every spell hooked in this call.
						Engine.EntitySystem.Entity.DestroyingDelegate destroyingHandler = null;

						// Only units whose intellect belongs to the expected faction share spells;
						// any other faction, or a unit without an intellect, is ignored.
						if (GetIntellect (unit) == null || GetFaction (GetIntellect (unit)) != this.faction)
						{
							return;
						}
						// Both the constructed object and the stored target must be MagicianUnits;
						// otherwise nothing is shared.
						GameEntities.MagicianUnit source = mapObject as GameEntities.MagicianUnit;
						if (source == null)
						{
							return;
						}
						GameEntities.MagicianUnit target = this.target as GameEntities.MagicianUnit;
						if (target == null)
						{
							return;
						}

						System.Collections.Generic.Dictionary<GameEntities.Spell, System.Int32> spellIndices =
							(System.Collections.Generic.Dictionary<GameEntities.Spell, System.Int32>)
							((BuildingSpellSharing)this.owner).spellIndices;

						System.Boolean matchFound = false;
						// Only spells whose Exists is true are shared; disabled ones are skipped
						// without being recorded.
						for (System.Int32 index = 0; index < GetSpellCount (source.Spells); index++)
						{
							GameEntities.Spell spell = source.Spells[index];
							if (!GetSpellExists (spell))
							{
								continue;
							}

							// Dictionary.Add rejects a key that is already present, so each spell
							// can be recorded only once.
							spellIndices.Add (spell, index);
							// The spell's remaining recovery is reset to its type's full
							// RecoveryTime.
							SetSpellRecoveryTimeRemaining (spell, GetSpellTypeRecoveryTime (GetSpellType (spell)));
							if (destroyingHandler == null)
							{
								destroyingHandler = new Engine.EntitySystem.Entity.DestroyingDelegate (
									this.OnSpellDestroying);
							}
							AddDestroyingHandler (spell, destroyingHandler);

							// If the target already has a spell of this type, that spell is turned
							// back on when needed, and the source spell is not added.
							System.Boolean noMatch = true;
							foreach (GameEntities.Spell existing in target.Spells)
							{
								if (GetSpellType (existing) != GetSpellType (spell))
								{
									continue;
								}
								matchFound = true;
								noMatch = false;
								if (!GetSpellExists (existing))
								{
									SetSpellExists (existing, true);
								}
								break;
							}

							if (!noMatch)
							{
								continue;
							}
							// matchFound carries over from earlier spells. For source spells
							// [A,B,C] where A matched, C at index 2 is still added; if none
							// matched, C is skipped while A and B are added.
							if (index >= 2 && !matchFound)
							{
								continue;
							}
							// The source's own spell instance is added, so both units hold the
							// same object.
							target.Spells.Add (spell);
						}
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					public void OnOwnerDestroying (
						Engine.EntitySystem.Entity entity)
					{
						// Forwards the destroyed entity's notification for the object held in
						// buildingConstructedHandler.
						RemoveBuildingConstructedHandler (this.buildingConstructedHandler);
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					public void OnSpellDestroying (
						Engine.EntitySystem.Entity entity)
					{
						// The delegate is attached only to spells at AddDestroyingHandler, so
						// entity is always a Spell here.
						GameEntities.Spell spell = (GameEntities.Spell)entity;
						GameEntities.MagicianUnit target = (GameEntities.MagicianUnit)this.target;
						System.Collections.Generic.Dictionary<GameEntities.Spell, System.Int32> spellIndices =
							(System.Collections.Generic.Dictionary<GameEntities.Spell, System.Int32>)
							((BuildingSpellSharing)this.owner).spellIndices;
						System.Collections.IEnumerator entries;

						// TryGetValue leaves 0 for an unrecorded spell, which sends it down the
						// replacement path below.
						System.Int32 storedIndex = 0;
						spellIndices.TryGetValue (spell, out storedIndex);
						spellIndices.Remove (spell);

						// The spell has already been removed from the map, so only the other
						// recorded spells of its type are counted.
						if (storedIndex >= 2)
						{
							System.Int32 sameTypeCount = 0;
							entries = (System.Collections.IEnumerator)spellIndices.GetEnumerator ();
							while (MoveEnumeratorNext (entries))
							{
								System.Collections.Generic.KeyValuePair<GameEntities.Spell, System.Int32> entry =
									(System.Collections.Generic.KeyValuePair<GameEntities.Spell, System.Int32>)
									GetEnumeratorCurrent (entries);
								if (GetSpellType (entry.Key) == GetSpellType (spell))
								{
									sameTypeCount++;
								}
							}

							// Example: spells of type T recorded at indices 2 and 3; destroying
							// one leaves a count of 1, so every T spell is removed from the
							// target.
							if (sameTypeCount <= 1)
							{
								for (System.Int32 index = 0; index < GetSpellCount (target.Spells); index++)
								{
									if (GetSpellType (target.Spells[index]) == GetSpellType (spell))
									{
										RemoveSpellAt (target.Spells, index);
										// Stepping back after RemoveAt makes the loop check the
										// element that moved into the freed slot.
										index--;
									}
								}
								return;
							}
						}

						// A spell not in the target's list needs no replacement.
						System.Int32 position = target.Spells.IndexOf (spell);
						if (position == -1)
						{
							return;
						}

						entries = (System.Collections.IEnumerator)spellIndices.GetEnumerator ();
						while (MoveEnumeratorNext (entries))
						{
							GameEntities.Spell replacement =
								((System.Collections.Generic.KeyValuePair<GameEntities.Spell, System.Int32>)
								GetEnumeratorCurrent (entries)).Key;
							// The first remaining recorded spell whose type is the destroyed
							// entity's type becomes the replacement; any cooldown still running
							// carries over to it.
							if (GetSpellType (replacement) != GetEntityType (entity))
							{
								continue;
							}
							if (GetSpellRecoveryTimeRemaining (spell) > (System.Single)0)
							{
								SetSpellRecoveryTimeRemaining (replacement, GetSpellRecoveryTimeRemaining (spell));
							}
							// Inserting before removing keeps the slot: the destroyed spell moves
							// to position+1 and the Remove below drops it, leaving the replacement
							// at the old position.
							target.Spells.Insert (position, replacement);
							break;
						}
						// If no replacement was found, the spell is simply removed.
						target.Spells.Remove (spell);
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static System.Object GetIntellect (
						System.Object unit)
					{
						return ((GameEntities.Unit)unit).Intellect;
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static System.Object GetFaction (
						System.Object intellect)
					{
						// The faction is compared with != on object operands, which compares
						// references, so only the exact faction instance stored in this scope
						// passes.
						return ((GameEntities.Intellect)intellect).Faction;
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static System.Boolean GetSpellExists (
						System.Object spell)
					{
						return ((GameEntities.Spell)spell).Exists;
					}

					/// <summary>
					/// Types are compared as objects throughout, so two spells match only when they
					/// share the same type instance.
					/// </summary>
					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static System.Object GetSpellType (
						System.Object spell)
					{
						return ((GameEntities.Spell)spell).Type;
					}
				}
			}
		}
	}
}
