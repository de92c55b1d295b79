using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using GameEntities.CollectionEditorType;

namespace GameEntities
{
	/// <summary>
	/// A weapon kind: its modes of fire, each with its effects (damage, scaled by the target's
	/// property IDs), the time between shots and the range. The type file sets one mode.
	/// </summary>
	public class WeaponType : EntityType
	{
		/// <summary>An effect of a shot.</summary>
		public class Effect
		{
			float damage;
			List<PropertyIDFilterCollectionItem> propertyIDFilters = new List<PropertyIDFilterCollectionItem>();

			public float Damage
			{
				get { return damage; }
				set { damage = value; }
			}

			/// <summary>The product of the multipliers of the filters that the property IDs match.</summary>
			public float GetPropertyIDFilteredMultiplier( List<EntityTypeCollectionItem<PropertyIDType>> propertyIDs )
			{
				float multiplier = 1;
				foreach( PropertyIDFilterCollectionItem filter in propertyIDFilters )
					foreach( EntityTypeCollectionItem<PropertyIDType> propertyID in propertyIDs )
						if( propertyID.EntityType == filter.EntityType )
							multiplier *= filter.Multiplier;
				return multiplier;
			}
		}

		public class WeaponMode
		{
			List<Effect> effects = new List<Effect>();
			float betweenFireTime = 1;
			float range;

			public List<Effect> Effects
			{
				get { return effects; }
			}

			public float BetweenFireTime
			{
				get { return betweenFireTime; }
				set { betweenFireTime = value; }
			}

			public float Range
			{
				get { return range; }
				set { range = value; }
			}
		}

		[FieldSerialize( "damage" )]
		float damage;

		[FieldSerialize( "betweenFireTime" )]
		float betweenFireTime = 1;

		[FieldSerialize( "range" )]
		float range;

		List<WeaponMode> weaponModes;

		public List<WeaponMode> WeaponModes
		{
			get
			{
				if( weaponModes == null )
				{
					WeaponMode mode = new WeaponMode();
					Effect effect = new Effect();
					effect.Damage = damage;
					mode.Effects.Add( effect );
					mode.BetweenFireTime = betweenFireTime;
					mode.Range = range;
					weaponModes = new List<WeaponMode>();
					weaponModes.Add( mode );
				}
				return weaponModes;
			}
		}
	}

	/// <summary>A weapon of a unit (one per weapon slot of its type), ready again after each
	/// shot once the mode's time between shots has passed.</summary>
	public class Weapon : Entity
	{
		[TypeField]
		WeaponType type = null;

		float reloadTimeRemaining;

		public new WeaponType Type { get { return type; } }

		/// <summary>The unit's weapon, created the first time it is asked for; null for an unarmed unit.</summary>
		internal static Weapon GetReady( Unit unit )
		{
			foreach( Entity child in unit.Children )
				if( child is Weapon )
					return (Weapon)child;
			ArmedUnitType armed = unit.Type as ArmedUnitType;
			if( armed == null || armed.Weapons.Count == 0 || armed.Weapons[ 0 ].EntityType == null )
				return null;
			Weapon weapon = (Weapon)Entities.Instance.Create( armed.Weapons[ 0 ].EntityType, unit );
			weapon.PostCreate();
			return weapon;
		}

		/// <summary>A shot at the target when the weapon is ready: each effect's damage, multiplied
		/// by the target's property IDs.</summary>
		internal void Fire( WeaponType.WeaponMode mode, Unit shooter, Dynamic target )
		{
			if( reloadTimeRemaining > 0 )
				return;
			reloadTimeRemaining = mode.BetweenFireTime;
			float damage = 0;
			foreach( WeaponType.Effect effect in mode.Effects )
				damage += effect.Damage * effect.GetPropertyIDFilteredMultiplier( target.Type.PropertyIDs );
			target.DoDamage( shooter, damage );
		}

		protected override void OnTick()
		{
			base.OnTick();
			if( reloadTimeRemaining > 0 )
				reloadTimeRemaining -= TickDelta;
		}
	}
}
