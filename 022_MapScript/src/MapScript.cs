/*
 * Runs a timed capture-the-flag challenge map as a state machine driven by the map's Tick event.
 * The constructor switches off the listed spells for both sides and subscribes OnTick. Once Player
 * and AI exist, Init shows the statistics window, sets a 90-second timer and a goal of three
 * captures, and picks medal text from the AI difficulty name. Spells are then re-enabled and an
 * advice box is shown. Delete06_040 then watches captures and the timer, removing spell towers
 * whenever the timer runs out, until one side's flag stand reaches the capture goal.
 */
using System;
using System.Collections.Generic;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameCommon;
using GameEntities;
using GameSpecific;
using Modules.CaptureTheFlag;
using MapSciptFunctions;

namespace MapScript
{
    [InitializableAttribute]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		/// <summary>
		/// OnTick tests states with consecutive ifs, not else-ifs, so a step that sets the next
		/// state lets that state run in the same tick; for example, Init, Delete06_020 and
		/// Delete06_030 all run on one tick.
		/// </summary>
		enum States
		{
			Start,
			Init,
			Delete06_010,
			Delete06_020,
			Delete06_030,
			Delete06_040,
			Delete06_050,
            Delete06_060,
            Delete06_070,
            Delete06_080,
            Delete06_090,
			Idle
		}

        States state = States.Start;

        int capsToWinMission;
        float timeToDeleteSomething;

        /// <summary>
        /// Stays empty if the difficulty name contains none of Bronze, Silver or Gold; if it
        /// contains several, the later check wins, so Gold beats Silver and Silver beats Bronze.
        /// </summary>
        String medal = "";

		public MapScript()
		{
			// Spells stay off until the first Init tick, after which Delete06_020 turns the same
			// seven back on for both sides.
			AI.Spells[(int)SpellType.Lightning].Exists = false;
			AI.Spells[(int)SpellType.SunBeam].Exists = false;
			AI.Spells[(int)SpellType.FireBall].Exists = false;
			AI.Spells[(int)SpellType.WaterWave].Exists = false;
			AI.Spells[(int)SpellType.Heal].Exists = false;
			AI.Spells[(int)SpellType.Shield].Exists = false;
            AI.Spells[(int)SpellType.MeteorDamage].Exists = false;

			Player.Spells[(int)SpellType.Lightning].Exists = false;
			Player.Spells[(int)SpellType.SunBeam].Exists = false;
			Player.Spells[(int)SpellType.FireBall].Exists = false;
			Player.Spells[(int)SpellType.WaterWave].Exists = false;
			Player.Spells[(int)SpellType.Heal].Exists = false;
			Player.Spells[(int)SpellType.Shield].Exists = false;
            Player.Spells[(int)SpellType.MeteorDamage].Exists = false;

			// After the state reaches Idle, OnTick keeps being called but no branch matches.
			GameMap.Instance.Tick += OnTick;
		}

		void OnTick( Engine.EntitySystem.Entity tickingGameMap )
		{
			// Init and later states dereference both AI and Player, so nothing proceeds until both
			// are set.
			if ( state == States.Start && Player != null && AI != null )
			{
				state = States.Init;
			}

			if ( state == States.Init )
			{
                // Showing resultwindow with opponent.
                ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.ShowWithOpponent);

                timeToDeleteSomething = 90f;
                capsToWinMission = 3;
                ShowTimerGUI(timeToDeleteSomething);
                // The cast requires the AI's intellect to be a GameEntities.AI.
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
				state = States.Delete06_020;
			}

            // Enabling all spells.
            if (state == States.Delete06_020)
            {
                AI.Spells[(int)SpellType.Lightning].Exists = true;
                AI.Spells[(int)SpellType.SunBeam].Exists = true;
                AI.Spells[(int)SpellType.FireBall].Exists = true;
                AI.Spells[(int)SpellType.WaterWave].Exists = true;
                AI.Spells[(int)SpellType.Heal].Exists = true;
                AI.Spells[(int)SpellType.Shield].Exists = true;
                AI.Spells[(int)SpellType.MeteorDamage].Exists = true;

                Player.Spells[(int)SpellType.Lightning].Exists = true;
                Player.Spells[(int)SpellType.SunBeam].Exists = true;
                Player.Spells[(int)SpellType.FireBall].Exists = true;
                Player.Spells[(int)SpellType.WaterWave].Exists = true;
                Player.Spells[(int)SpellType.Heal].Exists = true;
                Player.Spells[(int)SpellType.Shield].Exists = true;
                Player.Spells[(int)SpellType.MeteorDamage].Exists = true;

                state = States.Delete06_030;
            }

            // Showing advice window.
            if (state == States.Delete06_030)
            {
                MakeTextBox(TextProvider.GetFromID("09_DeleteMode_06_Info"), TextProvider.GetFromID("Advice_Headline"));
                state = States.Delete06_040;
            }

            // Checking for a winner and the timer.
            if (state == States.Delete06_040)
            {
                // Caps must equal capsToWinMission exactly. If both sides match in one tick, the
                // player check runs second and its state wins. An expired timer is checked
                // afterwards and can overwrite either result, delaying the outcome one tick until
                // Delete06_040 sees the caps again.
                if (AIFlag.FlagStand.Caps == capsToWinMission)
                {
                    state = States.Delete06_080;
                }
                if (PlayerFlag.FlagStand.Caps == capsToWinMission)
                {
                    state = States.Delete06_090;
                }
                if (Timer <= 0)
                {
                    ShowTimerGUI(timeToDeleteSomething);
                    state = States.Delete06_050;
                }
            }

            // Deleting all magical towers.
            if (state == States.Delete06_050)
            {
                // Towers are gathered into a separate list first, so SetShouldDelete is never
                // called while Map.Instance.Children is being enumerated.
                List<Entity> listDeleteTowers = new List<Entity>();

                foreach (Entity child in Map.Instance.Children)
                {
                    if (child is GameEntities.MagicianUnit && child.Type.Name.StartsWith("SpellTower"))
                    {
                        listDeleteTowers.Add(child);
                    }
                }

                foreach (Entity tower in listDeleteTowers)
                {
                    tower.SetShouldDelete();
                }
                // Back to monitoring; the win branches below don't match, so the next check
                // happens on the following tick.
                state = States.Delete06_040;
            }

            // AI has won.
            if (state == States.Delete06_080)
            {
                // An AI win only leaves the map; no result is recorded here.
                GameWorld.Instance.ExitMap();
                state = States.Idle;
            }

            // Player has won.
            if (state == States.Delete06_090)
            {
                // Passes the medal text chosen in Init, which is empty when no difficulty name
                // matched.
                GameSpecific.ChallengeResultWindow.SetCurrentMissionWon(medal);
                state = States.Idle;
            }
		}
    }
}
