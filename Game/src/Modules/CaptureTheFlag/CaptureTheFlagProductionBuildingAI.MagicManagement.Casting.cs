/*
 * Picks and casts spells for a computer-controlled faction. Units are tracked as entities are
 * created: once post-created, each unit with an orderable intellect and nonzero maximum life joins
 * a friendly or enemy list by faction, and leaves that list when it is destroyed. Each tick waits
 * out the difficulty's casting pause and picks a random spell from a cached list. It then gathers
 * targets by the spell's target faction, keeps those with the highest positive priority, and tries
 * them in random order until one cast succeeds. The remove methods detach the stored delegates
 * from the global events.
 */
using System;
using System.Collections.Generic;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.Utils;
using Engine.MathEx;
using Engine.Renderer;
using Engine.PhysicsSystem;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	public partial class CaptureTheFlagProductionBuildingAI : AI
	{
		protected partial class ArtificialPlayerClass
		{
			protected partial class MagicManagementClass
			{
				CaptureTheFlagProductionBuildingAI owner ;
				List<Unit> friendlyUnits = new List<Unit>() ;
				List<Unit> enemyUnits = new List<Unit>() ;
				/// <summary>
				/// Cache of spells still to try this round. It is refilled only when empty and
				/// cleared after a successful cast, so the next eligible tick rebuilds it.
				/// </summary>
				List<SpellAddInfluence> spellsForCast = new List<SpellAddInfluence>() ;
				/// <summary>
				/// Simulation time of the last successful cast, used with the difficulty pause.
				/// </summary>
				float lastCastTime ;
				OrderableAI.OrderChangeDelegate orderChangeHandler ;
				AttackAI.TargetChangeDelegate targetChangeHandler ;
				Entities.CreateDeleteEntityDelegate createEntityHandler ;

				void MagicManagement_RemoveOrderChangeHandler( Entity entity ) {
					OrderableAI.Global.OrderChange -= orderChangeHandler ;
				}
				void MagicManagement_RemoveTargetChangeHandler( Entity entity ) {
					AttackAI.Global.TargetChange -= targetChangeHandler ;
				}
				void MagicManagement_RemoveCreateEntityHandler( Entity entity ) {
					Entities.Instance.CreateEntity -= createEntityHandler ;
				}
				void MagicManagement_EntityCreated( Entity entity ) {
					if ( !( entity is Unit ) ) {
						return ;
					}
					// A unit that has already finished post-creation is classified immediately,
					// with loaded set to true; otherwise classification waits for its PostCreated
					// event.
					if ( entity.IsPostCreated ) {
						MagicManagement_EntityPostCreated( entity, true ) ;
					} else {
						entity.PostCreated += MagicManagement_EntityPostCreated ;
					}
				}
				void MagicManagement_EntityPostCreated( Entity entity, bool loaded ) {
					Unit unit = ( Unit )entity ;
					if ( !( unit.Intellect is OrderableAI ) ) {
						return ;
					}
					// Units whose type has zero maximum life are never tracked.
					if ( unit.Type.LifeMax == 0f ) {
						return ;
					}
					if ( unit.Intellect.Faction != owner.Faction ) {
						enemyUnits.Add( unit ) ;
						unit.Destroying += MagicManagement_EnemyUnitDestroying ;
					} else {
						friendlyUnits.Add( unit ) ;
						unit.Destroying += MagicManagement_FriendlyUnitDestroying ;
					}
				}
				void MagicManagement_FriendlyUnitDestroying( Entity entity ) {
					friendlyUnits.Remove( ( Unit )entity ) ;
				}
				void MagicManagement_EnemyUnitDestroying( Entity entity ) {
					enemyUnits.Remove( ( Unit )entity ) ;
				}
				void MagicManagement_Tick( Entity entity ) {
					float pause = 0f ;
					// The pause stays 0 when the difficulty is not the capture-the-flag type, so a
					// cast may be attempted every tick.
					if ( owner.Difficulty is CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.CaptureTheFlagProductionBuildingAIDifficultyType ) {
						pause = ( ( CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.CaptureTheFlagProductionBuildingAIDifficultyType )owner.Difficulty ).MagicManagement.PauseSecondsBetweenCastingSpell ;
					}
					// The comparison is strict: with a pause of 2 and a last cast at 10, casting
					// resumes only once tick time passes 12.
					if ( !( lastCastTime + pause < Simulation.TickTime ) ) {
						return ;
					}
					if ( spellsForCast.Count == 0 ) {
						spellsForCast = GetValidSpellAddInfluences() ;
					}
					if ( spellsForCast.Count <= 0 ) {
						return ;
					}
					SpellAddInfluence spell = spellsForCast[ World.Instance.Random.Next( spellsForCast.Count ) ] ;
					Spells spells = GetSpellTypeBySpell( spell ) ;
					// The chosen spell is checked against a fresh list. A spell that is no longer
					// valid is dropped from the cache, and this tick ends.
					if ( !GetValidSpellAddInfluences().Contains( spell ) ) {
						spellsForCast.Remove( spell ) ;
						return ;
					}
					List<Unit> candidates = new List<Unit>() ;
					List<Unit>[] unitLists ;
					if ( spell.Type.TargetFaction == SpellOnTargetType.TargetFactionType.Friend ) {
						unitLists = new List<Unit>[] { friendlyUnits } ;
					} else if ( spell.Type.TargetFaction == SpellOnTargetType.TargetFactionType.Enemy ) {
						unitLists = new List<Unit>[] { enemyUnits } ;
					} else {
						// Any other target faction draws candidates from both lists.
						unitLists = new List<Unit>[] { friendlyUnits, enemyUnits } ;
					}
					foreach ( List<Unit> unitList in unitLists ) {
						foreach ( Unit unit in unitList ) {
							candidates.Add( unit ) ;
						}
					}
					// Starting at 0 and skipping priorities of 0 or less means only positive
					// priorities qualify. Equal priorities accumulate, and a higher one resets the
					// list; for example, priorities 2, 5, 5 leave the two units at 5.
					int bestPriority = 0 ;
					List<Unit> bestTargets = new List<Unit>() ;
					foreach ( Unit unit in candidates ) {
						if ( spell.Type.InfluenceType == null ) {
							continue ;
						}
						if ( !Influence.IsCanAdd( spell.Type.InfluenceType, unit, owner.ControlledObject ) ) {
							continue ;
						}
						int priority = MagicManagement_GetTargetPriority( spell, spells, unit ) ;
						if ( priority <= 0 ) {
							continue ;
						}
						if ( bestPriority == priority ) {
							bestTargets.Add( unit ) ;
						} else if ( bestPriority < priority ) {
							bestPriority = priority ;
							bestTargets.Clear() ;
							bestTargets.Add( unit ) ;
						}
					}
					// Each failed target is removed before the next random pick. A success clears
					// the list, so the loop ends.
					while ( bestTargets.Count > 0 ) {
						Unit target = bestTargets[ World.Instance.Random.Next( bestTargets.Count ) ] ;
						spell.SetTarget( target ) ;
						if ( spell.Perform() ) {
							bestTargets.Clear() ;
							spellsForCast.Clear() ;
							lastCastTime = Simulation.TickTime ;
						}
						bestTargets.Remove( target ) ;
					}
					// If every target failed, dropping the spell lets a later tick try another;
					// after a success, the cache is already empty and this has no effect.
					spellsForCast.Remove( spell ) ;
				}
			}
		}
	}
}
