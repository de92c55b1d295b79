using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities.CollectionEditorType;

namespace GameEntities
{
	/// <summary>A side of the game: its name (the type's) and its colour.</summary>
	public class FactionType : EntityType
	{
		[FieldSerialize( "color" )]
		ColorValue color = new ColorValue( 1, 1, 1 );

		public ColorValue Color
		{
			get { return color; }
			set { color = value; }
		}
	}

	/// <summary>An object that belongs to a faction.</summary>
	public interface IFactioned
	{
		FactionType Faction { get; }
	}

	public class UnitType : DynamicType
	{
		[FieldSerialize( "initialAI" )]
		AIType initialAI;

		/// <summary>The AI that controls a unit of this type from its creation.</summary>
		public AIType InitialAI
		{
			get { return initialAI; }
		}
	}

	/// <summary>
	/// An object of a faction that an intellect controls (a player, an AI, or none).
	/// </summary>
	public class Unit : Dynamic, IFactioned
	{
		[TypeField]
		UnitType type = null;

		[FieldSerialize( "faction" )]
		FactionType faction;

		Intellect intellect;

		public new UnitType Type { get { return type; } }

		public FactionType Faction
		{
			get { return faction; }
			set { faction = value; }
		}

		/// <summary>The intellect that controls the unit; a replaced intellect lets the unit go
		/// and is deleted.</summary>
		public Intellect Intellect
		{
			get { return intellect; }
			set
			{
				if( intellect == value )
					return;
				Intellect old = intellect;
				intellect = value;
				if( old != null && old.ControlledObject == this )
				{
					old.ControlledObject = null;
					old.SetShouldDelete();
				}
				if( intellect != null )
					intellect.ControlledObject = this;
			}
		}

		/// <summary>A unit without an intellect gets one of its type's initial AI, of its faction.</summary>
		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );
			if( intellect != null || type.InitialAI == null )
				return;
			Intellect initial = (Intellect)Entities.Instance.Create( type.InitialAI, World.Instance );
			initial.Faction = faction;
			Intellect = initial;
			initial.PostCreate();
		}

		protected override void OnDestroy()
		{
			if( intellect != null && intellect.ControlledObject == this )
				intellect.SetShouldDelete();
			base.OnDestroy();
		}
	}

	/// <summary>The movement of a unit type that walks: its speed.</summary>
	public class UnitWithBodyMovementType : UnitType
	{
		public class BodyMovementModulePropertiesType
		{
			float maxVelocity;

			public float MaxVelocity
			{
				get { return maxVelocity; }
				set { maxVelocity = value; }
			}
		}

		[FieldSerialize( "maxVelocity" )]
		float maxVelocity;

		BodyMovementModulePropertiesType bodyMovementModuleProperties = new BodyMovementModulePropertiesType();

		public BodyMovementModulePropertiesType BodyMovementModuleProperties
		{
			get { return bodyMovementModuleProperties; }
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
			bodyMovementModuleProperties.MaxVelocity = maxVelocity;
		}
	}

	/// <summary>A unit that walks (MoveAI moves it).</summary>
	public class UnitWithBodyMovement : Unit
	{
	}

	/// <summary>A unit type that carries weapons.</summary>
	public class ArmedUnitType : UnitWithBodyMovementType
	{
		[FieldSerialize( "weapon" )]
		WeaponType weapon;

		List<EntityTypeCollectionItem<WeaponType>> weapons;

		/// <summary>The weapon slots (the type file names one weapon).</summary>
		public List<EntityTypeCollectionItem<WeaponType>> Weapons
		{
			get
			{
				if( weapons == null )
				{
					weapons = new List<EntityTypeCollectionItem<WeaponType>>();
					if( weapon != null )
						weapons.Add( new EntityTypeCollectionItem<WeaponType>( weapon ) );
				}
				return weapons;
			}
		}
	}

	/// <summary>A unit that walks and fights (AttackAI fires its weapons).</summary>
	public class ArmedUnit : UnitWithBodyMovement
	{
	}
}
