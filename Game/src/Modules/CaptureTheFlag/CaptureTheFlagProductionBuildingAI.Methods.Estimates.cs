/*
 * Estimates combat and movement for the AI. It computes a unit type's or weapon mode's damage per
 * second against a target type, and sums a ratio of mutual kill rates for a group of units
 * attacking one target. It also computes travel time from straight-line distance and top speed,
 * and sorts unit lists in place by distance or by that travel time. Travel time is infinity for
 * units whose type lacks body movement or has zero max velocity.
 */
using System.Collections.Generic;
using System.Linq;
using Engine.MathEx;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	public partial class CaptureTheFlagProductionBuildingAI : AI
	{
		protected partial class ArtificialPlayerClass
		{
			//протоптанный алгоритм расчета: что с какой вероятностью проиграет, если атакует с текущего места
			public static partial class Methods
			{
				/// <summary>
				/// Scans every mode of every weapon slot and keeps the highest damage and its mode.
				/// The strict comparison keeps the first mode on ties. A non-armed type, or one
				/// whose modes all deal zero, gives 0 and a null mode.
				/// </summary>
				static float GetDamagePerSecond( UnitType unitType, MapObjectExtendedType target, bool realEID, out WeaponType.WeaponMode bestWeaponMode )
				{
					var result = 0.0f;
					bestWeaponMode = null;

					if( unitType is ArmedUnitType )
					{
						var weaponTypes = ( ( ArmedUnitType )unitType ).Weapons;

						foreach( var slot in weaponTypes )
						{
							foreach( var mode in slot.EntityType.WeaponModes )
							{
								var damage = GetDamagePerSecond( mode, target, realEID );
								if( result < damage )
								{
									bestWeaponMode = mode;
									result = damage;
								}
							}
						}
					}

					return result;
				}

				static float GetDamagePerSecond( WeaponType.WeaponMode weaponMode, MapObjectExtendedType target, bool realEID )
				{
					var result = 0.0f;

					foreach( var effect in weaponMode.Effects )
					{
						var multiplier = 1.0f;
						// The property filter is applied only when a target is given and the
						// effect deals damage, so a null target counts raw damage.
						if( target != null && effect.Damage != 0 )
							multiplier = effect.GetPropertyIDFilteredMultiplier( target.PropertyIDs );

						result += effect.Damage * multiplier;//🐀 doubt - AI will think, that armor quickly ended
					}

					// With realEID the summed damage is returned per shot rather than per second.
					// For example, damage 30 with BetweenFireTime 2 gives 15, or 30 when realEID
					// is set.
					var betweenFireTime = 1f;
					if( !realEID )
						betweenFireTime = weaponMode.BetweenFireTime;

					return result / betweenFireTime;
				}

				public static float ChancesOfSuccess( List<Unit> units, Unit target, float cowardice )
				{
					var result = 0.0f;

					//velues between (0..1]
					//0 - two units on to two units - 50/50
					//1 - stately
					//infinity - more than one group vs one group can win
					foreach( var unit in units )
					{
						// Each unit adds the share of target life it removes per second, divided
						// by the cowardice-scaled share of its own life the target removes. For
						// example, 10/s against 100 life gives 0.1, and 5/s against 50 life with
						// cowardice 1 gives 0.1, so the unit adds 1. An empty list gives 0.
						var denominator = DamageOnTargetPerSecond( unit.Type, target.Type ) / target.Life;
						var numerator = cowardice * DamageOnTargetPerSecond( target.Type, unit.Type ) / unit.Life;

						// A harmless target or zero cowardice ends the sum at infinity.
						if( numerator == 0.0f )
							return float.PositiveInfinity;

						result += denominator / numerator;
					}

					return result;
				}

				public static float ETA( Unit unit, Vec3 target )
				{
					return ETA( unit, unit.Position, target, 0.0f );
				}

				/// <summary>The method returns estimated time to destination
				///Время достижения цели.</summary>
				public static float ETA( Unit unit, Vec3 target, float reachedRange )
				{
					return ETA( unit, unit.Position, target, reachedRange );
				}

				static float ETA( Unit unit, Vec3 unitPosition, Vec3 target, float reachedRange )
				{
					var eta = 0f;

					if( unit.Type is UnitWithBodyMovementType )
					{
						if( ( ( UnitWithBodyMovementType )unit.Type ).BodyMovementModuleProperties.MaxVelocity == 0 )
							return float.PositiveInfinity;

						// Subtracting reachedRange stops the estimate at the range edge, and a
						// unit already inside range gets 0.
						var distance = ( target - unitPosition ).LengthFast() - reachedRange;
						eta = distance / ( ( UnitWithBodyMovementType )unit.Type ).BodyMovementModuleProperties.MaxVelocity;
						if( eta < 0.0f )
							eta = 0.0f;
					}
					else
						eta = float.PositiveInfinity;

					return eta;
				}

				public static float TimeToKill( Unit unit, Dynamic target )
				{
					return ETAPlusTimeToKill( unit, target, false );
				}

				public static float ETAPlusTimeToKill( Unit unit, Dynamic target )
				{
					return ETAPlusTimeToKill( unit, target, true );
				}

				public class Sort
				{
					public static void ByDistance( Vec3 position, List<Unit> units )
					{
						Methods.Sort.ByDistance( position, units, false );
					}

					/// <summary>
					/// Here the position is the travel target, with zero reached range.
					/// </summary>
					public static void ByETA( Vec3 position, List<Unit> units )
					{
						Methods.Sort.ByDistance( position, units, true );
					}

					static void ByDistance( Vec3 position, List<Unit> units, bool ETA_instead_of_Length )
					{
						// A stable sort: units at equal distance (on one spot at 0, or unreachable at
						// infinity) keep their input order.
						var orderedUnits = units.OrderBy( unit => ETA_instead_of_Length ? Methods.ETA( unit, position ) : ( unit.Position - position ).LengthFast() ).ToList();

						// Refilling the caller's list, instead of returning a new one, lets every
						// holder of that list see the new order.
						units.Clear();
						foreach( var item in orderedUnits )
							units.Add( item );
					}
				}
			}

			private partial class CachedUnitInfo
			{
				private object data;
				private object owner;
				private float value;
			}
		}
	}
}
