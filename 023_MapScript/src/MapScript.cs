/*
 * Runs a timed capture-the-flag challenge as a state machine driven by the map's Tick event. Each
 * tick checks the states top to bottom, so one tick can pass through several of them. Once both
 * Player and AI exist, it starts a 600 timer and picks a medal text from the AI difficulty. When
 * the timer runs out, it compares flag captures: a tie starts overtime, an AI lead exits the map,
 * and a player lead records the win with the medal.
 */
using System;
using System.Linq;
using MapSciptFunctions;
using Engine;
using Engine.EntitySystem;
using Engine.Renderer;
using Engine.MapSystem;
using Engine.UISystem;
using Engine.SoundSystem;
using Engine.MathEx;
using GameCommon;
using GameEntities;
using Modules.CaptureTheFlag;

namespace MapScript
{
	[InitializableAttribute]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		enum States
		{
			Start,
			Init,
			Time06_010,
			Time06_020,
			Time06_030,
			Time06_040,
			Time06_050,
			Time06_060,
			Time06_070,
			Time06_080,
			Time06_090,
			Idle,
		}

		States state;
		int missionTime = 0;
		string medal = "";

		public MapScript()
		{
			GameMap.Instance.Tick += OnTick;
		}

		void OnTick(Engine.EntitySystem.Entity tickingGameMap)
		{
			// Waits for both Player and AI, since later states read AI.Intellect and both flags.
			if (state == States.Start && (Player != null) && (AI != null))
			{
				state = States.Init;
			}

			if (state == States.Init)
			{
				GameSpecific.ChallengeResultWindow.ShowStatistics(GameSpecific.ChallengeResultWindow.ShowStatisticsMode.TimeScore);
				missionTime = 600;

				// These checks are not exclusive, so a later match overrides: a name containing
				// both "Silver" and "Gold" gives the gold text, and no match leaves medal
				// unchanged.
				if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains("Bronze"))
				{
					medal = TextProvider.GetFromID("Bronzemedal_Won");
				}
				if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains("Silver"))
				{
					medal = TextProvider.GetFromID("Silvermedal_Won");
				}
				if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains("Gold"))
				{
					medal = TextProvider.GetFromID("Goldmedal_Won");
				}

				ShowTimerGUI(missionTime);

				// The next block runs in this same tick if Timer is already positive.
				state = States.Time06_020;
			}

			if (state == States.Time06_020 && (Timer > 0))
			{
				MakeTextBox(TextProvider.GetFromID("04_Time_Task_01"), TextProvider.GetFromID("WinningConditons_Headline"));
				state = States.Time06_030;
			}

			if (state == States.Time06_030 && (Timer <= 0))
			{
				HideTimerGUI();
				state = States.Time06_040;
			}

			if (state == States.Time06_040)
			{
				// Tie leads to overtime (050); otherwise the higher capture count picks the AI-win
				// exit (070) or the player win (080).
				if (PlayerFlag.FlagStand.Caps == AIFlag.FlagStand.Caps)
				{
					state = States.Time06_050;
				}

				if (AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps)
				{
					state = States.Time06_070;
				}
				if (PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps)
				{
					state = States.Time06_080;
				}
			}

			if (state == States.Time06_050)
			{
				PlaySound(@"Sounds\Overtime\Overtime.ogg");
				MakeTextBox(TextProvider.GetFromID("04_Time_Task_02"), TextProvider.GetFromID("Overtime_Headline"));
				state = States.Time06_060;
			}

			// Overtime repeats every tick until the capture counts differ.
			if (state == States.Time06_060)
			{
				if (AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps)
				{
					state = States.Time06_070;
				}
				if (PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps)
				{
					state = States.Time06_080;
				}
			}

			if (state == States.Time06_070)
			{
				GameWorld.Instance.ExitMap();
				state = States.Idle;
			}

			if (state == States.Time06_080)
			{
				GameSpecific.ChallengeResultWindow.SetCurrentMissionWon(medal);
				// Idle matches no block, so later ticks do nothing.
				state = States.Idle;
			}
		}
	}
}
