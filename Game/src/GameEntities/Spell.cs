using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;

namespace GameEntities
{
	/// <summary>A spell kind: the resource it spends, how much, and the time before it can be
	/// cast again.</summary>
	public class SpellType : EntityType
	{
		[FieldSerialize( "resource" )]
		ResourceType resource;

		[FieldSerialize( "resourceExpense" )]
		float resourceExpense;

		[FieldSerialize( "recoveryTime" )]
		float recoveryTime;

		public ResourceType Resource
		{
			get { return resource; }
		}

		public float ResourceExpense
		{
			get { return resourceExpense; }
		}

		public float RecoveryTime
		{
			get { return recoveryTime; }
		}
	}

	/// <summary>
	/// A spell of a magician, of the class its type names (SpellSpawnType: SpellSpawn ...). It is
	/// possible while it exists, has recovered, the magician has the resource for it and no
	/// listener of <see cref="DeliverSpellPossible"/> forbids it. It is an entity, a child of its
	/// magician, and goes with it.
	/// </summary>
	public class Spell : Entity
	{
		public delegate void DeliverSpellPossibleDelegate( Spell spell, MagicianUnit unit, ref bool possible );

		public static event DeliverSpellPossibleDelegate DeliverSpellPossible;

		[TypeField]
		SpellType type = null;
		MagicianUnit owner;
		bool exists = true;
		float recoveryTimeRemaining;
		Vec3 targetPosition = new Vec3( float.NaN, float.NaN, float.NaN );

		public new SpellType Type { get { return type; } }

		public MagicianUnit Owner { get { return owner; } }

		public bool Exists
		{
			get { return exists; }
			set { exists = value; }
		}

		public float RecoveryTimeRemaining
		{
			get { return recoveryTimeRemaining; }
		}

		public void SetRecoveryTimeRemaining( float value )
		{
			recoveryTimeRemaining = value;
		}

		/// <summary>The place the spell is cast at; NaN when none is set.</summary>
		public Vec3 TargetPosition
		{
			get { return targetPosition; }
		}

		public void SetTarget( Vec3 position )
		{
			targetPosition = position;
		}

		public bool IsPossible
		{
			get
			{
				bool possible = exists && recoveryTimeRemaining <= 0 && !owner.IsSetDeleted && OnIsPossible();
				if( possible && type.Resource != null )
				{
					ResourceRegenerator regenerator = ResourceRegenerator.Get( owner, type.Resource );
					possible = regenerator != null && regenerator.Resource >= type.ResourceExpense;
				}
				if( DeliverSpellPossible != null )
					DeliverSpellPossible( this, owner, ref possible );
				return possible;
			}
		}

		protected virtual bool OnIsPossible()
		{
			return true;
		}

		/// <summary>Casts the spell when possible: spends the resource, starts the recovery.</summary>
		public bool Perform()
		{
			if( !IsPossible )
				return false;
			if( type.Resource != null )
			{
				ResourceRegenerator regenerator = ResourceRegenerator.Get( owner, type.Resource );
				regenerator.Resource -= type.ResourceExpense;
			}
			recoveryTimeRemaining = type.RecoveryTime;
			if( owner.ActiveSpell == this )
				owner.ActiveSpell = null;
			OnPerform();
			return true;
		}

		protected virtual void OnPerform()
		{
		}

		protected override void OnTick()
		{
			base.OnTick();
			if( recoveryTimeRemaining > 0 )
				recoveryTimeRemaining = Math.Max( 0, recoveryTimeRemaining - TickDelta );
		}

		internal static Spell Create( SpellType type, MagicianUnit owner )
		{
			Spell spell = (Spell)Entities.Instance.Create( type, owner );
			spell.owner = owner;
			spell.PostCreate();
			return spell;
		}
	}

	/// <summary>A spell cast on a unit, friend or enemy as its type says.</summary>
	public class SpellOnTargetType : SpellType
	{
		public enum TargetFactionType
		{
			Any,
			Friend,
			Enemy,
		}

		[FieldSerialize( "targetFaction" )]
		TargetFactionType targetFaction;

		public TargetFactionType TargetFaction
		{
			get { return targetFaction; }
		}
	}

	public class SpellOnTarget : Spell
	{
		Unit target;

		public new SpellOnTargetType Type { get { return (SpellOnTargetType)base.Type; } }

		public Unit Target { get { return target; } }

		public void SetTarget( Unit target )
		{
			this.target = target;
		}

		/// <summary>Possible with a living target of the faction the type asks for.</summary>
		protected override bool OnIsPossible()
		{
			if( target == null || target.IsSetDeleted || target.IsDied )
				return true;
			if( Type.TargetFaction == SpellOnTargetType.TargetFactionType.Friend )
				return target.Faction == Owner.Faction;
			if( Type.TargetFaction == SpellOnTargetType.TargetFactionType.Enemy )
				return target.Faction != Owner.Faction;
			return true;
		}
	}

	public class SpellAddInfluenceType : SpellOnTargetType
	{
		[FieldSerialize( "influenceType" )]
		InfluenceType influenceType;

		[FieldSerialize( "influenceTime" )]
		float influenceTime;

		public InfluenceType InfluenceType
		{
			get { return influenceType; }
		}

		/// <summary>How long the influence lasts, in seconds.</summary>
		public float InfluenceTime
		{
			get { return influenceTime; }
		}
	}

	/// <summary>Puts its influence on the target unit.</summary>
	public class SpellAddInfluence : SpellOnTarget
	{
		public new SpellAddInfluenceType Type { get { return (SpellAddInfluenceType)base.Type; } }

		/// <summary>Possible before a target is chosen; a chosen target must take the influence.</summary>
		protected override bool OnIsPossible()
		{
			return Target == null || ( base.OnIsPossible() && Influence.IsCanAdd( Type.InfluenceType, Target, Owner ) );
		}

		protected override void OnPerform()
		{
			Influence.Add( Type.InfluenceType, Target, Type.InfluenceTime, Owner );
		}
	}

	public class SpellSpawnType : SpellType
	{
		[FieldSerialize( "unitType" )]
		UnitType unitType;

		/// <summary>The unit the spell creates.</summary>
		public UnitType UnitType
		{
			get { return unitType; }
		}
	}

	/// <summary>Creates a unit of its type, of the magician's faction (the unit gets the intellect
	/// of its type's AI): at the nearest open spawn point of the faction, or beside
	/// the magician when the faction has no spawn point. With all of them closed it is not possible.</summary>
	public class SpellSpawn : Spell
	{
		public delegate void CreateUnitDelegate( Unit unit, float time, ResourceType resourceType, MagicianUnit magician );

		/// <summary>The events of all spawn spells.</summary>
		public static class Global
		{
			public static event CreateUnitDelegate CreateUnit;

			internal static void OnCreateUnit( Unit unit, float time, ResourceType resourceType, MagicianUnit magician )
			{
				if( CreateUnit != null )
					CreateUnit( unit, time, resourceType, magician );
			}
		}

		public new SpellSpawnType Type { get { return (SpellSpawnType)base.Type; } }

		protected override bool OnIsPossible()
		{
			Vec3 place;
			return Type.UnitType != null && Owner.SpawnedUnits.Count < Owner.Type.MaxSpawnedUnits && GetPlace( out place );
		}

		bool GetPlace( out Vec3 place )
		{
			place = Owner.Position + Vec3.XAxis * 2;
			bool any = false;
			float best = float.MaxValue;
			foreach( Entity entity in Map.Instance.Children )
			{
				SpawnPoint point = entity as SpawnPoint;
				if( point == null || point.Faction != Owner.Faction || point.IsSetDeleted )
					continue;
				any = true;
				float distance = ( point.Position - Owner.Position ).LengthSqr();
				if( point.NumberSpawnSlots > 0 && distance < best )
				{
					best = distance;
					place = point.Position;
				}
			}
			return !any || best != float.MaxValue;
		}

		protected override void OnPerform()
		{
			Vec3 place;
			GetPlace( out place );
			Unit unit = (Unit)Entities.Instance.Create( Type.UnitType, Map.Instance );
			unit.Position = place;
			unit.Faction = Owner.Faction;
			unit.PostCreate();
			Owner.AddSpawnedUnit( unit );
			Global.OnCreateUnit( unit, Simulation.TickTime, Type.Resource, Owner );
		}
	}

	public class SpellConstructBuildingType : SpellType
	{
		[FieldSerialize( "buildingType" )]
		UnitType buildingType;

		/// <summary>The building the spell constructs.</summary>
		public UnitType BuildingType
		{
			get { return buildingType; }
		}
	}

	/// <summary>Constructs its building at the place it is cast at (SetTarget): first the
	/// construction site is announced, which then gives way to the building.</summary>
	public class SpellConstructBuilding : Spell
	{
		public delegate void BuildingConstructedDelegate( MapObject building, Unit builder );
		public delegate void ConstructionSiteConstructedDelegate( MapObject site, MapObjectType buildingType, Unit unit );

		public static event BuildingConstructedDelegate BuildingConstructed;
		public static event ConstructionSiteConstructedDelegate ConstructionSiteConstructed;

		/// <summary>The object being placed while the player chooses a building place; null otherwise.</summary>
		public static MapObject[] ChoosingBuildingPlace;

		public new SpellConstructBuildingType Type { get { return (SpellConstructBuildingType)base.Type; } }

		/// <summary>Possible before its place is chosen (the player chooses it in the game window).</summary>
		protected override bool OnIsPossible()
		{
			return Type.BuildingType != null;
		}

		protected override void OnPerform()
		{
			Unit site = Construct();
			if( ConstructionSiteConstructed != null )
				ConstructionSiteConstructed( site, Type.BuildingType, Owner );
			site.SetDeleted();
			Unit building = Construct();
			SetTarget( new Vec3( float.NaN, float.NaN, float.NaN ) );
			if( BuildingConstructed != null )
				BuildingConstructed( building, Owner );
		}

		Unit Construct()
		{
			Unit building = (Unit)Entities.Instance.Create( Type.BuildingType, Map.Instance );
			building.Position = TargetPosition;
			building.Faction = Owner.Faction;
			building.PostCreate();
			return building;
		}
	}
}
