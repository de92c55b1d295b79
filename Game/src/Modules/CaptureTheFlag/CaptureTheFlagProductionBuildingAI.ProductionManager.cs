using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	// The rules of every player's production building that no other file starts: building limits,
	// the power plant's loss, the builders' end, the no-magic influence, resource linking and the
	// sharing of the built magicians' spells.
	public partial class CaptureTheFlagProductionBuildingAI
	{
		private partial class ProductionManager
		{
			MapSettings settings;

			public ProductionManager( CaptureTheFlagProductionBuildingAI ai )
			{
				settings = new MapSettings( ai );
				new ResourceLinker( ai );
				new Planning( ai );
			}

			private partial class ResourceLinker
			{
				Dictionary<MapObject, List<MapObjectAttachedMapObject>> linkedObjects = new Dictionary<MapObject, List<MapObjectAttachedMapObject>>();

				/// <summary>The buildings the faction constructs pool their resource regenerators into
				/// the production building's.</summary>
				public ResourceLinker( CaptureTheFlagProductionBuildingAI ai )
				{
					LinkerScope scope = new LinkerScope();
					scope.Linker = this;
					scope.Owner = ai;
					ConstructionScope construction = new ConstructionScope();
					construction.Scope = scope;
					construction.BaseObject = ai.ControlledObject;
					construction.Faction = ai.Faction;
					construction.Handler = construction.OnBuildingConstructed;
					SpellConstructBuilding.BuildingConstructed += construction.Handler;
					ai.ControlledObject.Destroying += construction.OnOwnerDestroying;
				}
			}

			private partial class MapSettings
			{
				public MapSettings( CaptureTheFlagProductionBuildingAI ai )
				{
					context = ai.ControlledObject;
					Map.Instance.Destroying += ClearLimits;
				}

				/// <summary>The resource of the building's spells (its first spell's).</summary>
				public ResourceType GetResourceType()
				{
					MagicianUnit magician = (MagicianUnit)context;
					return magician.Spells.Count != 0 ? magician.Spells[ 0 ].Type.Resource : null;
				}

				/// <summary>The resource that the map's user value keeps back; 0 when it gives none.</summary>
				public float GetReservedResource()
				{
					float reserved;
					return float.TryParse( UserValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out reserved ) ? reserved : 0;
				}
			}
		}

		private partial class Planning
		{
			public Planning( CaptureTheFlagProductionBuildingAI ai )
			{
				new TypeCounter( ai );
				new PowerPlantFinder( ai );
				new BuilderCleanup( ai );
				new NoMagicScope( ai );
				new BuildingSpellSharing( ai );
			}

			private partial class BuildingSpellSharing
			{
				/// <summary>The spells of the magician buildings that the faction constructs join the
				/// production building's while those buildings stand.</summary>
				public BuildingSpellSharing( CaptureTheFlagProductionBuildingAI ai )
				{
					spellIndices = new Dictionary<Spell, int>();
					BuildingSpellScope scope = new BuildingSpellScope();
					scope.owner = this;
					scope.target = ai.ControlledObject;
					scope.faction = ai.Faction;
					scope.buildingConstructedHandler = new SpellConstructBuilding.BuildingConstructedDelegate( scope.OnBuildingConstructed );
					SpellConstructBuilding.BuildingConstructed += (SpellConstructBuilding.BuildingConstructedDelegate)scope.buildingConstructedHandler;
					ai.ControlledObject.Destroying += scope.OnOwnerDestroying;
				}
			}

			private partial class TypeCounter
			{
				/// <summary>The construction site each unit started last: its building type's and its own hash.</summary>
				internal Dictionary<MapObject, Vec2i> pendingSites = new Dictionary<MapObject, Vec2i>();

				/// <summary>The count of the limited buildings of each type.</summary>
				internal Dictionary<MapObjectType, int> buildingCounts = new Dictionary<MapObjectType, int>();

				/// <summary>Counts the faction's buildings of the limited types and forbids the construct
				/// spells past the limits.</summary>
				public TypeCounter( CaptureTheFlagProductionBuildingAI ai )
				{
					CounterScope scope = new CounterScope();
					scope.faction = ai.Faction;
					scope.typeCounter = this;
					scope.aiType = ai.Type;
					scope.countBuildingHandler = new SpellConstructBuilding.ConstructionSiteConstructedDelegate( scope.OnBuildingConstructed );
					scope.spellPossibleHandler = new Spell.DeliverSpellPossibleDelegate( scope.OnDeliverSpellPossible );
					scope.siteConstructedHandler = new SpellConstructBuilding.ConstructionSiteConstructedDelegate( scope.OnConstructionSiteConstructed );
					scope.buildingConstructedHandler = new SpellConstructBuilding.BuildingConstructedDelegate( scope.RaiseConstructionSiteConstructed );
					Spell.DeliverSpellPossible += (Spell.DeliverSpellPossibleDelegate)scope.spellPossibleHandler;
					SpellConstructBuilding.ConstructionSiteConstructed += (SpellConstructBuilding.ConstructionSiteConstructedDelegate)scope.siteConstructedHandler;
					SpellConstructBuilding.BuildingConstructed += (SpellConstructBuilding.BuildingConstructedDelegate)scope.buildingConstructedHandler;
					ai.ControlledObject.Destroying += scope.OnOwnerDestroying;
				}

				/// <summary>The name of the local player's faction.</summary>
				internal string GetPlayerFactionName()
				{
					return PlayerAvatar.Faction != null ? PlayerAvatar.Faction.Name : null;
				}

				private sealed partial class CounterScope
				{
					public FactionType faction;
					public TypeCounter typeCounter;
					public CaptureTheFlagProductionBuildingAIType aiType;
					public object countBuildingHandler;
					public object spellPossibleHandler;
					public object siteConstructedHandler;
					public object buildingConstructedHandler;
				}
			}

			public partial class PowerPlantFinder
			{
				/// <summary>Finds the faction's power plant from the production building's ticks.</summary>
				public PowerPlantFinder( CaptureTheFlagProductionBuildingAI ai )
				{
					PowerPlantSearch search = new PowerPlantSearch();
					search.aiType = ai.Type;
					search.owner = this;
					search.tickHandler = new Entity.TickDelegate( search.OnTick );
					ai.ControlledObject.Tick += (Entity.TickDelegate)search.tickHandler;
				}
			}

			private partial class NoMagicScope
			{
				public NoMagicScope( CaptureTheFlagProductionBuildingAI ai )
				{
					NoMagicHandler handler = new NoMagicHandler();
					handler.intellectScope = new IntellectScope();
					handler.intellectScope.intellect = ai;
					handler.unit = ai.ControlledObject;
					handler.aiType = ai.Type;
					handler.createEntityHandler = handler.OnEntityCreated;
					Entities.Instance.CreateEntity += handler.createEntityHandler;
					ai.ControlledObject.Destroying += handler.OnUnitDestroying;
				}
			}
		}
	}
}
