/*
 * Drives a computer-controlled player in capture-the-flag and links three tick- and event-driven
 * helpers to the building's controlled object. Each tick, the player step refreshes production and
 * hands every spawned unit, as one group, to a fixed chain of order-givers. Spell sharing watches
 * which object is emphasized and lends that magician's construct-building spells to the player.
 * Builder cleanup listens to the global building-constructed event and marks units of the AI's
 * faction for deletion. It unsubscribes when the controlled object is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Engine;
using Engine.Utils;
using Engine.MathEx;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.PhysicsSystem;

namespace Modules.CaptureTheFlag
{
public partial class CaptureTheFlagProductionBuildingAI : GameEntities.AI
{

protected partial class ArtificialPlayerClass
{
    private sealed partial class PlayerStep
    {
        /// <summary>
        /// Runs one decision pass, or returns early without giving orders.
        /// </summary>
        public void OnTick(Entity building)
        {
            var owner = (ArtificialPlayerClass)player;

            // Waits for an enemy flag while flags exist on the map; with no flags at all, play
            // goes on.
            if( owner.Production.EnemyFlag == null && Flag.Flags.Count > 0 )
                return;

            // With a difficulty set, the pass is skipped until the pause has run from the
            // building's creation. Building created 10 s after the map with a 30 s pause: skipped
            // until tick time reaches 40.
            var difficulty = ((GameEntities.AI)ai).Difficulty as CaptureTheFlagProductionBuildingAIType.ArtificialPlayerType.CaptureTheFlagProductionBuildingAIDifficultyType;
            if( difficulty != null &&
                building.CreateTime - Map.Instance.CreateTime + difficulty.PauseSecondsInitially > GameEntities.Simulation.TickTime )
                return;

            ((ProductionScheduler)owner.productionScheduler).UpdateProduction();

            // Copies the spawned units so the order-givers get their own list rather than the
            // production collection.
            var unitsList = new List<GameEntities.Unit>();
            foreach( var unit in owner.Production.SpawnedUnits )
                unitsList.Add( unit );

            // All units form a single group. Every helper below receives the same array.
            var groups = new List<GameEntities.Unit>[1];
            groups[ 0 ] = unitsList;

            ((AttackResponder)owner.attackResponder).FireBack( groups );
            ((AttackResponder)owner.attackResponder).SendInterceptors( groups );
            ((ReturnerManager)owner.returnerManager).OrderUpdate( groups );
            ((FlagGroupCommander)owner.flagGroupCommander).AssignFlagOrders( groups );
            ((BuilderCommander)owner.builderCommander).AssignBuilderOrders( groups );
            // Fighter orders come last, after the more specific roles above have taken their pick.
            owner.AttackPlanner.AssignFighterOrders( groups );
        }
    }
}

    /// <summary>
    /// Constructing this object only starts a chain of nested constructors. The innermost one keeps
    /// itself alive through a subscription on the controlled object's Tick.
    /// </summary>
    private class PlayerSpellSharing
    {
        public PlayerSpellSharing(CaptureTheFlagProductionBuildingAI productionBuildingAI)
        {
         new SpellSharingSetup(productionBuildingAI); }private class SpellSharingSetup
        {
            public SpellSharingSetup(CaptureTheFlagProductionBuildingAI productionBuildingAI)
        {
         new SpellSharing(productionBuildingAI); }private class SpellSharing
            {
                /// <summary>
                /// Last emphasized object seen, and the magician whose spells are currently lent,
                /// if any.
                /// </summary>
                object emphasizedObject; object spellOwner;
            public SpellSharing(CaptureTheFlagProductionBuildingAI productionBuildingAI)
            {
                SpellSharingHandlers handlers = new SpellSharingHandlers();
                handlers.playerUnit = productionBuildingAI.ControlledObject;
                handlers.owner = this;
                // Kept as one delegate instance so the same handler can later be removed from
                // Destroying with -=.
                handlers.destroyingHandler = new Entity.DestroyingDelegate(handlers.OnCasterDestroying);
                productionBuildingAI.ControlledObject.Tick += handlers.UpdateSharedSpells;
            }
private sealed class SpellSharingHandlers
{
 public object playerUnit; public object destroyingHandler; public object owner;public SpellSharingHandlers()
{
}public void OnCasterDestroying(Entity caster)
{
    // Unsubscribes first, so a destroyed caster never calls back again.
    caster.Destroying -= (Entity.DestroyingDelegate)destroyingHandler;

    foreach( var spell in ((GameEntities.MagicianUnit)caster).Spells )
    {
        if( spell is GameEntities.SpellConstructBuilding )
            ((GameEntities.MagicianUnit)playerUnit).Spells.Remove(spell);
    }
}

/// <summary>
/// Does work only when the emphasized object changes. On other ticks it returns after a single
/// comparison.
/// </summary>
public void UpdateSharedSpells(Entity sender)
{
    var spellSharing = (SpellSharing)owner;

    if( GameEntities.GameMap.Instance.GameTypeHandler == null )
        return;
    // Reference comparison, so re-emphasizing the same object does nothing. Emphasizing nothing
    // after something still counts as a change.
    if( spellSharing.emphasizedObject == GameEntities.GameMap.Instance.GameTypeHandler.EmphasizedObject )
        return;

    spellSharing.emphasizedObject = GameEntities.GameMap.Instance.GameTypeHandler.EmphasizedObject;

    //remove from last caster
    if( spellSharing.spellOwner != null )
    {
        if( playerUnit is GameEntities.MagicianUnit )
        {
            foreach( var spell in ((GameEntities.MagicianUnit)spellSharing.spellOwner).Spells )
            {
                if( spell is GameEntities.SpellConstructBuilding )
                    ((GameEntities.MagicianUnit)playerUnit).Spells.Remove(spell);
            }
        }
        ((Entity)spellSharing.spellOwner).Destroying -= (Entity.DestroyingDelegate)destroyingHandler;
        // Cleared even if the new emphasis shares nothing, so a stale owner never keeps its
        // Destroying hook.
        spellSharing.spellOwner = null;
    }

    // Shares only between magician units of the same faction; a unit without an intellect is
    // skipped, and so is the player's own unit, which would get its own spells.
    if( spellSharing.emphasizedObject != null &&
        spellSharing.emphasizedObject is GameEntities.MagicianUnit &&
        spellSharing.emphasizedObject != GameEntities.PlayerAvatar.AssociatedObject &&
        ((GameEntities.Unit)spellSharing.emphasizedObject).Intellect != null &&
        ((GameEntities.Unit)spellSharing.emphasizedObject).Intellect.Faction == ((GameEntities.Unit)playerUnit).Intellect.Faction &&
        playerUnit is GameEntities.MagicianUnit )
    {
        // Every construct-building spell is added. A magician without such spells leaves
        // spellOwner null, and no Destroying hook is set.
        foreach( var spell in ((GameEntities.MagicianUnit)spellSharing.emphasizedObject).Spells )
        {
            if( spell is GameEntities.SpellConstructBuilding )
            {
                spellSharing.spellOwner = (GameEntities.MagicianUnit)spellSharing.emphasizedObject;
                ((GameEntities.MagicianUnit)GameEntities.PlayerAvatar.AssociatedObject).Spells.Add(spell);
            }
        }

        // Hooking Destroying lets the lent spells be taken back if the caster dies while still
        // emphasized.
        if( spellSharing.spellOwner != null )
            ((Entity)spellSharing.spellOwner).Destroying += (Entity.DestroyingDelegate)destroyingHandler;
    }
}
}
			}
		}
    }

    private partial class Planning
    {
        private object VRcJIsOtl;

		internal class BuilderCleanup
		{
			/// <summary>Deletes the units of the faction that construct a building.</summary>
			public BuilderCleanup(CaptureTheFlagProductionBuildingAI ai)
			{
				FactionCleanup cleanup = new FactionCleanup();
				cleanup.owner = ai;
				cleanup.faction = ai.Faction;
				// BuildingConstructed is a static event, so this handler stays subscribed until it
				// is removed explicitly.
				cleanup.buildingConstructedHandler = new GameEntities.SpellConstructBuilding.BuildingConstructedDelegate(cleanup.DeleteUnitOfFaction);
				GameEntities.SpellConstructBuilding.BuildingConstructed += (GameEntities.SpellConstructBuilding.BuildingConstructedDelegate)cleanup.buildingConstructedHandler;
				// The controlled object's destruction is the only point where the static
				// subscription is dropped.
				ai.ControlledObject.Destroying += cleanup.OnDestroying;
			}

			private sealed class FactionCleanup
			{
 /// <summary>
 /// Faction is stored as object, so the comparison below checks references, not values.
 /// </summary>
 public object owner; public object faction; public object buildingConstructedHandler;public FactionCleanup()
{
}public void DeleteUnitOfFaction(MapObject cloud, GameEntities.Unit unit)
{
    // Marks the unit for deletion rather than deleting it right away; a unit without an
    // intellect belongs to no faction.
    if( unit.Intellect != null && unit.Intellect.Faction == this.faction )
    	unit.SetShouldDelete();
}

public void OnDestroying(Entity sender)
{
	// Uses the stored delegate, because a freshly created one would not match the subscribed
	// handler.
	GameEntities.SpellConstructBuilding.BuildingConstructed -= ((GameEntities.SpellConstructBuilding.BuildingConstructedDelegate)this.buildingConstructedHandler);
}
			}
		}
	
		private partial class I8HlXsb73Gf6oRnIjpG
		{
			private object VRcJIsOtl;
		}
    }
}

}
