/*
 * Sets up the physics world's contact groups once, before anything is simulated. The loop first
 * resets every group index below PhysicsWorld.MaxContactGroups. Each named group then gets its
 * name, and only the listed pairs are enabled. Three groups are also stored on the world as the
 * default group for dynamic bodies and the no-contact group. The reset must come first: run later,
 * it would undo the pairs enabled here.
 */
using Engine.PhysicsSystem;

namespace PhysicsSetup
{
	internal static class ContactGroupSetup
	{
		public static void ConfigureContactGroups()
		{
			// Clear all 32 groups first so only the pairs enabled below can contact.
			for (int i = 0; i < PhysicsWorld.MaxContactGroups; i++)
			{
				PhysicsWorld.Instance.SetupContactGroup(i, false);
			}
			PhysicsWorld.Instance.SetContactGroupName((int)ContactGroup.CastAll, "castAll");
			// CastAll is the only group set up through the single-group call with true, the same
			// call the loop uses with false. The other groups are enabled pair by pair.
			PhysicsWorld.Instance.SetupContactGroup((int)ContactGroup.CastAll, true);
			PhysicsWorld.Instance.SetContactGroupName((int)ContactGroup.Collision, "collision");
			PhysicsWorld.Instance.SetContactGroupName((int)ContactGroup.Dynamic, "dynamic");
			// The dynamic group touches itself and the collision group; the castOnly groups set
			// below touch only one or both of those.
			PhysicsWorld.Instance.SetupContactGroups((int)ContactGroup.Dynamic, (int)ContactGroup.Dynamic, true);
			PhysicsWorld.Instance.SetupContactGroups((int)ContactGroup.Dynamic, (int)ContactGroup.Collision, true);
			// Bodies that get no explicit group fall back to Dynamic through this property.
			PhysicsWorld.Instance.DefaultDynamicContactGroup = (int)ContactGroup.Dynamic;
			PhysicsWorld.Instance.SetContactGroupName((int)ContactGroup.NoContact, "noContact");
			// No SetupContactGroups call names NoContact, so after the reset it keeps no enabled
			// pair from this method.
			PhysicsWorld.Instance.NoContactGroup = (int)ContactGroup.NoContact;
			PhysicsWorld.Instance.SetContactGroupName((int)ContactGroup.CastOnlyCollision, "castOnlyCollision");
			PhysicsWorld.Instance.SetupContactGroups((int)ContactGroup.CastOnlyCollision, (int)ContactGroup.Collision, true);
			PhysicsWorld.Instance.SetContactGroupName((int)ContactGroup.CastOnlyDynamic, "castOnlyDynamic");
			PhysicsWorld.Instance.SetupContactGroups((int)ContactGroup.CastOnlyDynamic, (int)ContactGroup.Dynamic, true);
			PhysicsWorld.Instance.SetContactGroupName((int)ContactGroup.CastOnlyContact, "castOnlyContact");
			// CastOnlyContact is the one cast group paired with both Collision (here) and Dynamic
			// (next line).
			PhysicsWorld.Instance.SetupContactGroups((int)ContactGroup.CastOnlyContact, (int)ContactGroup.Collision, true);
			PhysicsWorld.Instance.SetupContactGroups((int)ContactGroup.CastOnlyContact, (int)ContactGroup.Dynamic, true);
		}
	}
}
