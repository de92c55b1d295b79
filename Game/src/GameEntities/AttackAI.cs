using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities.CollectionEditorType;

namespace GameEntities
{
	public class AttackAIType : MoveAIType
	{
		List<PropertyIDFilterCollectionItem> targetPriorityPropertyIDFilters = new List<PropertyIDFilterCollectionItem>();

		/// <summary>Property IDs that make a target preferred, with their weights.</summary>
		public List<PropertyIDFilterCollectionItem> TargetPriorityPropertyIDFilters
		{
			get { return targetPriorityPropertyIDFilters; }
		}
	}

	/// <summary>
	/// An AI that fights: it goes to its target and fires its unit's weapons at it until the
	/// target dies. Each new target taken is announced through <see cref="Global"/>.
	/// </summary>
	public class AttackAI : MoveAI
	{
		public delegate void TargetChangeDelegate( MapObject target, Weapon weapon, WeaponType.WeaponMode weaponMode, Unit attacker, OrderableAI attackerAI );

		/// <summary>The events of all attacking AIs.</summary>
		public static class Global
		{
			public static event TargetChangeDelegate TargetChange;

			internal static void OnTargetChange( MapObject target, Weapon weapon, WeaponType.WeaponMode weaponMode, Unit attacker, OrderableAI attackerAI )
			{
				if( TargetChange != null )
					TargetChange( target, weapon, weaponMode, attacker, attackerAI );
			}
		}

		/// <summary>Go to the target and fight it.</summary>
		public class AttackOrder : MoveOrder
		{
			public AttackOrder( MapObject target )
				: base( target )
			{
			}
		}

		/// <summary>Go to the target, fighting the enemies met on the way; without a target the order
		/// ends at once.</summary>
		public class AggressiveMoveOrder : AttackOrder
		{
			public AggressiveMoveOrder( MapObject target )
				: base( target )
			{
			}
		}

		MapObject currentTarget;

		protected override bool OnMoveOrderTick( MoveOrder order, Unit unit, Vec3 destination )
		{
			MapObject target = order is AttackOrder ? order.Target : null;
			if( order is AggressiveMoveOrder )
				target = FindEnemyInRange( unit );
			if( target == null )
			{
				currentTarget = null;
				return false;
			}
			Dynamic dynamic = target as Dynamic;
			if( target.IsSetDeleted || ( dynamic != null && dynamic.IsDied ) )
			{
				if( order is AttackOrder )
					OrderDone();
				return true;
			}
			Weapon weapon = Weapon.GetReady( unit );
			WeaponType.WeaponMode mode = weapon != null ? weapon.Type.WeaponModes[ 0 ] : null;
			if( target != currentTarget )
			{
				currentTarget = target;
				Global.OnTargetChange( target, weapon, mode, unit, this );
			}
			float range = mode != null ? mode.Range : 0;
			if( !MoveTowards( unit, target.Position, range ) )
				return true;
			if( weapon != null && dynamic != null )
				weapon.Fire( mode, unit, dynamic );
			return true;
		}

		/// <summary>The nearest living unit of another faction within the weapon's range; null when none.</summary>
		MapObject FindEnemyInRange( Unit unit )
		{
			Weapon weapon = Weapon.GetReady( unit );
			if( weapon == null || Map.Instance == null )
				return null;
			float range = weapon.Type.WeaponModes[ 0 ].Range;
			MapObject best = null;
			float bestDistance = float.MaxValue;
			foreach( Entity entity in Map.Instance.Children )
			{
				Unit other = entity as Unit;
				if( other == null || other == unit || other.IsDied || other.Faction == null || other.Faction == Faction )
					continue;
				float distance = ( other.Position - unit.Position ).Length();
				if( distance <= range && distance < bestDistance )
				{
					best = other;
					bestDistance = distance;
				}
			}
			return best;
		}
	}
}
