/*
 * Runs a one-way state machine for a capture-the-flag map, driven by the map's Tick event, and
 * sets how many of each tower type each side may build. Once the player and AI exist, it shows the
 * statistics window, picks the medal text from the AI difficulty name and shows a welcome box. It
 * then watches both flag stands. Three captures by the AI exits the map, and three by the player
 * marks the mission won with the chosen medal. The state checks run one after another in each
 * tick, so a single tick can pass through several states.
 */
using System;
using System.Linq;

namespace MapScript
{
    using Engine;
    using Engine.EntitySystem;
    using Engine.FileSystem;
    using Engine.MathEx;
    using GameCommon;
    using GameEntities;
    using GameSpecific;
    using Modules.CaptureTheFlag;
    using MapSciptFunctions;

    [Initializable]
    class MapScript : global::MapSciptFunctions.MapSciptFunctions
    {
        /// <summary>
        /// States only move forward, and Idle is terminal, so once it is reached every block in
        /// OnTick stays inactive.
        /// </summary>
        private enum States : int { Start = 0, Init, Spell11_10, Spell11_20, Spell11_30, Spell11_40, Idle }
        /// <summary>
        /// The ordinals are compared with the tower number that the limit delegate receives, so
        /// tower 3 is the damage tower and tower 1 is the neutralize tower.
        /// </summary>
        private enum Towers : int { SpellTowerA_Speed = 0, SpellTowerB_Neutralize, SpellTowerC_Protection, SpellTowerD_Damage,}
		States state;
        /// <summary>
        /// Set during Init from the difficulty name and passed on only when the player wins.
        /// </summary>
        string medal = "";

        public MapScript()
        {
           
            state = States.Start;
          
            // The player may build only up to two damage towers and the opponent only up to two
            // neutralize towers; every other tower type gets a limit of zero.
            // Installed in the constructor so the limits are in place before any building is
            // produced.
            CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = delegate(int tower, bool player, ref int limit)
            {
                if (player)
                {
                    if (tower == (int)Towers.SpellTowerD_Damage)
                    {
                        limit = 2;
                    }
                    else
                    {
                        limit = 0;
                    }
                }
                else
                {
                    if (tower == (int)Towers.SpellTowerB_Neutralize)
                    {
                        limit = 2;
                    }
                    else
                    {
                        limit = 0;
                    }
                }
            };
                          
			GameMap.Instance.Tick += OnTick;
			
		}

		private void OnTick( Engine.EntitySystem.Entity tickingGameMap )
		{
            // Stays in Start, and is rechecked on each tick, until both Player and AI are set.
            if (state == States.Start && Player != null && AI != null)
            {
                state = States.Init;

            }
            
           // -----------------------------------------------------------------------------

            if (state == States.Init)
            {                
                ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.AULIS_DEMO);//for aible to set the challenge result
             
                // The three checks are independent. If the name contains several of these words,
                // the last match (Gold) wins, and if it contains none, the medal is left
                // unchanged.
                if (AI.Intellect.Difficulty.Name.Contains("Bronze"))
                {
                    medal = TextProvider.GetFromID("Bronzemedal_Won");
                }
                if (AI.Intellect.Difficulty.Name.Contains("Silver"))
                {
                    medal = TextProvider.GetFromID("Silvermedal_Won");
                }

                if (AI.Intellect.Difficulty.Name.Contains("Gold"))
                {
                    medal = TextProvider.GetFromID("Goldmedal_Won");
                }
                
                state = States.Spell11_10;
            }

            if (state == States.Spell11_10)
            {                
                MakeTextBox(TextProvider.GetFromID("03_Spell_11_Welcome"), TextProvider.GetFromID("Welcome_Headline"));
                state = States.Spell11_20;
            }

           // -----------------------------------------------------------------------------
            if (state == States.Spell11_20)
            {
                // The test is for exactly three captures. If both flags reach three in the same
                // tick, the AI check runs second, so the exit path is taken.
                if (PlayerFlag.FlagStand.Caps == 3)
                {
                    state = States.Spell11_40;
                }
                if (AIFlag.FlagStand.Caps == 3)
                {
                    state = States.Spell11_30;
                }
            }

            // --------------------------------------------------------------------
            if (state == States.Spell11_30)
            {
                // An AI win only leaves the map and records no mission result.
                GameWorld.Instance.ExitMap();
                state = States.Idle;
            }

            // --------------------------------------------------------------------
            if (state == States.Spell11_40)
            {
                ChallengeResultWindow.SetCurrentMissionWon(medal);
                state = States.Idle;
            }

        }

    }
}
