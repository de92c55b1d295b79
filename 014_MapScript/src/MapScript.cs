/*
 * Runs this capture-the-flag challenge map as a state machine driven by the map's tick. The
 * constructor sets per-side building limits and hooks OnTick. Once Player and AI exist, OnTick
 * picks a medal text from the AI difficulty name and shows a welcome box. It then waits until one
 * side's flag stand reaches three captures: an AI win exits the map, and a player win reports the
 * mission won with that medal. The checks are separate ifs, not else-ifs, so several states can
 * advance within one tick.
 */
using System;
using System.Linq;
using GameCommon;
using GameEntities;
using Engine.EntitySystem;
using Engine.MathEx;
using Game;


using MapSciptFunctions;

namespace MapScript
{
    [Initializable]
    class MapScript : MapSciptFunctions.MapSciptFunctions
    {
        enum States
        {
            Start = 0,

            Init,
            Spell12_10,
            Spell12_20,
            Spell12_30,
            Spell12_40,

            Idle
        }
        States state;

        public MapScript()
        {
            state = States.Start;
            // The player may build only Damage spell towers, at most two, and the AI only
            // Protection spell towers, at most two; every other tower type is limited to zero.
            Modules.CaptureTheFlag.CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = delegate(int tower, bool player, ref int limit)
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
                    if (tower == (int)Towers.SpellTowerC_Protection)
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
        private enum Towers
        {
            SpellTowerA_Speed = 0,
            SpellTowerB_Neutralize = 1,
            SpellTowerC_Protection = 2,
            SpellTowerD_Damage = 3
        }

        string medal = "";
        private void OnTick(Engine.EntitySystem.Entity tickingGameMap)
        {


            // Stays in Start until both Player and AI are set, so Init never reads AI.Intellect
            // through a null reference.
            if ((state == States.Start) && (Player != null) && (AI != null))
            {

                state = States.Init;
            }

            if (state == States.Init)
            {

                GameSpecific.ChallengeResultWindow.ShowStatistics((GameSpecific.ChallengeResultWindow.ShowStatisticsMode)int.MaxValue);
                // Later matches overwrite earlier ones, so a name containing both "Silver" and
                // "Gold" yields the gold text; with no match, medal keeps its initial value.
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




                state = States.Spell12_10;
            }
            if (state == States.Spell12_10)
            {

                MakeTextBox(TextProvider.GetFromID("03_Spell_12_Welcome"), TextProvider.GetFromID("Welcome_Headline"));
                state = States.Spell12_20;
            }


            if (state == States.Spell12_20)
            {

                if (PlayerFlag.FlagStand.Caps == 3)
                {
                    state = States.Spell12_40;
                }
                // This check runs after the player check, so if both sides reach three captures in
                // the same tick, the AI win takes precedence.
                if (AIFlag.FlagStand.Caps == 3)
                {
                    state = States.Spell12_30;

                }




            }
            if (state == States.Spell12_30)
            {

                GameWorld.Instance.ExitMap();
                state = States.Idle;
            }


            // Idle matches no branch, so the win is reported only once.
            if (state == States.Spell12_40)
            {

                GameSpecific.ChallengeResultWindow.SetCurrentMissionWon(medal);
                state = States.Idle;
            }

        }
    }
}
