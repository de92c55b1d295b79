using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using GameEntities.CollectionEditorType;

namespace GameEntities
{
	public class MagicianUnitType : UnitType
	{
		[FieldSerialize( "spells" )]
		string spellNames = "";

		[FieldSerialize( "maxSpawnedUnits" )]
		int maxSpawnedUnits = int.MaxValue;

		List<EntityTypeCollectionItem<SpellType>> spells;

		/// <summary>The spells of the unit, in their order (the type file names them, separated by
		/// spaces).</summary>
		public List<EntityTypeCollectionItem<SpellType>> Spells
		{
			get
			{
				if( spells == null )
				{
					spells = new List<EntityTypeCollectionItem<SpellType>>();
					foreach( string name in spellNames.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ) )
						spells.Add( EntityTypeCollectionItem<SpellType>.Parse( name ) );
				}
				return spells;
			}
		}

		/// <summary>How many spawned units the magician may have at once.</summary>
		public int MaxSpawnedUnits
		{
			get { return maxSpawnedUnits; }
		}
	}

	/// <summary>
	/// A unit that casts spells (the production building of a faction): it holds one spell of
	/// each spell type of its type, the spell chosen to cast, and the units its spells spawned.
	/// </summary>
	public class MagicianUnit : Unit
	{
		[TypeField]
		MagicianUnitType type = null;

		List<Spell> spells = new List<Spell>();
		List<Unit> spawnedUnits = new List<Unit>();
		Spell activeSpell;

		public new MagicianUnitType Type { get { return type; } }

		public List<Spell> Spells
		{
			get { return spells; }
		}

		public List<Unit> SpawnedUnits
		{
			get { return spawnedUnits; }
		}

		/// <summary>The spell waiting for its target or place; null when none.</summary>
		public Spell ActiveSpell
		{
			get { return activeSpell; }
			set { activeSpell = value; }
		}

		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );
			foreach( EntityTypeCollectionItem<SpellType> item in type.Spells )
				if( item.EntityType != null )
					spells.Add( Spell.Create( item.EntityType, this ) );
		}

		/// <summary>Counts a unit that a spell of this magician spawned, as long as it lives.</summary>
		internal void AddSpawnedUnit( Unit unit )
		{
			spawnedUnits.Add( unit );
			unit.Destroying += delegate( Entity entity )
			{
				spawnedUnits.Remove( (Unit)entity );
			};
		}
	}
}
