/*
 * Runs a timed defensive challenge as a state machine stepped on each tick of the game map, which
 * the constructor subscribes to. Once both Player and AI exist, it sets a 600-second timer and a
 * target of three AI flag captures, and picks a medal text from the AI difficulty name. When Timer
 * becomes positive, it shows the task text. While waiting, reaching the capture target exits the
 * map, and the timer running out marks the mission won with that medal. Each ending moves to Idle,
 * where ticks do nothing more.
 */
using System;
using System.Linq;
using MapSciptFunctions;
using GameCommon;

using Engine;
using Engine.EntitySystem;
using Engine.MathEx;
using GameEntities;

namespace MapScript
{
    [Initializable]
    class MapScript : MapSciptFunctions.MapSciptFunctions
    {
        enum States
        {
            Start,
            Init,

            DefMode05_010,
            DefMode05_020,
            DefMode05_030,
            DefMode05_040,
            DefMode05_050,

            Idle,
        }

        /// <summary>
        /// Each tick tests the states in source order, so one tick can pass through several states;
        /// for example, Init moves straight on to DefMode05_020 in the same tick.
        /// </summary>
        States state = States.Start;

        int missionTime;
        int aiCaps;
        string medal = "";

        public MapScript()
        {
            GameEntities.GameMap.Instance.Tick += new Engine.EntitySystem.Entity.TickDelegate(OnTick);
        }

        void OnTick(Engine.EntitySystem.Entity tickingGameMap)
        {
            if (state == States.Start)
            {
                if (Player != null && AI != null)
                {
                    state = States.Init;
                    
                }
            }

            if (state == States.Init)
            {
                GameSpecific.ChallengeResultWindow.ShowStatistics((GameSpecific.ChallengeResultWindow.ShowStatisticsMode)Int32.MaxValue);
                aiCaps = 3;
                missionTime = 600;

                ShowTimerGUI(missionTime);

                // The checks run Bronze, then Silver, then Gold, and a later match overwrites an
                // earlier one, so a name containing both "Silver" and "Gold" gives the gold text.
                if (((AI)AI.Intellect).Difficulty.Name.Contains("Bronze"))
                {
                    medal = TextProvider.GetFromID("Bronzemedal_Won");
                }
                if (((AI)AI.Intellect).Difficulty.Name.Contains("Silver"))
                {
                    medal = TextProvider.GetFromID("Silvermedal_Won");
                }
                if (((AI)AI.Intellect).Difficulty.Name.Contains("Gold"))
                {
                    medal = TextProvider.GetFromID("Goldmedal_Won");
                }

                
                state = States.DefMode05_020;               
            }

            if (state == States.DefMode05_020)
            {
                if (Timer > 0)
                {
                    MakeTextBox(string.Format(TextProvider.GetFromID("06_Defensive_Task_01"), aiCaps), TextProvider.GetFromID("WinningConditons_Headline"));

                    state = States.DefMode05_030;
                }
            }

            if (state == States.DefMode05_030)
            {
                if (AIFlag.FlagStand.Caps == aiCaps)
                {
                    HideTimerGUI();
                    state = States.DefMode05_040;
                }

                // This check runs after the capture check, so if both hold in the same tick, the
                // state ends at DefMode05_050.
                if (Timer <= 0)
                {
                    HideTimerGUI();                    
                    state = States.DefMode05_050;
                }
            }

            // The end states move to Idle at once, so ExitMap and SetCurrentMissionWon each run on
            // only one tick.
            if (state == States.DefMode05_040)
            {
                GameWorld.Instance.ExitMap();
                state = States.Idle;
            }

            if (state == States.DefMode05_050)
            {
                GameSpecific.ChallengeResultWindow.SetCurrentMissionWon(medal);

                state = States.Idle;
            }
        }
    }
}
