/*
 * Runs one capture-the-flag mission as a state machine that the map's tick advances. The
 * constructor limits which spell towers each side may build and then subscribes OnTick. Each tick
 * first waits until both Player and AI exist, then shows all statistics and picks the medal text
 * from the AI difficulty name. It then shows the welcome box and waits for a flag stand to reach
 * three captures. An AI win exits the map, a player win records the mission as won, and both end
 * in Idle.
 */
using System;
using System.Linq;
using Engine;
using Engine.MathEx;
using Engine.EntitySystem;
using Engine.Renderer;
using Engine.PhysicsSystem;
using Engine.FileSystem;
using Engine.UISystem;
using Engine.MapSystem;
using Engine.Utils;
using Game;
using Modules.CaptureTheFlag;

using MapSciptFunctions;
using GameCommon;
using GameEntities;
using GameSpecific;

namespace MapScript
{
    [Initializable]
    class MapScript : MapSciptFunctions.MapSciptFunctions
    {
        /// <summary>
        /// Stays empty if the difficulty name contains none of the three words; if it contains
        /// several, the later check overwrites the earlier, so Gold beats Silver and Bronze.
        /// </summary>
        string medal = "";

        //Spell Towers
        enum Towers
        {
            SpellTowerA_Speed = 0,
            SpellTowerB_Neutralize = 1,
            SpellTowerC_Protection = 2,
            /// <summary>
            /// Takes the implicit value 3, following C.
            /// </summary>
            SpellTowerD_Damage
        }

        //States
        enum States
        {
            Start = 0,
            Init,
            Spell03_10,
            Spell03_20,
            Spell03_30,
            Spell03_40,
            Idle
        }

        /// <summary>
        /// The checks in OnTick are sequential ifs, not else-ifs, so one tick can fall through
        /// several states.
        /// </summary>
        States state;

        public MapScript()
        {
            state = States.Start;

            //Limit buildings
            //SpellTower A: Player
            //SpellTower D: AI
            CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = delegate(int tower, bool player, ref int limit)
            {
                // The delegate sets limit by reference: the player may build two of tower A, the
                // AI two of tower D, and zero of every other type.
                if (player)
                {
                    if (tower == (int)Towers.SpellTowerA_Speed)
                        limit = 2;
                    else
                        limit = 0;
                }
                else
                {
                    if (tower == (int)Towers.SpellTowerD_Damage)
                        limit = 2;
                    else
                        limit = 0;
                }
            };

            //Start the tick
            GameMap.Instance.Tick += OnTick;
        }

        private void OnTick(Entity tickingGameMap)
        {
            if (state == States.Start)
            {
                if (this.Player != null && this.AI != null)
                    state = States.Init;
            }

            if (state == States.Init)
            {
                // Show all statistics
                ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.All);

                //Set the medal note
                //Difficulty of the AI = difficulty of the mission
                if (this.AI.Intellect.Difficulty.Name.Contains("Bronze"))
                {
                    medal = TextProvider.GetFromID("Bronzemedal_Won");
                }
                if (this.AI.Intellect.Difficulty.Name.Contains("Silver"))
                {
                    medal = TextProvider.GetFromID("Silvermedal_Won");
                }
                if (this.AI.Intellect.Difficulty.Name.Contains("Gold"))
                {
                    medal = TextProvider.GetFromID("Goldmedal_Won");
                }

                state = States.Spell03_10;
            }

            if (state == States.Spell03_10)
            {
                this.MakeTextBox(TextProvider.GetFromID("03_Spell_03_Welcome"), TextProvider.GetFromID("Welcome_Headline"));
                state = States.Spell03_20;
            }
            if (state == States.Spell03_20)
            {
                // Both flags are checked in order, so if both reach three captures on the same
                // tick, the AI check runs last and the mission counts as lost.
                if (this.PlayerFlag.FlagStand.Caps == 3)
                {
                    state = States.Spell03_40;
                }
                if (this.AIFlag.FlagStand.Caps == 3)
                {
                    state = States.Spell03_30;
                }
            }
            if (state == States.Spell03_30)
            {
                // The AI's win leaves the map without recording any result.
                GameWorld.Instance.ExitMap();
                state = States.Idle;
            }
            if (state == States.Spell03_40)
            {
                ChallengeResultWindow.SetCurrentMissionWon(medal);
                state = States.Idle;
            }
        }
    }
}
