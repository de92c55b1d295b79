namespace PhysicsSetup
{
	internal static class ContactGroupSetup
	{
		public static void ConfigureContactGroups()
		{
			// Clear all 32 groups first so only the pairs enabled below can contact.
			for (int i = 0; i < 32; i++)
			{
				Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroup(i, false);
			}
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(0, "castAll");
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroup(0, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(1, "collision");
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(2, "dynamic");
			// The dynamic group touches itself and the collision group; the castOnly groups set
			// below touch only one or both of those.
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(2, 2, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(2, 1, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.DefaultDynamicContactGroup = 2;
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(3, "noContact");
			Engine.PhysicsSystem.PhysicsWorld.Instance.NoContactGroup = 3;
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(4, "castOnlyCollision");
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(4, 1, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(5, "castOnlyDynamic");
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(5, 2, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(6, "castOnlyContact");
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(6, 1, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(6, 2, true);
		}
	}
}
