/*
 * Runs one mission as a state machine driven by the map's Tick event. The constructor turns off
 * spells 0 to 6 for both sides and subscribes OnTick. Each tick waits for Player and AI, sets a
 * three-capture goal, picks medal text from the AI difficulty, shows a welcome box and turns
 * spells 0, 4 and 6 back on. It then watches both flag stands until one reaches the goal, ending
 * in exit or win.
 */
using System;
using Engine.EntitySystem;
using GameCommon;
using GameEntities;
using GameSpecific;

namespace MapScript
{
	[Initializable]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		public MapScript()
		{
			AI.Spells[0].Exists = false;
			AI.Spells[1].Exists = false;
			AI.Spells[2].Exists = false;
			AI.Spells[3].Exists = false;
			AI.Spells[4].Exists = false;
			AI.Spells[5].Exists = false;
			AI.Spells[6].Exists = false;

			Player.Spells[0].Exists = false;
			Player.Spells[1].Exists = false;
			Player.Spells[2].Exists = false;
			Player.Spells[3].Exists = false;
			Player.Spells[4].Exists = false;
			Player.Spells[5].Exists = false;
			Player.Spells[6].Exists = false;

			GameMap.Instance.Tick += new Entity.TickDelegate(OnTick);

		}

		private enum States
		{
			/// <summary>
			/// Initial state when the map is loaded.
			/// </summary>
			Start,
			Init,
			Unit04_010,
			Unit04_013,
			Unit04_020,
			Unit04_030,
			Unit04_040,
			Unit04_050,
			Unit04_060,
			Unit04_070,
			Unit04_080,
			Unit04_090,
			Idle
		}

		States state = States.Start;
		int capsToWinMission = 0;
		string medal = "";

		/// <summary>
		/// The checks are separate ifs rather than else-ifs, so once Player and AI exist, Init
		/// through Unit04_020 all run within a single tick.
		/// </summary>
		void OnTick(Entity tickingGameMap)
		{

			//begin map logic
			if (state == States.Start)
			{
				if (Player != null && AI != null)
				{
					state = States.Init;

				}
			}


			////////////////////////////////////////////////
			//state start
			////////////////////////////////////////////////

			if (state == States.Init)
			{
				capsToWinMission = 3;

				ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.All);

				// The checks run Bronze, Silver, Gold in turn, so a name matching several keeps
				// the last match, and a name matching none leaves medal unchanged.
				if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains("Bronze") == true)
				{
					medal = TextProvider.GetFromID("Bronzemedal_Won");
					
				}
				if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains("Silver") == true)
				{
					medal = TextProvider.GetFromID("Silvermedal_Won");
				
				}
				if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains("Gold") == true)
				{
					medal = TextProvider.GetFromID("Goldmedal_Won");

				}

				state = States.Unit04_010;
			}

			if (state == States.Unit04_010)
			{	
				MakeTextBox(TextProvider.GetFromID("02_Unit_Welcome"), TextProvider.GetFromID("Welcome_Headline"));
				state = States.Unit04_013;
			}

			if (state == States.Unit04_013)
			{
				AI.Spells[0].Exists = true;
				AI.Spells[4].Exists = true;
				AI.Spells[6].Exists = true;

				Player.Spells[0].Exists = true;
				Player.Spells[4].Exists = true;
				Player.Spells[6].Exists = true;
				state = States.Unit04_020;
			}

			if (state == States.Unit04_020)
			{
			// Equality, not at-least, is tested; if both sides reach the goal on one tick, the
			// Player check runs second and wins.
			if (AIFlag.FlagStand.Caps == capsToWinMission) state = States.Unit04_080;
				if (PlayerFlag.FlagStand.Caps == capsToWinMission) state = States.Unit04_090;
			}


			if (state == States.Unit04_080)
			{
				// The AI reaching the goal leaves the map without recording a win.
				GameWorld.Instance.ExitMap();
				state = States.Idle;
			}
			
			if(state == States.Unit04_090)
			{
				ChallengeResultWindow.SetCurrentMissionWon(medal);

				
				// Idle matches no branch, so later ticks do nothing.
				state = States.Idle;
			}
		}
	
		
	}

}
