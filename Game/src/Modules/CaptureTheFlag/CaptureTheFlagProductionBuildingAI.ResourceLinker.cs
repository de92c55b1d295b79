/*
 * Moves resource regenerators from newly built faction buildings onto matching regenerators on a
 * base object, and undoes that when the building is destroyed. ConstructionScope keeps the
 * per-base state. Its OnBuildingConstructed runs on SpellConstructBuilding.BuildingConstructed,
 * and the stored Handler lets OnOwnerDestroying unsubscribe it. Moved attachments are recorded in
 * the linker's linkedObjects by building, so OnBuildingDestroying can detach and delete them. Both
 * paths then reset the base's target resource to its maximum minus the reserve. MapSettings reads
 * one cached value from the user data block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	public partial class CaptureTheFlagProductionBuildingAI : AI
	{
		private partial class ProductionManager
		{
			private partial class ResourceLinker
			{
				private sealed class LinkerScope
				{
					public ResourceLinker Linker;
					public CaptureTheFlagProductionBuildingAI Owner;
				}

				private sealed class ConstructionScope
				{
					public LinkerScope Scope;
					public MapObject BaseObject;
					public FactionType Faction;
					public SpellConstructBuilding.BuildingConstructedDelegate Handler;

					public void OnBuildingConstructed( MapObject building, Unit builder )
					{
						// Only buildings put up by a unit whose intellect belongs to this scope's
						// faction are linked; all others are ignored.
						if( builder.Intellect == null || builder.Intellect.Faction != Faction )
							return;

						// Pairs are collected first, so the building is detached from only after
						// the walk over building.AttachedObjects has finished.
						var regenerators = new Dictionary<MapObjectAttachedMapObject, ResourceRegenerator>();
						foreach( MapObjectAttachedObject attachedObject in building.AttachedObjects )
						{
							var attachedMapObject = attachedObject as MapObjectAttachedMapObject;
							if( attachedMapObject == null )
								continue;

							var regenerator = attachedMapObject.MapObject as ResourceRegenerator;
							if( regenerator == null )
								continue;

							// A building regenerator is kept only if the base has a regenerator
							// for the same resource type. The dictionary maps the building's
							// attachment to that base regenerator.
							var baseRegenerator = ResourceRegenerator.Get( BaseObject, regenerator.Type.Resource );
							if( baseRegenerator == null )
								continue;

							regenerators.Add( attachedMapObject, baseRegenerator );
						}

						if( regenerators.Count <= 0 )
							return;

						var moved = new List<MapObjectAttachedMapObject>();
						Scope.Linker.linkedObjects.Add( building, moved );
						building.Destroying += OnBuildingDestroying;

						foreach( var pair in regenerators )
						{
							// The regenerator object moves from the building to the base
							// regenerator through a fresh attachment, which is recorded in moved.
							// In its place, the building gets the base regenerator's pool
							// connector plug.
							var attached = new MapObjectAttachedMapObject();
							attached.MapObject = pair.Key.MapObject;
							pair.Key.DetachOnOwnerDestroy = true;
							building.Detach( pair.Key );
							moved.Add( attached );
							pair.Value.Attach( attached );

							attached = new MapObjectAttachedMapObject();
							attached.MapObject = pair.Value.GetPoolConnecterPlug();
							building.Attach( attached );
						}

						var settings = Scope.Owner.productionManager.settings;
						var target = ResourceRegenerator.Get( BaseObject, settings.GetResourceType() );
						if( target == null )
							return;

						// For example, ResourceMax 100 with 30 reserved gives 70, and 120 reserved
						// gives -20, which is clamped to 0.
						float resource = target.ResourceMax - settings.GetReservedResource();
						if( resource < 0f )
							resource = 0f;
						target.Resource = resource;
					}

					/// <summary>
					/// Removes Handler from the static event, so this scope receives no more
					/// constructions after its owner is destroyed.
					/// </summary>
					public void OnOwnerDestroying( Entity entity )
					{
						SpellConstructBuilding.BuildingConstructed -= Handler;
					}

					public void OnBuildingDestroying( Entity entity )
					{
						var building = (MapObject)entity;

						List<MapObjectAttachedMapObject> moved = null;
						Scope.Linker.linkedObjects.TryGetValue( building, out moved );
						// The entry is dropped before cleanup, so linkedObjects no longer holds
						// the destroyed building.
						Scope.Linker.linkedObjects.Remove( building );

						foreach( var attached in moved )
						{
							// Each moved regenerator is detached from whatever parent it has now
							// and is then marked deleted.
							if( attached.MapObject.AttachedMapObjectParent != null )
								attached.MapObject.AttachedMapObjectParent.Detach( attached );
							attached.MapObject.SetDeleted();
						}

						var settings = Scope.Owner.productionManager.settings;
						var target = ResourceRegenerator.Get( BaseObject, settings.GetResourceType() );
						if( target == null )
							return;

						float resource = target.ResourceMax - settings.GetReservedResource();
						if( resource < 0f )
							resource = 0f;
						target.Resource = resource;
					}
				}
			}

			private partial class MapSettings
			{
				private string cachedValue;
				private object extra;
				private object context;

				/// <summary>
				/// The value is computed once and then cached. It stays null when the user data
				/// block has no list or no name matches.
				/// </summary>
				private string UserValue
				{
					get
					{
						if( cachedValue != null )
							return cachedValue;

						ReadOnlyCollection<List<object[]>> data;
						if( !UserDataBlock.Get<List<object[]>>( out data ) )
							return cachedValue;

						foreach( var pair in data )
						{
							if( pair == null )
								continue;

							foreach( var t in pair )
							{
								var name = t[ 0 ] as string;
								if( string.IsNullOrEmpty( name ) )
									continue;
								// Only names starting with an asterisk count. With it removed, an
								// empty first part after splitting means the name began with two
								// asterisks, and the text up to the next asterisk is returned. For
								// example, "**abc*x" gives "abc".
								if( name[ 0 ] != '*' )
									continue;
								name = name.Substring( 1 );
								var c = name.Split( '*' );
								if( c[ 0 ] == "" )
								{
									cachedValue = c[ 1 ];
									return cachedValue;
								}
							}
						}

						return cachedValue;
					}
				}

				private static void ClearLimits( Entity entity )
				{
					LimitBuildingsPerType = null;
				}

				private sealed partial class BuildingScope
				{
					public object Owner;
					public object Target;
					public object Source;
					public object Item;
					public object Key;
					public object Value;
					public object Handler;
					public object State;
				}
			}
		}
	}
}
