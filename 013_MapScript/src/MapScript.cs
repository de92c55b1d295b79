/*
 * This is a per-tick state machine for a mixed-mode challenge map. The constructor switches off
 * the first seven spells for both sides and hooks OnTick to the map's Tick event. OnTick then
 * moves through setup, a timed tower-building phase, a fight phase, and finally a loss (exit) or a
 * win. Each state is tested by its own if rather than else-if, so one tick can pass through
 * several states, for example from Start through Init to MixedMode06_030. Only the state field and
 * the win parameters set at Init carry data between ticks.
 */
using System;
using Engine;
using Engine.Renderer;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.SoundSystem;
using Engine.UISystem;
using Engine.PhysicsSystem;
using Engine.MapSystem;
using Engine.FileSystem;
using Engine.Utils;
using GameCommon;
using GameEntities;
using MapSciptFunctions;

namespace MapScript
{
    [InitializableAttribute]
    class MapScript : MapSciptFunctions.MapSciptFunctions
    {

        enum States
        {
            Start,
            Init,
            MixedMode06_010,
            MixedMode06_020,
            MixedMode06_030,
            MixedMode06_040,
            MixedMode06_050,
            MixedMode06_060,
            MixedMode06_070,
            MixedMode06_080,
            MixedMode06_090,
            Idle
        }

        /// <summary>
        /// Idle is the terminal state, because no branch in OnTick handles it.
        /// </summary>
        private States state = States.Start;

        int minTowersToBeInGame = 0;
        float timeForTowerBuildingPhase = 0.0f;
        int numberOfCapsToWin=0;
        /// <summary>
        /// This stays empty if the AI difficulty name contains none of Bronze, Silver or Gold.
        /// </summary>
        string medal = "";

        public MapScript()
        {
            // Indices 0 to 6 are used, so each side needs at least seven spells when the script is
            // built.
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
            // From here on, OnTick runs on every map tick, even after the state reaches Idle.
            GameMap.Instance.Tick += OnTick;
        }


        void OnTick(Entity tickingGameMap)
        {

            if (state == States.Start)
            {
                // Later states dereference both units, so nothing advances until both exist.
                if (Player != null && AI != null)
                {
                    state = States.Init;
                }
            }




            if (state == States.Init)
            {
                // With these values, the building phase lasts 60, and a side needs 3 caps to win
                // while keeping at least 3 towers.
                numberOfCapsToWin = 3;
                timeForTowerBuildingPhase = 60.0f;
                minTowersToBeInGame = 3;

                ShowTimerGUI(timeForTowerBuildingPhase);
                ShowNumberOfTowersGUI();
                GameSpecific.ChallengeResultWindow.ShowStatistics(GameSpecific.ChallengeResultWindow.ShowStatisticsMode.All);
                // These checks are not exclusive, so if a name matches more than one word, the
                // later check overwrites the earlier and Gold wins over Silver over Bronze.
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


                state = States.MixedMode06_030;
            }


            if (state == States.MixedMode06_030)
            {
                // Spell 6 is enabled on every tick spent waiting here, not just once.
                AI.Spells[6].Exists = true;
                Player.Spells[6].Exists = true;
                // The build message is shown and the state moves on only once Timer has become
                // positive.
                if (Timer > 0)
                {
                    MakeTextBox(TextProvider.GetFromID("08_MixedMode_Build"), TextProvider.GetFromID("Task_Headline"));
                    state = States.MixedMode06_040;
                }
            }



	        if ( state == States.MixedMode06_040 )
            {
                //Set AddInfluenceSpell inactive, because one player may already have Towers, which would result in a too short timer
                foreach (MagicianUnit player in new MagicianUnit[] { Player, AI })
                {
                    foreach (Spell spell in player.Spells)
                    {
                        // This runs on every tick of the phase, so anything that re-enables the
                        // spell in between is undone.
                        if (spell is SpellAddInfluence)
                        {
                            spell.Exists = false;
                        }
                    }
                }

		        // When the countdown ends, the influence spell is restored and the timer GUI
		        // hidden in the same tick before the fight setup runs.
		        if ( Timer <= 0 )
		        {
                    //Set AddInfluenceSpell active
                    foreach (MagicianUnit player in new MagicianUnit[] { Player, AI })
                    {
                        foreach (Spell spell in player.Spells)
                        {
                            if (spell is SpellAddInfluence)
                            {
                                spell.Exists = true;
                            }
                        }
                    }


                    HideTimerGUI();
			        state = States.MixedMode06_060;
		        }
	        }


	        if ( state == States.MixedMode06_060)
            {
                // The fight setup runs once, marking the player's spawned units and the AI's
                // OrderableAI-driven objects for deletion.
                for (int i = 0; i < Player.SpawnedUnits.Count; i++)
                {
                    Player.SpawnedUnits[i].SetShouldDelete();
                }

                for (int i = 0; i < AIFactionObjects.Count; i++)
                {
                    if ( AIFactionObjects[i].Intellect is OrderableAI)
                    {
                        AIFactionObjects[i].SetShouldDelete();
                    }
                }



                // The AI profile follows the same last-match-wins order as the medal lookup.
                if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains("Bronze"))
                {
                    SetAI("Mixed06_Bronze");
                }

                if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains("Silver"))
                {
                    SetAI("Mixed06_Silver");
                }

                if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains("Gold"))
                {
                    SetAI("Mixed06_Gold");
                }
                
                
                // This re-enables every spell that the constructor switched off.
                AI.Spells[0].Exists = true;
                AI.Spells[1].Exists = true;
                AI.Spells[2].Exists = true;
                AI.Spells[3].Exists = true;
                AI.Spells[4].Exists = true;
                AI.Spells[5].Exists = true;
                AI.Spells[6].Exists = true;

                Player.Spells[0].Exists = true;
                Player.Spells[1].Exists = true;
                Player.Spells[2].Exists = true;
                Player.Spells[3].Exists = true;
                Player.Spells[4].Exists = true;
                Player.Spells[5].Exists = true;
                Player.Spells[6].Exists = true;

                // The format fills {0} with the cap target and {1} with the minimum tower count,
                // giving 3 and 3 here.
                MakeTextBox(string.Format(TextProvider.GetFromID("08_MixedMode_Fight"), numberOfCapsToWin, minTowersToBeInGame), TextProvider.GetFromID("WinningConditons_Headline"));
		        state = States.MixedMode06_070;
	        }

	        if (state == States.MixedMode06_070 )
            {
                // These four checks run in order, and a later match overwrites an earlier one. For
                // example, if the AI flag reaches 3 caps and the AI drops below 3 towers in the
                // same tick, the final state is MixedMode06_090.
                if ( AIFlag.FlagStand.Caps == numberOfCapsToWin )
                {
			        state = States.MixedMode06_080;
                }
	  
                if (PlayerFlag.FlagStand.Caps == numberOfCapsToWin )
		        {
                    state = States.MixedMode06_090;
		        }
	  
		        if ( PlayerTowers < minTowersToBeInGame )
		        {
                    state = States.MixedMode06_080;
                }
	  
                if (AiTowers < minTowersToBeInGame)
                {
                    state = States.MixedMode06_090;
                }
            }


	        if ( state == States.MixedMode06_080 )
	        {
                // This outcome leaves the map without recording a win, then parks the machine in
                // Idle.
                GameWorld.Instance.ExitMap();
                state = States.Idle;
            }

            if( state ==  States.MixedMode06_090)
            {
                // The medal text chosen at Init is passed on here, and it is empty if no
                // difficulty word matched.
                GameSpecific.ChallengeResultWindow.SetCurrentMissionWon(medal);

                state = States.Idle;
            }
        }
    }
}
