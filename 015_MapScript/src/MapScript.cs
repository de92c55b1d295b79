/*
 * Runs a timed capture-the-flag challenge as a state machine driven by the map's tick event. It
 * waits for Player and AI, sets a 600 timer and a three-capture target, and picks medal text from
 * the AI difficulty name. Once the timer runs, it ends in Idle after either exiting the map or
 * marking the mission won.
 */
using System;
using System.Linq;
using Engine;
using GameEntities;
using GameCommon;
using Engine.MathEx;
using Engine.EntitySystem;
using Engine.Renderer;
using Engine.PhysicsSystem;
using MapSciptFunctions;
using Modules.CaptureTheFlag;

namespace MapScript
{
	//All classes that interact directly with the editor must be marked with the InitializableAttribute
	[InitializableAttribute]

	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		//define state enums
		enum States
		{
			Start,
			Init,
			OffMode02_010,
			OffMode02_020,
			OffMode02_030,
			OffMode02_040,
			OffMode02_050,
			Idle
          
        }

		/// <summary>
		/// The checks in OnTick are separate ifs, so a state set by one block is handled by later
		/// blocks in the same tick. For example, Init flows straight into OffMode02_020.
		/// </summary>
		States state = States.Start;
        int missionTime = 0;
        int playerCaps = 0;
        string medal = "";

		public MapScript()
		{
            // OnTick runs on every map tick. After Idle is reached, each tick falls through every
            // check.
            GameMap.Instance.Tick += OnTick;
            
        }

		void OnTick(Entity thisEntity)
        {
            #region INIT STATE
            if (state == States.Start)
            {
                if (Player != null && AI != null)
                {
                    state = States.Init;
                }
            }
            #endregion

            #region INIT
            if (state == States.Init)
            {
                GameSpecific.ChallengeResultWindow.ShowStatistics(GameSpecific.ChallengeResultWindow.ShowStatisticsMode.All);
                playerCaps = 3;
                missionTime = 600;
                ShowTimerGUI(missionTime);

                // get the AI Difficulty
                if (AI.Intellect.Difficulty.Name.Contains("Bronze"))
                {
                    medal = TextProvider.GetFromID("Bronzemedal_Won");
                }
                // Each difficulty check is independent, so the last match wins. A name containing
                // both Silver and Gold gets the gold text, and no match leaves medal empty.
                if (AI.Intellect.Difficulty.Name.Contains("Silver"))
                {
                    medal = TextProvider.GetFromID("Silvermedal_Won");
                }
                if (AI.Intellect.Difficulty.Name.Contains("Gold"))
                {
                    medal = TextProvider.GetFromID("Goldmedal_Won");
                }


                state = States.OffMode02_020;
            }

            #endregion


            #region OFFMODE 02 20 speed rundown
            if (state == States.OffMode02_020)
            {
                // Shows the task box once, as soon as Timer reads above zero.
                if (Timer > 0)
                {
                    MakeTextBox(string.Format(TextProvider.GetFromID("05_Offensive_Task_01"), playerCaps), TextProvider.GetFromID("WinningConditons_Headline"));
                    state = States.OffMode02_030;
                }
            }
            #endregion

            if (state == States.OffMode02_030)
            {
                if (Timer <= 0)
                {
                    HideTimerGUI();
                    state = States.OffMode02_040;
                }
                // This runs after the timeout check. With Timer at 0 and Caps at 3 on one tick,
                // the state goes to OffMode02_040 and then OffMode02_050, so the win is kept.
                if (PlayerFlag.FlagStand.Caps == playerCaps)
                {
                    HideTimerGUI();
                    state = States.OffMode02_050;
                }
            }

            #region LOOSER GAME
            if (state == States.OffMode02_040)
            {
                GameWorld.Instance.ExitMap();
                state = States.Idle;
            }
            #endregion

            #region WINNING MECHANISMEN
            if (state == States.OffMode02_050)
            {   
               GameSpecific.ChallengeResultWindow.SetCurrentMissionWon(medal);
                state = States.Idle;
            }
            #endregion
        }
    }
}
