using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using GameEntities;
using GameEntities.CollectionEditorType;

namespace Modules.CaptureTheFlag
{
	/// <summary>
	/// Defines a <see cref="CaptureTheFlagProductionBuildingAI"/> type: the rules of every player's
	/// production building (EachPlayer), and the difficulties of the artificial player. The nested
	/// settings are child blocks of the type block, lists hold one child block an item.
	/// </summary>
	public class CaptureTheFlagProductionBuildingAIType : AIType
	{
		[FieldSerialize( "eachPlayer" )]
		EachPlayerType eachPlayer = new EachPlayerType();

		public EachPlayerType EachPlayer { get { return eachPlayer; } }

		/// <summary>The rules that hold for the production building of each player.</summary>
		public class EachPlayerType
		{
			[FieldSerialize( "powerPlantManagement" )]
			PowerPlantManagementType powerPlantManagement = new PowerPlantManagementType();

			[FieldSerialize( "limitBuildingConstruction" )]
			LimitBuildingConstructionType limitBuildingConstruction = new LimitBuildingConstructionType();

			[FieldSerialize( "noMagicManagement" )]
			NoMagicManagementType noMagicManagement = new NoMagicManagementType();

			public PowerPlantManagementType PowerPlantManagement { get { return powerPlantManagement; } }

			public LimitBuildingConstructionType LimitBuildingConstruction { get { return limitBuildingConstruction; } }

			public NoMagicManagementType NoMagicManagement { get { return noMagicManagement; } }

			/// <summary>The loss of the faction's power plant: an explosion at the own flag stand, and a
			/// new plant, invulnerable for a time, while the spawn spells rest.</summary>
			public class PowerPlantManagementType
			{
				[FieldSerialize( "powerPlantPropertyID" )]
				PropertyIDType powerPlantPropertyID;

				[FieldSerialize( "explosionMapObjectType" )]
				MapObjectType explosionMapObjectType;

				[FieldSerialize( "explosionRadius" )]
				float explosionRadius;

				[FieldSerialize( "invulnerableInfluenceType" )]
				InfluenceType invulnerableInfluenceType;

				[FieldSerialize( "downTime" )]
				float downTime;

				[FieldSerialize( "invulnerableTime" )]
				float invulnerableTime;

				/// <summary>The property ID that makes an object a power plant.</summary>
				public PropertyIDType PowerPlantPropertyID { get { return powerPlantPropertyID; } }

				public MapObjectType ExplosionMapObjectType { get { return explosionMapObjectType; } }

				public float ExplosionRadius { get { return explosionRadius; } }

				public InfluenceType InvulnerableInfluenceType { get { return invulnerableInfluenceType; } }

				/// <summary>The seconds the spawn spells rest after the loss.</summary>
				public float DownTime { get { return downTime; } }

				/// <summary>The seconds the new plant stays invulnerable after the down time.</summary>
				public float InvulnerableTime { get { return invulnerableTime; } }
			}

			public class LimitBuildingConstructionType
			{
				[FieldSerialize( "limitedBuildingTypes" )]
				List<EntityTypeCollectionItem<MapObjectType>> limitedBuildingTypes = new List<EntityTypeCollectionItem<MapObjectType>>();

				[FieldSerialize( "limitBuildingsPerType" )]
				int limitBuildingsPerType = -1;

				[FieldSerialize( "limitBuildingsTotal" )]
				int limitBuildingsTotal = -1;

				/// <summary>The building types that the limits count.</summary>
				public List<EntityTypeCollectionItem<MapObjectType>> LimitedBuildingTypes { get { return limitedBuildingTypes; } }

				public int LimitBuildingsPerType { get { return limitBuildingsPerType; } }

				public int LimitBuildingsTotal { get { return limitBuildingsTotal; } }
			}

			/// <summary>A no-magic influence on a unit of the faction takes the magic of its production
			/// building for a time.</summary>
			public class NoMagicManagementType
			{
				[FieldSerialize( "noMagicInfluenceType" )]
				InfluenceType noMagicInfluenceType;

				[FieldSerialize( "noMagicTime" )]
				float noMagicTime;

				public InfluenceType NoMagicInfluenceType { get { return noMagicInfluenceType; } }

				public float NoMagicTime { get { return noMagicTime; } }
			}
		}

		/// <summary>The settings of the artificial player.</summary>
		public class ArtificialPlayerType
		{
			/// <summary>The groups the produced units fall in, by the spell that spawns them.</summary>
			public enum UnitGroupID
			{
				Builder,
				Capper,
				Fighter,
			}

			/// <summary>A difficulty of the artificial player: its pauses and the mix of the units it
			/// produces.</summary>
			public class CaptureTheFlagProductionBuildingAIDifficultyType : AIDifficultyType
			{
				[FieldSerialize( "pauseSecondsInitially" )]
				float pauseSecondsInitially;

				[FieldSerialize( "unitProduction" )]
				UnitProductionType unitProduction = new UnitProductionType();

				[FieldSerialize( "magicManagement" )]
				MagicManagementType magicManagement = new MagicManagementType();

				[FieldSerialize( "returnerManagement" )]
				ReturnerManagementType returnerManagement = new ReturnerManagementType();

				/// <summary>The seconds after the building's creation before the player acts.</summary>
				public float PauseSecondsInitially { get { return pauseSecondsInitially; } }

				public UnitProductionType UnitProduction { get { return unitProduction; } }

				public MagicManagementType MagicManagement { get { return magicManagement; } }

				public ReturnerManagementType ReturnerManagement { get { return returnerManagement; } }

				public class UnitProductionType
				{
					[FieldSerialize( "pauseSecondsBetweenUnitProductions" )]
					float pauseSecondsBetweenUnitProductions;

					[FieldSerialize( "unitsLimit" )]
					int unitsLimit = -1;

					[FieldSerialize( "desiredUnitGroupCounts" )]
					List<DesiredUnitGroupCount> desiredUnitGroupCounts = new List<DesiredUnitGroupCount>();

					[FieldSerialize( "pauseSecondsBetweenSameUnitProduction" )]
					List<GroupPause> pauseSecondsBetweenSameUnitProduction = new List<GroupPause>();

					public float PauseSecondsBetweenUnitProductions { get { return pauseSecondsBetweenUnitProductions; } }

					/// <summary>The most units alive at once; -1: the magician's own maximum.</summary>
					public int UnitsLimit { get { return unitsLimit; } }

					/// <summary>The groups wanted, in the order they are tried.</summary>
					public List<DesiredUnitGroupCount> DesiredUnitGroupCounts { get { return desiredUnitGroupCounts; } }

					public List<GroupPause> PauseSecondsBetweenSameUnitProduction { get { return pauseSecondsBetweenSameUnitProduction; } }

					/// <summary>A group wanted up to a count (0: always), held back while the groups it
					/// names trail their ratio to it.</summary>
					public class DesiredUnitGroupCount
					{
						[FieldSerialize( "group" )]
						UnitGroupID group;

						[FieldSerialize( "count" )]
						int count;

						[FieldSerialize( "suspendUntilProduced" )]
						List<GroupRatio> suspendUntilProduced = new List<GroupRatio>();

						public UnitGroupID Group { get { return group; } }

						public int Count { get { return count; } }

						public List<GroupRatio> SuspendUntilProduced { get { return suspendUntilProduced; } }
					}

					public class GroupRatio
					{
						[FieldSerialize( "group" )]
						UnitGroupID group;

						[FieldSerialize( "ratio" )]
						float ratio;

						public UnitGroupID Group { get { return group; } }

						public float Ratio { get { return ratio; } }
					}

					public class GroupPause
					{
						[FieldSerialize( "group" )]
						UnitGroupID group;

						[FieldSerialize( "pauseSeconds" )]
						float pauseSeconds;

						public UnitGroupID Group { get { return group; } }

						public float PauseSeconds { get { return pauseSeconds; } }
					}
				}

				public class MagicManagementType
				{
					[FieldSerialize( "pauseSecondsBetweenCastingSpell" )]
					float pauseSecondsBetweenCastingSpell;

					public float PauseSecondsBetweenCastingSpell { get { return pauseSecondsBetweenCastingSpell; } }
				}

				/// <summary>How boldly units chase the bearer of the own flag.</summary>
				public class ReturnerManagementType
				{
					[FieldSerialize( "cowardice" )]
					float cowardice = 1;

					[FieldSerialize( "minimumChancesOfSuccess" )]
					float minimumChancesOfSuccess = 4.5f;

					public float Cowardice { get { return cowardice; } }

					public float MinimumChancesOfSuccess { get { return minimumChancesOfSuccess; } }
				}
			}
		}
	}
}
