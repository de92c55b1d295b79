using System;
using GameCommon;
using MapSciptFunctions;
using Engine;
using Engine.EntitySystem;
using Engine.Renderer;
using Engine.MathEx;
using Engine.SoundSystem;
using GameEntities;


namespace MapScript
{
[InitializableAttribute]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		//MapScript-Status 
		enum States { Start, Init, Unit05_010, Unit05_013, Unit05_020, Unit05_030, Unit05_040, Unit05_050, Unit05_060, Unit05_070, Unit05_080, Unit05_090, Idle };
		/// <summary>
		/// The tick handler runs its states in sequence within one call, so a state set in one
		/// block runs in the next block on that same tick; Start through Unit05_020 can all pass in
		/// a single frame.
		/// </summary>
		States state = States.Start;
		int capsToWinMission=0;
		string medal = "";

		public MapScript()
		{
			//deactivate every spell AI and Player has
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
			// The handler stays subscribed to the map's Tick and runs every frame.
			GameMap.Instance.Tick += OnTick;//([explizit OnTick=GameMAp.Tick]dh bei jedem Frame die Map neitklich aktuell)
		}
		void OnTick(Engine.EntitySystem.Entity tickingGameMap)
		{
			//"Start"
			if (state == States.Start && Player != null && AI != null)
			{
				state = States.Init;
			}


			//"Init" - Initialisiere Charakter der Karte, prüfe eine neue Medaille zu gewinnen ist 
			if (state == States.Init)
			{
				//Anzahl der FLaggen zum Missionswinnen
				capsToWinMission = 3;
				// Lade Statistikfenster
				GameSpecific.ChallengeResultWindow.ShowStatistics((GameSpecific.ChallengeResultWindow.ShowStatisticsMode)int.MaxValue);
				if (AI.Intellect.Difficulty.Name.Contains("Bronze"))
				{
					//ermittle fitting Medal für Bronzemedal und "Win" String
					medal = TextProvider.GetFromID("Bronzemedal_Won");
				}
				if (AI.Intellect.Difficulty.Name.Contains("Silver"))
				{
					//ermittle fitting Medal für Silvermedal und "Win" String
					medal = TextProvider.GetFromID("Silvermedal_Won");
				}
				// The checks run in order and each overwrites medal, so a difficulty name
				// containing several of these words gets the last match, Gold. If none matches,
				// medal stays empty.
				if (AI.Intellect.Difficulty.Name.Contains("Gold"))
				{
					//ermittle fitting Medal für Goldmedal und "Win" String
					medal = TextProvider.GetFromID("Goldmedal_Won");
				}
				state = States.Unit05_010;
			}

			//Startkampftext "Singleplayer überreicht Startkampfdialogbox" 
			if (state == States.Unit05_010)
			{
				MakeTextBox(TextProvider.GetFromID("02_Unit_Welcome"), TextProvider.GetFromID("Welcome_Headline"));
				state = States.Unit05_013;
			}

			//"Unit05_013" Aktiviere die Spells, durch die man an die Fahne kommt und das Arsenal ausbauen kann 
			if (state == States.Unit05_013)
			{
				// aktiviere Spells der AI
				AI.Spells[0].Exists = true;

				// Spells 1, 3 and 4 stay disabled for both sides; only 0, 2, 5 and 6 are turned
				// back on.
				AI.Spells[2].Exists = true;

				AI.Spells[5].Exists = true;

				AI.Spells[6].Exists = true;


				// aktiviere Spells des Spielers
				Player.Spells[0].Exists = true;

				Player.Spells[2].Exists = true;

				Player.Spells[5].Exists = true;

				Player.Spells[6].Exists = true;
				state = States.Unit05_020;
			}

			//"Unit05_020" Kampf, Beobachtung der Flaggencaps
			if (state == States.Unit05_020)
			{
				//weiterspiel bis AI eine gewinnende Anzahl von Flaggencaps hat
				if (AIFlag.FlagStand.Caps == capsToWinMission)
				{
					// If both flag counts reach the goal on the same tick, the player check below
					// runs last and overrides this, so the player wins.
					state = States.Unit05_080;
				}
				//weiterspiel bis Playyer eine gewinnende Anzahl von Flaggencaps hat
				if (PlayerFlag.FlagStand.Caps == capsToWinMission)
				{
					state = States.Unit05_090;
				}
			}

			//"Unit05_080" AI besitzt Mehrheit von 3Flaggencaps, verlasse Map direkt
			if (state == States.Unit05_080)
			{
				GameWorld.Instance.ExitMap();//In Missionen direcktes Verlassen der Karte
				// Idle matches no block, so after the map exit or the recorded win later ticks do
				// nothing.
				state = States.Idle;
			}


			//"Unit05_090" Spieler besitzt Mehrheit von 3Flaggencaps, setze Mission mit Medaille auf gewonnen
			if (state == States.Unit05_090)
			{
                //setzte status auf Gewonnen der aktuellen Mission und behalte Medaillenstatus gewonnen bei
				GameSpecific.ChallengeResultWindow.SetCurrentMissionWon(medal);
				state = States.Idle;
			}
		}
	}
}
