/*
 * Provides support code for the capture-the-flag production building AI. It has typed wrappers for
 * spells, entities, enumerators and events that take untyped arguments. It also has a reservation
 * that holds back part of a resource regenerator's capacity, and a handler that reacts to a
 * same-faction no-magic influence by putting a timed influence on a magician unit. A post-create
 * handler gives the controlled object either an artificial player or, for the player avatar's
 * faction, the avatar role, spell sharing and an idle intellect. Handler objects read their state
 * from public fields, so those fields must be set before their methods are attached to events.
 */
using System.Collections;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	/// <summary>
	/// Represents the artificial intelligence of the production building object for "Capture The Flag" game mode.
	/// </summary>
	public partial class CaptureTheFlagProductionBuildingAI : AI
	{
		private partial class Planning
		{
			private partial class BuildingSpellSharing
			{
				internal sealed partial class BuildingSpellScope
				{
					/// <summary>
					/// Each wrapper casts its untyped argument to the concrete engine type, so an
					/// argument of any other type throws InvalidCastException.
					/// </summary>
					internal static float GetSpellTypeRecoveryTime( object spellType )
					{
						return ( (SpellType)spellType ).RecoveryTime;
					}

					internal static void SetSpellRecoveryTimeRemaining( object spell, float value )
					{
						( (Spell)spell ).SetRecoveryTimeRemaining( value );
					}

					internal static void AddDestroyingHandler( object entity, object handler )
					{
						( (Entity)entity ).Destroying += (Entity.DestroyingDelegate)handler;
					}

					internal static void SetSpellExists( object spell, bool value )
					{
						( (Spell)spell ).Exists = value;
					}

					internal static int GetSpellCount( object spells )
					{
						return ( (List<Spell>)spells ).Count;
					}

					internal static void RemoveBuildingConstructedHandler( object handler )
					{
						SpellConstructBuilding.BuildingConstructed -= (SpellConstructBuilding.BuildingConstructedDelegate)handler;
					}

					internal static object GetEnumeratorCurrent( object enumerator )
					{
						return ( (IEnumerator)enumerator ).Current;
					}

					/// <summary>
					/// Under the IEnumerator contract, MoveNext must have returned true before
					/// GetEnumeratorCurrent yields a valid element.
					/// </summary>
					internal static bool MoveEnumeratorNext( object enumerator )
					{
						return ( (IEnumerator)enumerator ).MoveNext();
					}

					/// <summary>
					/// An index outside 0 to Count-1 makes List.RemoveAt throw
					/// ArgumentOutOfRangeException.
					/// </summary>
					internal static void RemoveSpellAt( object spells, int index )
					{
						( (List<Spell>)spells ).RemoveAt( index );
					}

					internal static object GetEntityType( object entity )
					{
						return ( (Entity)entity ).Type;
					}

					internal static float GetSpellRecoveryTimeRemaining( object spell )
					{
						return ( (Spell)spell ).RecoveryTimeRemaining;
					}
				}
			}

			/// <summary>
			/// Holds a running total reserved from a regenerator together with the resource type
			/// that total applies to.
			/// </summary>
			private class ResourceReserve
			{
				private float amount;
				private ResourceType resourceType;

				public float Amount
				{
					get { return amount; }
				}

				public ResourceType ResourceType
				{
					get { return resourceType; }
				}

				private sealed class ResourceHandlers
				{
					public MapObject mapObject;
					public object state;
					public ResourceReserve owner;

					/// <summary>
					/// Adds value to the reservation and sets the regenerator's current resource to
					/// ResourceMax minus the whole reservation, floored at zero. For example, with
					/// ResourceMax 100, reserving 30 and then 20 gives amount 50 and resource 50.
					/// Each call replaces the stored resource type.
					/// </summary>
					public void AddReservedResource( UnitType unitType, float value, ResourceType type )
					{
						owner.resourceType = type;
						owner.amount += value;

						ResourceRegenerator regenerator = ResourceRegenerator.Get( mapObject, owner.resourceType );
						if ( regenerator == null )
							return;

						float resource = regenerator.ResourceMax - owner.amount;
						if ( resource < 0f )
							resource = 0f;
						regenerator.Resource = resource;
					}

					/// <summary>
					/// Reduces the reservation and returns how much of value can be handed back.
					/// That is ResourceMax minus current resource minus the remaining reservation,
					/// clamped to between 0 and value. Example: max 100, resource 50, amount 50,
					/// release 20 gives amount 30 and returns 20. With no regenerator the result
					/// starts at 0, so it clamps to 0 unless the reservation has gone negative.
					/// </summary>
					public float ReleaseReservedResource( Unit unit, float value, ResourceType type )
					{
						owner.amount -= value;

						float result = 0f;
						ResourceRegenerator regenerator = ResourceRegenerator.Get( mapObject, owner.resourceType );
						if ( regenerator != null )
							result = regenerator.ResourceMax - regenerator.Resource;
						result -= owner.amount;

						MathFunctions.Clamp( ref result, 0f, value );
						return result;
					}
				}
			}

			private partial class NoMagicScope
			{
				private sealed class IntellectScope
				{
					public Intellect intellect;
				}

				private sealed class NoMagicHandler
				{
					public IntellectScope intellectScope;
					public MagicianUnit unit;
					public CaptureTheFlagProductionBuildingAIType aiType;
					public Entities.CreateDeleteEntityDelegate createEntityHandler;

					/// <summary>
					/// Acts only on a newly created entity of the configured no-magic influence
					/// type whose parent is a different unit with an intellect in the same faction.
					/// </summary>
					public void OnEntityCreated( Entity entity )
					{
						CaptureTheFlagProductionBuildingAIType.EachPlayerType.NoMagicManagementType noMagicManagement =
							aiType.EachPlayer.NoMagicManagement;

						if ( noMagicManagement.NoMagicInfluenceType == null )
							return;
						if ( entity.Type != noMagicManagement.NoMagicInfluenceType )
							return;
						if ( entity.Parent == unit )
							return;

						Unit parentUnit = entity.Parent as Unit;
						if ( parentUnit == null || parentUnit.Intellect == null )
							return;
						if ( parentUnit.Intellect.Faction != intellectScope.intellect.Faction )
							return;

						InfluenceType influenceType = (InfluenceType)entity.Type;
						// Copies and clears the influence type's groups so the influence on unit
						// is created while the type has no groups. The saved groups are then put
						// back at the front.
						List<GameEntities.CollectionEditorType.EntityTypeCollectionItem<InfluenceGroupType>> groups =
							new List<GameEntities.CollectionEditorType.EntityTypeCollectionItem<InfluenceGroupType>>( influenceType.Groups );
						influenceType.Groups.Clear();

						Influence influence = Influence.Add( influenceType, unit, noMagicManagement.NoMagicTime, unit );
						influenceType.Groups.InsertRange( 0, groups );

						// Influence.Add can return null, and in that case no spell toggling is
						// attached.
						if ( influence == null )
							return;

						// While the influence lasts, each tick hides the unit's SpellAddInfluence
						// spells, and its destruction shows them again.
						influence.Tick += DisableInfluenceSpells;
						influence.Destroying += EnableInfluenceSpells;
					}

					/// <summary>
					/// Detaches the global entity-creation handler when the magician unit is
					/// destroyed, so no reaction is made for a unit that is gone.
					/// </summary>
					public void OnUnitDestroying( Entity entity )
					{
						Entities.Instance.CreateEntity -= createEntityHandler;
					}

					public void DisableInfluenceSpells( Entity entity )
					{
						foreach ( Spell spell in unit.Spells )
						{
							if ( spell is SpellAddInfluence )
								spell.Exists = false;
						}
					}

					public void EnableInfluenceSpells( Entity entity )
					{
						foreach ( Spell spell in unit.Spells )
						{
							if ( spell is SpellAddInfluence )
								spell.Exists = true;
						}
					}
				}
			}
		}

		private sealed partial class ControlledObjectScope
		{
			public MapObject mapObject;
			public Entity.PostCreateDelegate postCreatedHandler;
			public CaptureTheFlagProductionBuildingAI owner;

			/// <summary>
			/// Removes the map object from the shared production building list once it is
			/// destroyed.
			/// </summary>
			public void OnMapObjectDestroying( Entity entity )
			{
				CaptureTheFlagProductionBuildingAI.productionBuildingsList.Remove( mapObject );
			}

			/// <summary>
			/// Unsubscribes itself first so the setup runs once. A building outside the player
			/// avatar's faction gets an ArtificialPlayer. Otherwise it becomes the avatar object,
			/// gets spell sharing and is driven by an idle intellect.
			/// </summary>
			public void OnControlledObjectPostCreated( Entity entity, bool loaded )
			{
				owner.ControlledObject.PostCreated -= postCreatedHandler;

				if ( PlayerAvatar.Faction != EngineCalls.GetFaction( owner ) )
				{
					owner.ArtificialPlayer = new ArtificialPlayerClass( owner );
					return;
				}

				EngineCalls.SetPlayerAvatarObject( owner.ControlledObject );
				new PlayerSpellSharing( owner );

				// Looks up the entity type named after the IdleIntellect class and creates it if
				// it is missing.
				IdleIntellectType intellectType = (IdleIntellectType)EngineCalls.GetEntityTypeByName( EngineCalls.GetEntityTypes(),
					EngineCalls.GetMemberName( EngineCalls.GetTypeFromHandle( typeof( IdleIntellect ).TypeHandle ) ) );
				if ( intellectType == null )
					intellectType = (IdleIntellectType)EngineCalls.CreateType( EngineCalls.GetEntityTypes(), EngineCalls.GetMemberName( EngineCalls.GetTypeFromHandle( typeof( IdleIntellect ).TypeHandle ) ),
						EngineCalls.GetClassInfo( EngineCalls.GetEntityTypes(), EngineCalls.GetMemberName( EngineCalls.GetTypeFromHandle( typeof( IdleIntellect ).TypeHandle ) ) ) );

				// The intellect is created under the owner's parent and post-created before it
				// gets the owner's faction and is attached to the controlled object.
				IdleIntellect intellect = (IdleIntellect)EngineCalls.CreateEntity( EngineCalls.GetEntities(), intellectType, EngineCalls.GetParent( owner ) );
				EngineCalls.PostCreate( intellect );
				EngineCalls.SetFaction( intellect, EngineCalls.GetFaction( owner ) );
				EngineCalls.SetIntellect( owner.ControlledObject, intellect );
			}
		}
	}
}
