/*
 * Tracks which enemy units are attacking units of the owner's faction, keeping one attack order
 * per attacker and a second view of the same orders grouped by the attacked unit.
 * OnAttackTargetChanged is the handler for AttackAI.Global.TargetChange and Delete unsubscribes
 * it. Each call replaces the attacker's order and then rebuilds the grouped view from scratch, so
 * both collections stay consistent.
 */
#region Using directives
using System;
using System.Collections.Generic;

using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.MathEx;
using Engine.Utils;
using Engine.PhysicsSystem;
using GameEntities;
#endregion

namespace Modules.CaptureTheFlag
{
	public partial class CaptureTheFlagProductionBuildingAI : AI
	{
		#region ArtificialPlayerClass

		protected partial class ArtificialPlayerClass
		{
			private partial class AttackResponder
			{
				#region AttackOrder

				/// <summary>
				/// Fixed record of one attack, with damage figures computed once when the order is
				/// created.
				/// </summary>
				internal class AttackOrder
				{
					Unit attacker;
					Unit target;
					Weapon weapon;
					WeaponType.WeaponMode weaponMode;
					float damagePerShot;
					float damagePerSecond;
					/// <summary>
					/// Damage the attacked unit deals back to the attacker per second, the reverse
					/// of damagePerSecond.
					/// </summary>
					float targetDamagePerSecond;

					public AttackOrder( Unit attacker, Unit target, Weapon weapon, WeaponType.WeaponMode weaponMode, float damagePerShot, float damagePerSecond, float targetDamagePerSecond )
					{
						this.attacker = attacker;
						this.target = target;
						this.weapon = weapon;
						this.weaponMode = weaponMode;
						this.damagePerShot = damagePerShot;
						this.damagePerSecond = damagePerSecond;
						this.targetDamagePerSecond = targetDamagePerSecond;
					}

					/// <summary>Unit which attacks.</summary>
					public Unit Attacker
					{
						get { return attacker; }
					}

					/// <summary>Unit which is attacked.</summary>
					public Unit Target
					{
						get { return target; }
					}

					public Weapon Weapon
					{
						get { return weapon; }
					}

					public WeaponType.WeaponMode WeaponMode
					{
						get { return weaponMode; }
					}

					public float DamagePerShot
					{
						get { return damagePerShot; }
					}

					public float DamagePerSecond
					{
						get { return damagePerSecond; }
					}

					public float TargetDamagePerSecond
					{
						get { return targetDamagePerSecond; }
					}
				}

				#endregion

				////////////////////////////////////////////////////////
				// Methods
				////////////////////////////////////////////////////////

				#region Methods

				#region GetUnitOfFaction

				Unit GetUnitOfFaction( MapObject target, FactionType faction )
				{
					// Yields null for non-units, units without an intellect, or units of any other
					// faction.
					Unit unit = target as Unit;
					if( unit == null || unit.Intellect == null || unit.Intellect.Faction != faction )
						return null;
					return unit;
				}

				#endregion

				#region OnAttackTargetChanged

				void OnAttackTargetChanged( MapObject target, Weapon weapon, WeaponType.WeaponMode weaponMode, Unit attacker, OrderableAI attackerAI )
				{
					var attackOrders = (Dictionary<Unit, AttackOrder>)this.attackOrders;
					var targetOrders = (Dictionary<Unit, List<AttackOrder>>)attacksByTarget;
					FactionType faction = ( (Intellect)owner ).Faction;

					// attacks of own units are not tracked
					if( GetUnitOfFaction( attacker, faction ) != null )
						return;

					// A deleted attacker with no order has nothing to clean up; one that has an
					// order falls through so the Remove below drops it.
					if( attacker.IsSetDeleted && !attackOrders.ContainsKey( attacker ) )
						return;

					// Removing first keeps at most one order per attacker, since Dictionary.Add
					// below throws on an existing key.
					attackOrders.Remove( attacker );

					Unit unit = GetUnitOfFaction( target, faction );

					// When the new target is not an own-faction unit, or no weapon or mode is
					// given, the attacker just ends up with no order.
					if( unit != null && weapon != null && weaponMode != null )
					{
						float damagePerShot = Methods.DamageOnTargetPerShot( attacker.Type, unit.Type );
						float damagePerSecond = Methods.DamageOnTargetPerSecond( attacker.Type, unit.Type );
						float targetDamagePerSecond = Methods.DamageOnTargetPerSecond( unit.Type, attacker.Type );

						// Orders are kept only when the target has nonzero maximum life and each
						// shot deals some damage.
						if( unit.Type.LifeMax != 0 && damagePerShot != 0 )
						{
							attackOrders.Add( attacker, new AttackOrder( attacker, unit, weapon, weaponMode,
								damagePerShot, damagePerSecond, targetDamagePerSecond ) );
						}
					}

					// rebuild the attacks grouped by attacked unit
					targetOrders.Clear();
					// Rebuilt from attackOrders on every call, so a unit with no remaining
					// attackers disappears; attackers A and B both on unit X give X -> [A, B].
					foreach( var item in attackOrders )
					{
						List<AttackOrder> attacks;
						if( !targetOrders.TryGetValue( item.Value.Target, out attacks ) )
						{
							attacks = new List<AttackOrder>();
							targetOrders.Add( item.Value.Target, attacks );
						}
						attacks.Add( item.Value );
					}
				}

				#endregion

				#region Delete

				/// <summary>
				/// Without this the global event keeps calling this responder after its owner is
				/// gone.
				/// </summary>
				private void Delete( Entity sender )
				{
					AttackAI.Global.TargetChange -= OnAttackTargetChanged;
				}

				#endregion

				#endregion
			}

			private partial class ReturnerManager
			{
			}
		}

		#endregion
	}
}
