/*
 * Helpers for the capture-the-flag AI. They pick which unit should go for a flag and which weapon
 * mode a unit type should use, and they wrap GetDamagePerSecond for per-shot or per-second damage
 * figures. The nested magic class declares the spell set it works with.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.PhysicsSystem;
using Engine.UISystem;
using Engine.Utils;
using GameCommon;
using GameEntities;
using GameEntities.CollectionEditorType;
using Engine.FileSystem;

namespace Modules.CaptureTheFlag
{
	public partial class CaptureTheFlagProductionBuildingAI : GameEntities.AI
	{
		protected partial class ArtificialPlayerClass
		{
			public static partial class Methods
			{
				[MethodImpl( MethodImplOptions.NoInlining )]
				public static Unit GetEarliestAt( Flag flag, List<Unit> units )
				{
					// The loop below returns the first list entry that passes the filter, so the
					// result depends on the order the ByETA call leaves.
					Sort.ByETA( flag.Position, units );
					foreach( Unit unit in units )
					{
						bool ignore = false;
						// A unit is skipped if any of its type's property IDs has the same entity
						// type as any of the flag stand's ignore filters.
						foreach( EntityTypeCollectionItem<PropertyIDType> property in unit.Type.PropertyIDs )
						{
							foreach( EntityTypeCollectionItem<PropertyIDType> prop in flag.FlagStand.Type.IgnoreFlagPropertyIDFilters )
							{
								if( property.EntityType == prop.EntityType )
								{
									ignore = true;
									break;
								}
							}
						}
						if( !ignore )
							return unit;
					}
					// Reached when the list is empty or every unit is filtered out.
					return null;
				}

				[MethodImpl( MethodImplOptions.NoInlining )]
				public static WeaponType.WeaponMode GetBestWeaponMode( UnitType shooterType )
				{
					// A null target gives the choice of mode no particular target type.
					return DamageOn( shooterType, null );
				}

				[MethodImpl( MethodImplOptions.NoInlining )]
				private static WeaponType.WeaponMode DamageOn( UnitType shooterType, MapObjectExtendedType targetType )
				{
					WeaponType.WeaponMode weaponMode = null;
					GetDamagePerSecond( shooterType, targetType, false, out weaponMode );
					return weaponMode;
				}

				[MethodImpl( MethodImplOptions.NoInlining )]
				public static float DamageOnTargetPerShot( UnitType shooterType, MapObjectExtendedType targetType )
				{
					WeaponType.WeaponMode w = null;
					// This and the per-second method differ only in the boolean passed to
					// GetDamagePerSecond.
					return GetDamagePerSecond( shooterType, targetType, true, out w );
				}
				[MethodImpl( MethodImplOptions.NoInlining )]
				public static float DamageOnTargetPerSecond( UnitType shooterType, MapObjectExtendedType targetType )
				{
					WeaponType.WeaponMode w = null;
					return GetDamagePerSecond( shooterType, targetType, false, out w );
				}
			}

			protected partial class MagicManagementClass
			{
				/// <summary>
				/// Four groups of four in declared order, so the implicit values are 0–3 Damage,
				/// 4–7 Neutralize, 8–11 Protection and 12–15 Speed. Reordering the members changes
				/// these numbers.
				/// </summary>
				protected enum Spells
				{
					Damage01_High_Damage,
					Damage02_Shot_Blocker,
					Damage03_Grenade,
					Damage04_Time_Bomb,

					Neutralize01_Ice,
					Neutralize02_Magic_Resistance,
					Neutralize03_Freeze_Region,
					Neutralize04_Block_Magic,

					Protection01_Shield,
					Protection02_Heal,
					Protection03_Shelter,
					Protection04_Regeneration,

					Speed01_Boost,
					Speed02_Burden,
					Speed03_Haste,
					Speed04_Slow_Motion
				}
			}
		}
	}
}
