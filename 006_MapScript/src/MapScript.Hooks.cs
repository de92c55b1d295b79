using Engine.EntitySystem;
using GameEntities;

namespace MapScript
{
    partial class MapScript
    {
        /// <summary>
        /// A unit the enemy spawns attacks the player's production building, as soon as its intellect
        /// is given (a spawned unit gets it right after its creation, before its first tick).
        /// </summary>
        private void PostCreate( Entity entity, bool loaded )
        {
            Unit unit = (Unit)entity;
            if( unit.Faction == Player.Faction )
            {
                return;
            }
            Entity.TickDelegate attack = null;
            attack = delegate( Entity sender )
            {
                unit.Tick -= attack;
                if( unit.Intellect is AttackAI )
                {
                    ( (AttackAI)unit.Intellect ).Order = new AttackAI.AttackOrder( Player );
                }
            };
            unit.Tick += attack;
        }
    }
}
