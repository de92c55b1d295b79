/*
 * Runs a tick-driven script for a capture-the-flag map. The constructor hides seven spells for
 * both sides and subscribes OnTick to the map's Tick event. Once Player and AI exist, OnTick sets
 * a 90-second timer and a target of 3 flag captures, picks the medal text from the AI difficulty
 * name, restores the spells and shows an info box. It then loops: whenever the timer runs out, it
 * flags every Destroyer and Disruptor unit on both sides for deletion and restarts the timer.
 * Reaching the capture target ends in a win for the player or a map exit for the AI.
 */
using System;
using Engine;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.SoundSystem;
using Engine.UISystem;
using Engine.MapSystem;
using GameCommon;
using GameEntities;
using GameSpecific;
using Modules.CaptureTheFlag;

namespace MapScript
{
    [GameCommon.Initializable]
    class MapScript : MapSciptFunctions.MapSciptFunctions
    {
        /// <summary>
        /// OnTick tests these states in consecutive if blocks. A state set in one block is
        /// therefore handled by a later block in the same tick, so Init through Delete04_040 all
        /// run in the first tick where both sides exist.
        /// </summary>
        enum States
        {
            Start,
            Init,
            Delete04_010,
            Delete04_020,
            Delete04_030,
            Delete04_040,
            Delete04_050,
            Delete04_060,
            Delete04_070,
            Delete04_080,
            Delete04_090,
            Idle,
        }

        /// <summary>
        /// Starts as Start, the enum's default value.
        /// </summary>
        States state;
        int capsToWinMission;
        /// <summary>
        /// Seconds per round between unit purges. It is set to 90 in the Init step and passed to
        /// ShowTimerGUI at the start and again after each purge.
        /// </summary>
        float timeToDeleteSomething;
        /// <summary>
        /// Medal text passed to SetCurrentMissionWon. It keeps its initial value if the AI
        /// difficulty name contains none of the three medal words.
        /// </summary>
        string medal = "";

        /// <summary>
        /// Both sides lose the seven listed spells until the Delete04_020 step turns them back on.
        /// </summary>
        public MapScript()
        {
            AI.Spells[(int)Spells.Petrify].Exists = false;
            AI.Spells[(int)Spells.Explosion].Exists = false;
            AI.Spells[(int)Spells.Fear].Exists = false;
            AI.Spells[(int)Spells.Sight].Exists = false;
            AI.Spells[(int)Spells.Bash].Exists = false;
            AI.Spells[(int)Spells.SMIDAS].Exists = false;
            AI.Spells[(int)Spells.Kamikaze].Exists = false;

            Player.Spells[(int)Spells.Petrify].Exists = false;
            Player.Spells[(int)Spells.Explosion].Exists = false;
            Player.Spells[(int)Spells.Fear].Exists = false;
            Player.Spells[(int)Spells.Sight].Exists = false;
            Player.Spells[(int)Spells.Bash].Exists = false;
            Player.Spells[(int)Spells.SMIDAS].Exists = false;
            Player.Spells[(int)Spells.Kamikaze].Exists = false;

            GameMap.Instance.Tick += OnTick;
        }

        private void OnTick( Entity tickingGameMap )
        {
            // Waits until both Player and AI are set, because every later step dereferences them.
            if( state == States.Start && Player != null && AI != null )
                state = States.Init;

            if( state == States.Init )
            {
                ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.INFINITE);

                timeToDeleteSomething = 90.0f;
                capsToWinMission = 3;

                ShowTimerGUI(timeToDeleteSomething);


                // The three checks are not exclusive. A name containing both Silver and Gold ends
                // with the Gold text, because each later match overwrites medal.
                if (AI.Intellect.Difficulty.Name.Contains("Bronze") == true)
                    medal = TextProvider.GetFromID("Bronzemedal_Won");

                if (AI.Intellect.Difficulty.Name.Contains("Silver") == true)
                    medal = TextProvider.GetFromID("Silvermedal_Won");

                if (AI.Intellect.Difficulty.Name.Contains("Gold") == true)
                    medal = TextProvider.GetFromID("Goldmedal_Won");

                state = States.Delete04_020;
            }

            if( state == States.Delete04_020 )
            {
                AI.Spells[(int)Spells.Petrify].Exists = true;
                AI.Spells[(int)Spells.Explosion].Exists = true;
                AI.Spells[(int)Spells.Fear].Exists = true;
                AI.Spells[(int)Spells.Sight].Exists = true;
                AI.Spells[(int)Spells.Bash].Exists = true;
                AI.Spells[(int)Spells.SMIDAS].Exists = true;
                AI.Spells[(int)Spells.Kamikaze].Exists = true;

                Player.Spells[(int)Spells.Petrify].Exists = true;
                Player.Spells[(int)Spells.Explosion].Exists = true;
                Player.Spells[(int)Spells.Fear].Exists = true;
                Player.Spells[(int)Spells.Sight].Exists = true;
                Player.Spells[(int)Spells.Bash].Exists = true;
                Player.Spells[(int)Spells.SMIDAS].Exists = true;
                Player.Spells[(int)Spells.Kamikaze].Exists = true;
                state = States.Delete04_030;
            }

            if( state == States.Delete04_030 )
            {
                MakeTextBox(TextProvider.GetFromID("09_DeleteMode_04_Info"), TextProvider.GetFromID("Advice_Headline"));
                state = States.Delete04_040;
            }

            // Player captures are tested after AI captures, so if both reach the target in the
            // same tick, the win branch is taken. The timer test comes last; if it fires in that
            // same tick, it replaces the result with Delete04_050, which returns here so the
            // captures are checked again on the next tick.
            if( state == States.Delete04_040 )
            {
                if (AIFlag.FlagStand.Caps == capsToWinMission)
                {
                    state = States.Delete04_080;
                }

                if (PlayerFlag.FlagStand.Caps == capsToWinMission)
                {
                    state = States.Delete04_090;
                }


                if (Timer <= 0.0f)
                {
                    ShowTimerGUI(timeToDeleteSomething);
                    state = States.Delete04_050;
                }
            }

            if( state == States.Delete04_050 )
            {
                // Each spawned unit on either side whose type name matches one of these names is
                // flagged through SetShouldDelete.
                string[] unitNames = new string[] { "Destroyer", "Disruptor"};
                foreach (string unitName in unitNames)
                {
                    for (int i = 0; i < Player.SpawnedUnits.Count; i++)
                    {
                        if( Player.SpawnedUnits[i].Type.Name == unitName)
                        {
                            Player.SpawnedUnits[i].SetShouldDelete();
                        }
                    }

                    for (int i = 0; i < AI.SpawnedUnits.Count; i++)
                    {
                        if (AI.SpawnedUnits[i].Type.Name == unitName)
                        {
                            AI.SpawnedUnits[i].SetShouldDelete();
                        }
                    }
                }
                state = States.Delete04_040;
            }

            // The AI reached the capture target, so the map is left without recording a win.
            if( state == States.Delete04_080 )
            {
                GameWorld.Instance.ExitMap();
                state = States.Idle;
            }

            // The player reached the capture target, and the mission is recorded as won with the
            // medal chosen at Init. Idle matches no branch, so the script stops acting.
            if( state == States.Delete04_090 )
            {
                ChallengeResultWindow.SetCurrentMissionWon(medal);
                state = States.Idle;
            }
        }
    }
}
