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
				new n( ai );
				new NoMagicScope( ai );
				new VI99TZbX0GFED9Jhmn8( ai );
			}

			private partial class VI99TZbX0GFED9Jhmn8
			{
				/// <summary>The spells of the magician buildings that the faction constructs join the
				/// production building's while those buildings stand.</summary>
				public VI99TZbX0GFED9Jhmn8( CaptureTheFlagProductionBuildingAI ai )
				{
					H0qGQuKGi = new Dictionary<Spell, int>();
					p scope = new p();
					scope.SRW00KxoX = this;
					scope.XZ5W2OIki = ai.ControlledObject;
					scope.ZQAQFvSoJ = ai.Faction;
					scope.g6gtAWZr4 = new SpellConstructBuilding.BuildingConstructedDelegate( scope.YiowGRsGD );
					SpellConstructBuilding.BuildingConstructed += (SpellConstructBuilding.BuildingConstructedDelegate)scope.g6gtAWZr4;
					ai.ControlledObject.Destroying += scope.he;
				}
			}

			private partial class TypeCounter
			{
				/// <summary>The construction site each unit started last: its building type's and its own hash.</summary>
				internal Dictionary<MapObject, Vec2i> nn0q0rLyb = new Dictionary<MapObject, Vec2i>();

				/// <summary>The count of the limited buildings of each type.</summary>
				internal Dictionary<MapObjectType, int> ft = new Dictionary<MapObjectType, int>();

				/// <summary>Counts the faction's buildings of the limited types and forbids the construct
				/// spells past the limits.</summary>
				public TypeCounter( CaptureTheFlagProductionBuildingAI ai )
				{
					CounterScope scope = new CounterScope();
					scope.Zhsm7RoPt = ai.Faction;
					scope.CEj4CPtwY = this;
					scope.Vr6c96YhH = ai.Type;
					scope.fy = new SpellConstructBuilding.ConstructionSiteConstructedDelegate( scope.OnBuildingConstructed );
					scope.o7lHQwthE = new Spell.DeliverSpellPossibleDelegate( scope.OnDeliverSpellPossible );
					scope.NZc967QbJ = new SpellConstructBuilding.ConstructionSiteConstructedDelegate( scope.OnConstructionSiteConstructed );
					scope.FdypNEUm0 = new SpellConstructBuilding.BuildingConstructedDelegate( scope.RaiseConstructionSiteConstructed );
					Spell.DeliverSpellPossible += (Spell.DeliverSpellPossibleDelegate)scope.o7lHQwthE;
					SpellConstructBuilding.ConstructionSiteConstructed += (SpellConstructBuilding.ConstructionSiteConstructedDelegate)scope.NZc967QbJ;
					SpellConstructBuilding.BuildingConstructed += (SpellConstructBuilding.BuildingConstructedDelegate)scope.FdypNEUm0;
					ai.ControlledObject.Destroying += scope.OnOwnerDestroying;
				}

				/// <summary>The name of the local player's faction.</summary>
				internal string fv()
				{
					return PlayerAvatar.Faction != null ? PlayerAvatar.Faction.Name : null;
				}

				private sealed partial class CounterScope
				{
					public FactionType Zhsm7RoPt;
					public TypeCounter CEj4CPtwY;
					public CaptureTheFlagProductionBuildingAIType Vr6c96YhH;
					public object fy;
					public object o7lHQwthE;
					public object NZc967QbJ;
					public object FdypNEUm0;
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
