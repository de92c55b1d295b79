/*
 * Declares enumerations for the physics system: force kinds by coordinate frame and point of
 * application, contact groups, and bit flags for shape pairs.
 */
using Engine.MathEx;

namespace Engine.PhysicsSystem
{
	public enum ForceType
	{
		Local,
		Global,
		LocalTorque,
		GlobalTorque,
		LocalAtLocalPos,
		LocalAtGlobalPos,
		GlobalAtLocalPos,
		GlobalAtGlobalPos,
	}

	public enum ContactGroup
	{
		CastAll,
		Collision,
		Dynamic,
		NoContact,
		CastOnlyCollision,
		CastOnlyDynamic,
		CastOnlyContact,

		CustomUserGroup1,
		CustomUserGroup2,
		CustomUserGroup3,
		CustomUserGroup4,
		CustomUserGroup5,
		CustomUserGroup6,
		CustomUserGroup7,
		CustomUserGroup8,
	}

	/// <summary>
	/// Bit flags, so a value of 0 means no flag is set.
	/// </summary>
	[global::System.Flags]
	public enum ShapePairFlags
	{
		DisableContacts = 1,
	}
}
