/*
 * Reports whether the controlled magician's spawn spell for a given unit type exists, and lazily
 * builds cached read-only lists of the unit types that configured spell indices spawn. The full
 * list orders builder, then fighters, then capper. The intermediate list holds only fighter types.
 */
#region Using Directives

using GameEntities;
using Engine.EntitySystem;
using Engine;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;

#endregion

namespace Modules.CaptureTheFlag
{
	//AI for player's production building (for situation when the player is artificial).

	public partial class CaptureTheFlagProductionBuildingAI : AI
	{
		protected partial class ArtificialPlayerClass
		{
			private partial class UnitProduction
			{
				public bool IsSpawnSpellExists( UnitType unitType )
				{
					if( owner.ControlledObject == null )
						return false;

					MagicianUnit magician = owner.ControlledObject;
					for( int n = 0; n < magician.Spells.Count; n++ )
					{
						SpellSpawn spellSpawn = magician.Spells[ n ] as SpellSpawn;
						if( spellSpawn == null )
							continue;
						// Casting to object forces a reference comparison, so only the same
						// UnitType instance matches, bypassing any overloaded equality operator.
						if( (object)spellSpawn.Type.UnitType != (object)unitType )
							continue;
						// The first matching spawn spell decides the result; later matches are
						// never checked.
						return magician.Spells[ n ].Exists;
					}

					return false;
				}

				public ReadOnlyCollection<UnitType> UnitTypes
				{
					get
					{
						// Built once, so index changes after first access are not reflected.
						if( unitTypes == null )
						{
							List<UnitType> list = new List<UnitType>();
							list.Add( GetSpawnUnitType( builderSpellIndex ) );
							foreach( int index in fighterSpellIndices )
								list.Add( GetSpawnUnitType( index ) );
							list.Add( GetSpawnUnitType( capperSpellIndex ) );
							unitTypes = new ReadOnlyCollection<UnitType>( list );
						}
						return (ReadOnlyCollection<UnitType>)unitTypes;
					}
				}

				public ReadOnlyCollection<UnitType> IntermediateUnitTypes
				{
					get
					{
						// An empty cached list is rebuilt, so with no fighter indices every access
						// allocates anew.
						if( intermediateUnitTypes == null || ( (ReadOnlyCollection<UnitType>)intermediateUnitTypes ).Count == 0 )
						{
							List<UnitType> list = new List<UnitType>();
							foreach( int index in fighterSpellIndices )
								list.Add( GetSpawnUnitType( index ) );
							intermediateUnitTypes = new ReadOnlyCollection<UnitType>( list );
						}
						return (ReadOnlyCollection<UnitType>)intermediateUnitTypes;
					}
				}
			}
		}
	}
}
