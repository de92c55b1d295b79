/*
 * Runs a capture-the-flag challenge map as a state machine that the map's Tick event advances. The
 * constructor sets how many towers of each type the player and the AI may build, then subscribes
 * OnTick. Once both sides exist, OnTick sets up result statistics and picks the medal text from
 * the AI's difficulty name. It then shows the welcome box once and watches flag captures until one
 * side reaches three.
 */
using System;
using System.Linq;
using Engine;
using Engine.Renderer;
using Engine.MapSystem;
using Engine.EntitySystem;
using Engine.PhysicsSystem;
using Engine.UISystem;
using Engine.Utils;
using GameCommon;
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
			Spell06_10,
			Spell06_20,
			Spell06_30,
			Spell06_40,
			Idle
		};
		States state;

		enum Towers
		{
			SpellTowerA_Speed = 0, 
			SpellTowerB_Neutralize = 1, 
			SpellTowerC_Protection = 2, 
			SpellTowerD_Damage = 3
		}

		string medal = "";

		public MapScript()
		{
			state = States.Start;

			// The player may build two Neutralize towers and the AI two Damage towers; every other
			// tower type gets a limit of zero.
			Modules.CaptureTheFlag.CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType =
				delegate(int tower, bool player, ref int limit)
				{
					if( player )
					{
						switch(tower)
						{
							case (int)Towers.SpellTowerB_Neutralize:
								limit = 2;
								break;
							default:
								limit = 0;
								break;
						}
					}
					else
					{
						switch((Towers)tower)
						{
							case Towers.SpellTowerD_Damage:
								limit = 2;
								break;
							default:
								limit = 0;
								break;
						}
					}
				};

			GameMap.Instance.Tick += OnTick;
		}

		private void OnTick(Entity tickingGameMap)
		{
			// The checks are separate ifs, so one tick can move from Start through Init to
			// Spell06_20.
			if(state == States.Start && Player != null && AI != null )
				state = States.Init;

			if(state == States.Init)
			{
				GameSpecific.ChallengeResultWindow.ShowStatistics ((GameSpecific.ChallengeResultWindow.ShowStatisticsMode)int.MaxValue);
				// These checks run in order, so a later match replaces an earlier one.
				if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains ("Bronze"))
					medal = TextProvider.GetFromID ("Bronzemedal_Won");
				if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains ("Silver"))
					medal = TextProvider.GetFromID ("Silvermedal_Won");
				if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains ("Gold"))
					medal = TextProvider.GetFromID ("Goldmedal_Won");
				state = States.Spell06_10;
			}
			if(state == States.Spell06_10)
			{
				MakeTextBox( TextProvider.GetFromID("03_Spell_06_Welcome"), TextProvider.GetFromID ("Welcome_Headline"));
				state = States.Spell06_20;
			}

			if(state == States.Spell06_20)
			{
				// Both checks run. If both sides reach 3 in the same tick, the AI check runs last
				// and state becomes Spell06_30.
				if(PlayerFlag.FlagStand.Caps == 3)
					state = States.Spell06_40;
				if(AIFlag.FlagStand.Caps == 3)
					state = States.Spell06_30;
			}

			if(state == States.Spell06_30)
			{
				GameWorld.Instance.ExitMap();
				// No branch handles Idle, so later ticks do nothing.
				state = States.Idle;
			}
			if(state == States.Spell06_40)
			{
				GameSpecific.ChallengeResultWindow.SetCurrentMissionWon (medal);	
				state = States.Idle;
			}
		}
	}
}
