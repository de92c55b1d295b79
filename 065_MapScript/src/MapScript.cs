/*
 * Runs a scripted tower-mode challenge as a state machine advanced on every map tick. The
 * constructor turns off every spell slot on both sides, moves both flags and deletes their stands,
 * then hooks OnTick. Each tick checks the state blocks in source order, so one tick can pass
 * through several states. Idle has no block, so the sequence waits there until a message-box
 * callback sets the next state. The run goes: welcome, a timed build phase, a task message, a
 * reset that deletes spawned units and loads a difficulty-specific AI, then a tower-count watch
 * that ends in exit or a win.
 */
using MapSciptFunctions;
using GameEntities;
using GameSpecific;
using GameCommon;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.UISystem;
using Engine.MathEx;


namespace MapScript
{

	[Initializable]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		/// <summary>
		/// Assigned only in the constructor, which also deletes the flag stands and leaves just the
		/// flags at these points.
		/// </summary>
		Vec3 playerFlagPosition = new Vec3(1000f, 1000f, 0);
		Vec3 aiFlagPosition = new Vec3(-1000f, -1000f, 9f);
		
		/// <summary>
		/// No block handles Idle, so it parks the machine until a callback moves it on.
		/// </summary>
		enum States
		{
			Start = 0,
			Init,

			TowerMode01_010,
			TowerMode01_020,
			TowerMode01_030,
			TowerMode01_040,
			TowerMode01_050,
			TowerMode01_060,
			TowerMode01_070,
			TowerMode01_080,
			TowerMode01_090,

			Idle,
		}

		/// <summary>
		/// Stays empty when the difficulty name contains none of the three words. The checks run
		/// one after another, so with several matches the last one wins (Gold over Silver over
		/// Bronze).
		/// </summary>
		string medal = "";

        private States state = States.Start;

        /// <summary>
        /// State TowerMode01_070 compares both sides' tower counts against this.
        /// </summary>
        int minTowersToBeInGame;

		float timeForTowerBuildingPhase;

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

			PlayerFlag.Position = playerFlagPosition;
			AIFlag.Position = aiFlagPosition;

			PlayerFlag.FlagStand.SetShouldDelete();
			AIFlag.FlagStand.SetShouldDelete();


			GameMap.Instance.Tick += new Entity.TickDelegate(OnTick);
		}

        void OnTick(Entity tickingGameMap)
        {
            // Waits until both units exist. The Init check follows in the same tick, so
            // initialisation runs immediately afterwards.
            if (state == States.Start)
            {
                if (Player != null && AI != null)
                    state = States.Init;
            }


            if (state == States.Init)
            {
                // Registered once, because Init is left in the same pass. The handler also fires
                // when ExitMap in TowerMode01_080 tears the map down.
                Map.Instance.Destroying += delegate (Entity map)
                {
                    ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.All);

                };


                // Timer is read later, in TowerMode01_030 and TowerMode01_040.
                timeForTowerBuildingPhase = 60.0f;
                minTowersToBeInGame = 3;

                ShowTimerGUI(timeForTowerBuildingPhase);
                ShowNumberOfTowersGUI();



                if (((AI)AI.Intellect).Difficulty.Name.Contains("Bronze"))
                    medal = TextProvider.GetFromID("Bronzemedal_Won");

                if (((AI)AI.Intellect).Difficulty.Name.Contains("Silver"))
                    medal = TextProvider.GetFromID("Silvermedal_Won");

                if (((AI)AI.Intellect).Difficulty.Name.Contains("Gold"))
                    medal = TextProvider.GetFromID("Goldmedal_Won");



                state = States.TowerMode01_010;
            }

            if (state == States.TowerMode01_010)
            {
                string message = TextProvider.GetFromID("07_TowerMode_Welcome");
                string headline = TextProvider.GetFromID("Welcome_Headline");
				

                MakeMessageBox(message, headline, delegate (EButton sender)
                {
                    state = States.TowerMode01_030;

                });

                // Idle stops the box from being created again on each tick while it waits for the
                // button.
                state = States.Idle;
            }


			if (state == States.TowerMode01_030)
			{
				AI.Spells[6].Exists = true;
				Player.Spells[6].Exists = true;


				// While Timer is not positive, the state stays here and the two spell-6 lines
				// repeat each tick.
				if (Timer > 0.0f)
				{
					string message;

					message = TextProvider.GetFromID("07_TowerMode_Task_01");
					string headline = TextProvider.GetFromID("Task_Headline");


					this.MakeTextBox(message, headline);


					state = States.TowerMode01_040;
				}
			}



			if (state == States.TowerMode01_040)
			{
				// Runs on every tick of the build phase, so influence spells stay off until Timer
				// reaches zero.
				foreach (MagicianUnit unit in new MagicianUnit[] { Player, AI })
                    foreach (Spell spell in unit.Spells)
                        if (spell is SpellAddInfluence)
                            spell.Exists = false;

				


				if (Timer <= 0.0f)
				{
					foreach (MagicianUnit unit in new MagicianUnit[] { Player, AI })
                        foreach (Spell spell in unit.Spells)
                            if (spell is SpellAddInfluence)
                                spell.Exists = true;


					HideTimerGUI();



					state = States.TowerMode01_050;
				}
			}



			if (state == States.TowerMode01_050)
			{
				string message = TextProvider.GetFromID("07_TowerMode_Task_02");
				string headline = TextProvider.GetFromID("Task_Headline");

				MakeMessageBox(message, headline, delegate(EButton sender)
				{
					state = States.TowerMode01_060;
				});

				state = States.Idle;
			}



            if (state == States.TowerMode01_060)
            {
				int i, j;


                // Every spawned player unit is removed. On the AI side only objects with an
                // OrderableAI intellect are removed, and other faction objects stay.
                for (i = 0; i < Player.SpawnedUnits.Count; i++)
                    Player.SpawnedUnits[i].SetShouldDelete();

                for (j = 0; j < AIFactionObjects.Count; j++)
                    if (AIFactionObjects[j].Intellect is OrderableAI)
                        AIFactionObjects[j].SetShouldDelete();

				
				
				
				// The same last-match-wins order as the medal selection.
				if (((AI)AI.Intellect).Difficulty.Name.Contains("Bronze"))
					SetAI("Tower01_Bronze");

				if (((AI)AI.Intellect).Difficulty.Name.Contains("Silver"))
					SetAI("Tower02_Silver");

				if (((AI)AI.Intellect).Difficulty.Name.Contains("Gold"))
					SetAI("Tower03_Gold");



                // The AI keeps slot 0 disabled, while the player gets all seven slots.
                AI.Spells[0].Exists = false;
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


                MakeTextBox(TextProvider.GetFromID("07_TowerMode_Task_03"), TextProvider.GetFromID("Task_Headline"));

                state = States.TowerMode01_070;
            }

            if (state == States.TowerMode01_070)
            {
                // Both checks run. If both sides are below the minimum, the second assignment
                // wins, so with 2 player towers and 1 AI tower against a minimum of 3 the result
                // is TowerMode01_090, a win.
                if (PlayerTowers < minTowersToBeInGame)
                    state = States.TowerMode01_080;

                if (AiTowers < minTowersToBeInGame)
                    state = States.TowerMode01_090;
            }

            if (state == States.TowerMode01_080)
            {
                // This is the losing path. Leaving the map triggers the Destroying handler
                // registered in Init.
                GameWorld.Instance.ExitMap();

                state = States.Idle;
            }

            if (state == States.TowerMode01_090)
            {
                // Passes the medal text chosen in Init, which may be empty.
                ChallengeResultWindow.SetCurrentMissionWon(medal);

                state = States.Idle;
            }

        }
    }
}
