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
						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static object NZc967QbJ (
							object @as)
						{
							return GameEntities.InvulnerableInfluence.GetStaticType (
								(System.String)@as);
						}

						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static System.Single FdypNEUm0 (
							object @as)
						{
							return ((
								CaptureTheFlagProductionBuildingAIType.
								EachPlayerType.PowerPlantManagementType)@as).DownTime;
						}

						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static System.Single CEj4CPtwY (
							object @as)
						{
							return ((
								CaptureTheFlagProductionBuildingAIType.
								EachPlayerType.PowerPlantManagementType)@as).InvulnerableTime;
						}

						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static object SgRCdsQQN (
							object @as,
							object by,
							System.Single @do,
							object @if)
						{
							return GameEntities.Influence.Add (
								(GameEntities.InfluenceType)@as,
								(GameEntities.Dynamic)by,
								@do,
								(GameEntities.Unit)@if);
						}

						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static void MnDaJqn19 (
							object @as,
							object by)
						{
							((Engine.EntitySystem.Entity)@as).Destroying +=
								(Engine.EntitySystem.Entity.DestroyingDelegate)by;
						}

						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static void qyGePeheN (
							object @as,
							object by)
						{
							((Engine.EntitySystem.Entity)@as).Tick +=
								(Engine.EntitySystem.Entity.TickDelegate)by;
						}

						internal static System.Boolean gBFKw70xK ()
						{
							return true;
						}

						internal static System.Boolean vW9k8SYcB ()
						{
							return false;
						}

						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static void Q2Tfn98FE (
							object @as,
							object by)
						{
							((PowerPlantDestroyedDelegate)@as).Invoke ((Engine.MapSystem.MapObject)by);
						}

						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static object x5eoZm1Pv (
							object @as)
						{
							return ((Engine.EntitySystem.Entity)@as).Parent;
						}

						[System.Runtime.CompilerServices.MethodImpl(
							System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
						internal static void vW1ONnBaQ (
							object @as,
							object by)
						{
							((
								CaptureTheFlagProductionBuildingAI.
								PowerPlantNoMoreInvulnerableDelegate)@as).Invoke (
								(Engine.MapSystem.MapObject)by);
						}

						private sealed class Cto9ONbbQ3ynAa4eKof 
						{
							public System.Object fqNxWamCX;
							public System.Object gv;
							public System.Object nn0q0rLyb;
							public System.Object gw;
							public System.Object y1xgRRwCX;

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							public Cto9ONbbQ3ynAa4eKof ()
							{
							}

							static Cto9ONbbQ3ynAa4eKof ()
							{
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							public void YiowGRsGD (
								Engine.MapSystem.MapObject mapObject)
							{
								// Offset from the flag stand to the candidate object, measured in
								// world space.
								Engine.MathEx.Vec3 offset = Subtract (
									GetPosition (mapObject),
									GetPosition (((Flag)this.y1xgRRwCX).FlagStand));
								// Only objects within ExplosionRadius of the flag stand are
								// affected; the distance uses LengthFast, so a unit lying right on
								// the radius may fall either side of it.
								if (!(offset.LengthFast () <=
										GetExplosionRadius (GetPowerPlantManagement (
										GetEachPlayer (((PowerPlantSearch)this.gw).aiType)))))
								{
									return;
								}

								GameEntities.Dynamic dynamic = mapObject as GameEntities.Dynamic;
								if (dynamic == null)
								{
									return;
								}
								// A LifeMax of zero marks a type that cannot take damage, so it is
								// skipped rather than killed.
								if (GetLifeMax (GetDynamicType (dynamic)) == (System.Single)0)
								{
									return;
								}
								// Objects whose activity value is 1 or lower are left alone; only
								// higher values are killed.
								if ((System.Int32)GetActivity (mapObject) <= 1)
								{
									return;
								}

								// The kill is credited to the map object held by the outer
								// closure, so death handlers see that object as the killer.
								Kill (dynamic,
									(Engine.MapSystem.MapObject)(
									(PowerPlantSearch.EntityScope)this.nn0q0rLyb)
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

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static GameEntities.RemoteAccess.Activity GetActivity (
								System.Object mapObject)
							{
								return GameEntities.RemoteAccess.GetActivity ((Engine.MapSystem.MapObject)mapObject);
							}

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

						private sealed class PB3pRebuKvndmeWEi9y 
						{
							public System.Object qORdYJkrU;
							public System.Object ha;
							public System.Object hb;
							public System.Single e4Yhghy4p;
							public System.Object fqNxWamCX;

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							public PB3pRebuKvndmeWEi9y ()
							{
							}

							static PB3pRebuKvndmeWEi9y ()
							{
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							public void YiowGRsGD (
								Engine.EntitySystem.Entity entity)
							{
								// Counts down by the engine tick step; with a 0.1 second tick and
								// 3 seconds left, thirty ticks reach zero.
								this.e4Yhghy4p -= GetTickDelta ();
								if (!(this.e4Yhghy4p <= (System.Single)0))
								{
									return;
								}

								// The handler unsubscribes itself first, so the restore below runs
								// only once even if the timer overshoots below zero.
								RemoveTickHandler (entity, this.fqNxWamCX);
								// Clamped to zero so a later read never sees a negative remaining
								// time.
								this.e4Yhghy4p = (System.Single)0;

								System.Collections.Generic.List<GameEntities.Spell> spells =
									(System.Collections.Generic.List<GameEntities.Spell>)
									((TargetScope)this.qORdYJkrU).spells;
								// Every suspended spell is made to exist again before the list is
								// cleared; clearing first would lose them.
								foreach (GameEntities.Spell spell in spells)
								{
									SetExists (spell, true);
								}
								ClearSpells (spells);

								// With no listener subscribed the spells are still restored; only
								// the notification is skipped.
								if (CaptureTheFlagProductionBuildingAI.PowerPlantRebuilt == null)
								{
									return;
								}
								// Listeners receive the power plant object reported by the owning
								// helper, not the ticking entity.
								RaiseRebuilt (
									CaptureTheFlagProductionBuildingAI.PowerPlantRebuilt,
									((PowerPlantFinder)
									((PowerPlantSearch)this.hb).owner).
										PowerPlant);
							}

							[System.Runtime.CompilerServices.MethodImpl(
								System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
							internal static System.Single GetTickDelta ()
							{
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

			private partial class VI99TZbX0GFED9Jhmn8 
			{
				private const System.Int32 VRcJIsOtl = 2;
				private System.Object H0qGQuKGi;

				static VI99TZbX0GFED9Jhmn8 ()
				{
				}

				internal static System.Boolean YiowGRsGD ()
				{
					return true;
				}

				internal static System.Boolean hd ()
				{
					return false;
				}

				internal sealed partial class p 
				{
					public System.Object XZ5W2OIki;
					public System.Object ZQAQFvSoJ;
					public System.Object g6gtAWZr4;
					public System.Object SRW00KxoX;

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					public p ()
					{
					}

					static p ()
					{
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					public void YiowGRsGD (
						Engine.MapSystem.MapObject mapObject,
						GameEntities.Unit unit)
					{
						// Created lazily so one destroying handler is shared by all spells copied
						// in this call.
						Engine.EntitySystem.Entity.DestroyingDelegate destroyingHandler = null;

						// Only units whose intellect belongs to the expected faction share spells;
						// any other faction, or a unit without an intellect, is ignored.
						if (H0qGQuKGi (unit) == null || s0ySZAuGt (H0qGQuKGi (unit)) != this.ZQAQFvSoJ)
						{
							return;
						}
						GameEntities.MagicianUnit source = mapObject as GameEntities.MagicianUnit;
						if (source == null)
						{
							return;
						}
						GameEntities.MagicianUnit target = this.XZ5W2OIki as GameEntities.MagicianUnit;
						if (target == null)
						{
							return;
						}

						// Maps each shared spell to its slot on the source unit; the destroy
						// handler uses it to decide between replacing and removing. Adding a spell
						// already present throws, so the same spell must not be shared twice.
						System.Collections.Generic.Dictionary<GameEntities.Spell, System.Int32> spellIndices =
							(System.Collections.Generic.Dictionary<GameEntities.Spell, System.Int32>)
							((VI99TZbX0GFED9Jhmn8)this.SRW00KxoX).H0qGQuKGi;

						System.Boolean matchFound = false;
						// Spells whose Exists flag is false are not shared.
						for (System.Int32 index = 0; index < GetSpellCount (source.Spells); index++)
						{
							GameEntities.Spell spell = source.Spells[index];
							if (!J1P8N46BN (spell))
							{
								continue;
							}

							spellIndices.Add (spell, index);
							// The shared spell's value is reset from its type before it is handed
							// over.
							SetSpellRecoveryTimeRemaining (spell, GetSpellTypeRecoveryTime (t3SsZdLyZ (spell)));
							if (destroyingHandler == null)
							{
								destroyingHandler = new Engine.EntitySystem.Entity.DestroyingDelegate (
									this.VRcJIsOtl);
							}
							// Subscribed before the target check, so every shared spell is tracked
							// even if the target already has one of its type.
							AddDestroyingHandler (spell, destroyingHandler);

							System.Boolean noMatch = true;
							// A target spell of the same type counts as a match; if it had been
							// suspended it is made to exist again instead of adding a duplicate.
							foreach (GameEntities.Spell existing in target.Spells)
							{
								if (t3SsZdLyZ (existing) != t3SsZdLyZ (spell))
								{
									continue;
								}
								matchFound = true;
								noMatch = false;
								if (!J1P8N46BN (existing))
								{
									SetSpellExists (existing, true);
								}
								break;
							}

							if (!noMatch)
							{
								continue;
							}
							// Spells in slot 2 or later are added only after an earlier spell in
							// this call found a match; slots 0 and 1 are always added when the
							// target lacks the type.
							if (index >= 2 && !matchFound)
							{
								continue;
							}
							// The source spell object itself is added, so the target and source
							// share one instance.
							target.Spells.Add (spell);
						}
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					public void he (
						Engine.EntitySystem.Entity @as)
					{
						// Forwards the destroyed entity's notification for the object held in
						// GetETAPlusTimeToKill.
						RemoveBuildingConstructedHandler (this.g6gtAWZr4);
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					public void VRcJIsOtl (
						Engine.EntitySystem.Entity entity)
					{
						GameEntities.Spell spell = (GameEntities.Spell)(System.Object)entity;
						GameEntities.MagicianUnit target = (GameEntities.MagicianUnit)this.XZ5W2OIki;
						System.Collections.Generic.Dictionary<GameEntities.Spell, System.Int32> spellIndices =
							(System.Collections.Generic.Dictionary<GameEntities.Spell, System.Int32>)
							((VI99TZbX0GFED9Jhmn8)this.SRW00KxoX).H0qGQuKGi;
						System.Collections.IEnumerator entries;

						// TryGetValue leaves storedIndex at 0 for an untracked spell, which takes
						// the replace path below.
						System.Int32 storedIndex = 0;
						spellIndices.TryGetValue (spell, out storedIndex);
						// Removed before counting, so the count below covers only the remaining
						// tracked spells.
						spellIndices.Remove (spell);

						// Spells from slot 2 or later are removed from the target outright when at
						// most one other tracked spell of the same type is left.
						if (storedIndex >= 2)
						{
							System.Int32 sameTypeCount = 0;
							entries = (System.Collections.IEnumerator)spellIndices.GetEnumerator ();
							while (MoveEnumeratorNext (entries))
							{
								System.Collections.Generic.KeyValuePair<GameEntities.Spell, System.Int32> entry =
									(System.Collections.Generic.KeyValuePair<GameEntities.Spell, System.Int32>)
									GetEnumeratorCurrent (entries);
								if (t3SsZdLyZ (entry.Key) == t3SsZdLyZ (spell))
								{
									sameTypeCount++;
								}
							}

							// Every target spell of this type is removed; the index steps back
							// after each removal so the next element is not skipped.
							if (sameTypeCount <= 1)
							{
								for (System.Int32 index = 0; index < GetSpellCount (target.Spells); index++)
								{
									if (t3SsZdLyZ (target.Spells[index]) == t3SsZdLyZ (spell))
									{
										RemoveSpellAt (target.Spells, index);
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

						// The first tracked spell of the same type takes the destroyed spell's
						// place in the same slot, so slot order is kept.
						entries = (System.Collections.IEnumerator)spellIndices.GetEnumerator ();
						while (MoveEnumeratorNext (entries))
						{
							GameEntities.Spell replacement =
								((System.Collections.Generic.KeyValuePair<GameEntities.Spell, System.Int32>)
								GetEnumeratorCurrent (entries)).Key;
							if (t3SsZdLyZ (replacement) != GetEntityType (entity))
							{
								continue;
							}
							// A positive remaining value carries over to the replacement; zero or
							// less leaves the replacement's own value.
							if (GetSpellRecoveryTimeRemaining (spell) > (System.Single)0)
							{
								SetSpellRecoveryTimeRemaining (replacement, GetSpellRecoveryTimeRemaining (spell));
							}
							target.Spells.Insert (position, replacement);
							break;
						}
						// Runs whether or not a replacement was found, so the destroyed spell
						// never stays on the target.
						target.Spells.Remove (spell);
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static System.Object H0qGQuKGi (
						System.Object @as)
					{
						return ((GameEntities.Unit)@as).Intellect;
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static System.Object s0ySZAuGt (
						System.Object @as)
					{
						return ((GameEntities.Intellect)@as).Faction;
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static System.Boolean J1P8N46BN (
						System.Object @as)
					{
						return ((GameEntities.Spell)@as).Exists;
					}

					[System.Runtime.CompilerServices.MethodImpl(
						System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
					internal static System.Object t3SsZdLyZ (
						System.Object @as)
					{
						return ((GameEntities.Spell)@as).Type;
					}
				}
			}
		}
	}
}
