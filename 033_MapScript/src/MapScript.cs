/*
 * Runs a mission as a state machine driven by the map's Tick event. It waits until both sides
 * exist, then sets the win limits and picks a medal text from the AI difficulty name. It then
 * steps through message boxes, a timed tower-building phase with influence spells locked, and a
 * fight phase that ends in a loss or a win. Message box callbacks move the state on while the
 * machine sits in Idle, so each box opens once. The blocks are checked in order within one tick,
 * so a state set by one block can be handled by a later block in the same tick.
 */
namespace MapScript
{
	#region Using Directives

	using System;
	using System.Windows;
	using System.Linq;
	using System.Xml.Serialization;

	using GameCommon;
	using GameEntities;
	using Game;

	using Engine;
	using Engine.EntitySystem;
	using Engine.Renderer;
	using Engine.UISystem;
	using Engine.FileSystem;
	using Engine.MathEx;
	using Engine.MapSystem;
	using Engine.SoundSystem;
	using Engine.PhysicsSystem;
	using Engine.Utils;

	using MapSciptFunctions;
	using System.Net.Mime;

	using GameSpecific;
    

	#endregion

	[Initializable]
	class MapScript : global::MapSciptFunctions.MapSciptFunctions
	{

		/// <summary>
		/// Declared in the order the mission moves through them. Idle means waiting for a dialog
		/// button or finished.
		/// </summary>
		enum States
		{
			Start,								
			Init,								
			MixedMode01_010,	
			MixedMode01_020,	
			MixedMode01_030,	
			MixedMode01_040,	
			MixedMode01_050,	
			MixedMode01_060,	
			MixedMode01_070,	
			MixedMode01_080,	
			MixedMode01_090,	
			Idle
		}
		/// <summary>
		/// Starts as Start, the enum's first member, so nothing runs until OnTick sees both sides.
		/// </summary>
		States state;
		int minTowersToBeInGame;
		float timeForTowerBuildingPhase;
		int numberOfCapsToWin;
		/// <summary>
		/// Stays empty unless the difficulty name contains Bronze, Silver or Gold. Later checks
		/// overwrite earlier ones, so a name holding both Silver and Gold gives the gold text.
		/// </summary>
		string medal = "";


		/// <summary>
		/// Both sides start with spell slots 0 to 6 disabled. The Tick subscription keeps OnTick
		/// running on every map tick.
		/// </summary>
		public MapScript()
		{
			//no spells for AI and Player at the start of this Mission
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

			GameMap.Instance.Tick += OnTick;
		}

		private void OnTick(Entity tickingGameMap)
		{

			if (state == States.Start && Player != null && AI != null)
			{
				state = States.Init;										//initialize
			}

			if (state == States.Init)
			{
				//Init variables
				numberOfCapsToWin = 3;
				timeForTowerBuildingPhase = 60;
				minTowersToBeInGame = 3;
				
				//Show Tiles in GUI
				ShowTimerGUI(timeForTowerBuildingPhase);
				ShowNumberOfTowersGUI();

				//Show statistics in result window
				ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.Overall);

				// The medal text chosen here is only used when the mission is won.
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


				state = States.MixedMode01_010;
			}
			 
			if (state == States.MixedMode01_010)
			{
				//Show Welcome Textbox				
				var text = TextProvider.GetFromID("08_MixedMode_Welcome");
				var headline = TextProvider.GetFromID("Welcome_Headline");
				// The state is set to Idle right after opening the box so it does not open again
				// next tick. The button delegate resumes the sequence.
				MakeMessageBox(text, headline, delegate (EButton sender) { state = States.MixedMode01_020; });
				state = States.Idle;
			}

			if (state == States.MixedMode01_020)
			{
				MakeMessageBox(TextProvider.GetFromID("08_MixedMode_Info_01"), TextProvider.GetFromID("Task_Headline"), delegate(EButton sender) { state = States.MixedMode01_030; });
				state = States.Idle;
			}

			if (state == States.MixedMode01_030)
			{
				AI.Spells[6].Exists = true;
				Player.Spells[6].Exists = true;

				// Until Timer is positive, the state stays here and spell 6 is set again on every
				// tick.
				if (Timer > 0) //Textbox appears ONLY if Timer is working, otherwise player gets to buildings
				{
					MakeTextBox(TextProvider.GetFromID("08_MixedMode_Build"), TextProvider.GetFromID("Task_Headline"));
					state = States.MixedMode01_040;
				}
			}

			// Runs on every tick of the building phase, so influence spells are switched off again
			// on each tick. In the tick where Timer reaches zero, they are switched back on after
			// this.
			if (state == States.MixedMode01_040)
			{
				//Disable AddInfluence spells
				foreach (var magician in new[] { Player, AI })
				{
					foreach (var spell in magician.Spells)
					{
						if (spell is SpellAddInfluence)
							spell.Exists = false;
					}
				}

				if (Timer <= 0)
				{
					//enable AddInfluence Spells and Hide Timer
					foreach (var magician in new[] { Player, AI })
					{
						foreach (var spell in magician.Spells)
						{
							if (spell is SpellAddInfluence)
								spell.Exists = true;
						}
					}

					HideTimerGUI();
					state = States.MixedMode01_050;
				}
			}

			if (state == States.MixedMode01_050)
			{
				MakeMessageBox(TextProvider.GetFromID("08_MixedMode_Info_02"), TextProvider.GetFromID("Task_Headline"), delegate (EButton sender) { state = States.MixedMode01_060; });
				state = States.Idle;
			}

			if (state == States.MixedMode01_060)
			{

				// delete all player owned units
				for (int i = 0; i < Player.SpawnedUnits.Count; i++)
				{
					Player.SpawnedUnits[i].SetShouldDelete();
				}

				// delete all AI faction objects controlled by an OrderableAI
				for (int i = 0; i < AIFactionObjects.Count; i++)
				{
					if (AIFactionObjects[i].Intellect is OrderableAI)
					{
						AIFactionObjects[i].SetShouldDelete();
					}
				}


				// Swaps the AI behaviour using the same name checks as the medal, so the last
				// match wins here too.
				if (AI.Intellect.Difficulty.Name.Contains("Bronze"))
				{
					SetAI("Mixed01_Bronze");
				}
				if (AI.Intellect.Difficulty.Name.Contains("Silver"))
				{
					SetAI("Mixed01_Silver");
				}
				if (AI.Intellect.Difficulty.Name.Contains("Gold"))
				{
					SetAI("Mixed01_Gold");
				}

				//(re-)enable offensive spells and all other spells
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

				//show Textbox
				MakeTextBox(string.Format(TextProvider.GetFromID("08_MixedMode_Fight"), numberOfCapsToWin, minTowersToBeInGame), TextProvider.GetFromID("WinningConditons_Headline"));
				
				//State end
				state = States.MixedMode01_070;
			}

			// Every condition is checked, and the last true one sets the state. For example, if
			// PlayerTowers and AiTowers both fall to 2 in one tick, the result is 090, a win.
			if (state == States.MixedMode01_070) //checks for winning Conditions 
			{
				if (AIFlag.FlagStand.Caps == numberOfCapsToWin)
				{
					state = States.MixedMode01_080;
				}
				if (PlayerFlag.FlagStand.Caps == numberOfCapsToWin)
				{
					state = States.MixedMode01_090;
				}
				if (PlayerTowers < minTowersToBeInGame)
				{
					state = States.MixedMode01_080;
				}
				if (AiTowers < minTowersToBeInGame)
				{
					state = States.MixedMode01_090;
				}
			}
			if (state == States.MixedMode01_080) //winningCondition is not met
			{
				// A loss leaves the map without recording a result.
				GameWorld.Instance.ExitMap();
				state = States.Idle;
			}
			if (state == States.MixedMode01_090) //winningCondition is met
			{
				// A win records the medal text chosen at Init.
				ChallengeResultWindow.SetCurrentMissionWon(medal);
				state = States.Idle;
			}
		}
	}

}
