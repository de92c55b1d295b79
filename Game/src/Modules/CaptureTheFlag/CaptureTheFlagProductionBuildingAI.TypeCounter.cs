/*
 * Enforces the AI faction's building limits on construct-building spells and keeps the counts
 * those limits need. Static spell events feed a CounterScope: OnBuildingConstructed raises a
 * per-type count in the shared buildingCounts, OnConstructionSiteConstructed records each unit's
 * latest site in pendingSites, and OnDeliverSpellPossible reads both to veto a spell. Per-object
 * handlers attached to Destroying carry the state needed to undo these entries later, and
 * OnOwnerDestroying detaches the static handlers.
 */
using System;
using System.Collections.Generic;
using Engine;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.MathEx;
using Engine.EntitySystem;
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
					/// <summary>
					/// Only the first limited entry that matches the spell's building type is
					/// checked. Spells for unlimited types, for units of another faction or for
					/// units without an intellect leave possible untouched.
					/// </summary>
					public void OnDeliverSpellPossible( Spell spell, MagicianUnit unit, ref bool possible )
					{
						SpellConstructBuilding constructSpell = spell as SpellConstructBuilding;
						if( constructSpell == null )
							return;
						if( unit.Intellect == null )
							return;
						if( unit.Intellect.Faction != faction )
							return;

						TypeCounter manager = typeCounter;
						CaptureTheFlagProductionBuildingAIType.EachPlayerType.LimitBuildingConstructionType limit =
							aiType.EachPlayer.LimitBuildingConstruction;
						MapObjectType buildingType = constructSpell.Type.BuildingType;

						for( int index = 0; index < limit.LimitedBuildingTypes.Count; index++ )
						{
							GameEntities.CollectionEditorType.EntityTypeCollectionItem<MapObjectType> item = limit.LimitedBuildingTypes[ index ];
							if( item.EntityType != buildingType )
								continue;

							int total = 0;
							int pendingOfType = 0;
							int pendingLimited = 0;

							//construction site already started by this unit
							Vec2i pending;
							// A unit with no entry leaves pending at its default, so both pending
							// adjustments stay zero. Otherwise pending holds the building type's
							// hash code and the site's hash code.
							manager.pendingSites.TryGetValue( unit, out pending );
							if( pending != Vec2i.Zero )
							{
								foreach( GameEntities.CollectionEditorType.EntityTypeCollectionItem<MapObjectType> limited in limit.LimitedBuildingTypes )
								{
									// Types are matched by hash code. pendingLimited becomes 1
									// when the unit's site is of any limited type, and it raises
									// the total allowance by one.
									if( limited.EntityType.GetHashCode() == pending[ 0 ] )
									{
										pendingLimited = 1;
										break;
									}
								}
								if( item.EntityType.GetHashCode() == pending[ 0 ] )
									pendingOfType = 1;
							}

							// The static hook may change the per-type limit. It receives the
							// item's index and whether the casting unit belongs to the player's
							// faction, which is read from the avatar's object when there is one.
							int limitPerType = limit.LimitBuildingsPerType;
							if( CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType != null )
							{
								string playerFactionName = null;
								if( PlayerAvatar.AssociatedObject != null )
									playerFactionName = PlayerAvatar.AssociatedObject.Faction.Name;
								else
									playerFactionName = manager.GetPlayerFactionName();
								CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType( index,
									unit.Faction.Name == playerFactionName, ref limitPerType );
							}

							// A limit of zero blocks the type outright, before any count is read.
							if( limitPerType == 0 )
							{
								possible = false;
								return;
							}

							foreach( KeyValuePair<MapObjectType, int> pair in manager.buildingCounts )
							{
								total += pair.Value;
								// The unit's own pending site of this type raises the allowance by
								// one. For example, with a limit of 2 and one pending site, 3
								// finished buildings of this type block the spell, and so does a
								// count already past the limit.
								if( pair.Key == buildingType && pair.Value >= limitPerType + pendingOfType )
								{
									possible = false;
									return;
								}
							}

							// Example: with a total limit of 5 and one pending limited site,
							// counts that sum to 6 block the spell, while a sum of 5 does not.
							if( total >= limit.LimitBuildingsTotal + pendingLimited )
								possible = false;
							return;
						}
					}

					public void OnBuildingConstructed( MapObject building, MapObjectType buildingType, Unit unit )
					{
						TypeScope typeHolder = new TypeScope();
						typeHolder.type = buildingType;

						CaptureTheFlagProductionBuildingAIType.EachPlayerType.LimitBuildingConstructionType limit =
							aiType.EachPlayer.LimitBuildingConstruction;
						foreach( GameEntities.CollectionEditorType.EntityTypeCollectionItem<MapObjectType> item in limit.LimitedBuildingTypes )
						{
							if( item.EntityType != typeHolder.type )
								continue;

							CountReleaseHandler counter = new CountReleaseHandler();
							counter.typeHolder = typeHolder;
							counter.owner = this;

							//add to production list
							Dictionary<MapObjectType, int> counts =
								typeCounter.buildingCounts;
							// TryGetValue yields 0 for a first building, so the first count stored
							// is 1. Removing the key before Add keeps Add from throwing on an
							// existing key.
							counts.TryGetValue( (MapObjectType)typeHolder.type, out counter.count );
							counts.Remove( (MapObjectType)typeHolder.type );
							counter.count = counter.count + 1;
							counts.Add( (MapObjectType)typeHolder.type, counter.count );

							//subscribe building events for removing
							building.Destroying += counter.OnEntityDestroying;
							break;
						}
					}

					public void OnConstructionSiteConstructed( MapObject site, MapObjectType buildingType, Unit unit )
					{
						SiteDestroyingHandler handler = new SiteDestroyingHandler();
						handler.owner = this;
						handler.site = site;
						handler.unit = unit;

						if( unit.Intellect == null || unit.Intellect.Faction != faction )
							return;

						( (SpellConstructBuilding.ConstructionSiteConstructedDelegate)countBuildingHandler )( handler.site, buildingType, handler.unit );

						Dictionary<MapObject, Vec2i> pendingSites =
							typeCounter.pendingSites;
						// Each unit holds at most one pending site. A new site replaces the old
						// entry, and removing the old entry first keeps Add from throwing.
						pendingSites.Remove( handler.unit );
						pendingSites.Add( handler.unit, new Vec2i( buildingType.GetHashCode(), handler.site.GetHashCode() ) );

						handler.site.Destroying += handler.OnSiteDestroying;
					}

					public void RaiseConstructionSiteConstructed( MapObject mapObject, Unit unit )
					{
						if( unit.Intellect != null && unit.Intellect.Faction == faction )
							( (SpellConstructBuilding.ConstructionSiteConstructedDelegate)countBuildingHandler )( mapObject, mapObject.Type, unit );
					}

					public void OnOwnerDestroying( Entity entity )
					{
						// Without this, the static events would keep calling this scope after its
						// owner is gone. Removal works only with the same delegate instances that
						// were stored when the handlers were subscribed.
						Spell.DeliverSpellPossible -= (Spell.DeliverSpellPossibleDelegate)spellPossibleHandler;
						SpellConstructBuilding.ConstructionSiteConstructed -= (SpellConstructBuilding.ConstructionSiteConstructedDelegate)siteConstructedHandler;
						SpellConstructBuilding.BuildingConstructed -= (SpellConstructBuilding.BuildingConstructedDelegate)buildingConstructedHandler;
					}

					internal sealed class SiteDestroyingHandler
					{
						public CounterScope owner;
						public MapObject site;
						public Unit unit;

						public void OnSiteDestroying( Entity entity )
						{
							Dictionary<MapObject, Vec2i> pendingSites =
								owner.typeCounter.pendingSites;

							Vec2i value;
							pendingSites.TryGetValue( unit, out value );
							// The hash test stops an older site of the same unit, destroyed after
							// a newer site was recorded, from clearing the newer entry.
							if( value[ 1 ] == site.GetHashCode() )
								pendingSites.Remove( unit );
						}
					}

					private sealed partial class CountReleaseHandler
					{
						public TypeScope typeHolder;
						public CounterScope owner;
						public int count;
					}
				}
			}
		}
	}
}
