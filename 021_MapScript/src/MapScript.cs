/*
 * Runs a timed tower challenge as a state machine driven by the map's tick event. The constructor
 * hides every spell and places both flags. Each tick, OnTick then advances the state field through
 * four phases. First comes a 60-second building phase in which influence spells are withheld. Next
 * a reset clears units and loads a difficulty-specific AI. Last is a contest that ends once either
 * side has fewer than the minimum number of towers. The state checks are separate if blocks in
 * order, so one tick can pass through several states.
 */
using System;
using System.Linq;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx; 
using GameCommon;
using GameEntities;
using GameSpecific;

namespace MapScript
{
  [InitializableAttribute]
	class MapScript : MapSciptFunctions.MapSciptFunctions
  {
		enum States
		{
			Start,
			Init,
			TowerMode03_010,
			TowerMode03_020,
			TowerMode03_030,
			TowerMode03_040,
			TowerMode03_050,
			TowerMode03_060,
			TowerMode03_070,
			TowerMode03_080,
			TowerMode03_090,
			Idle
		}

		/// <summary>
		/// Only OnTick changes this, always moving forward; Idle has no handler, so once reached
		/// the script does nothing more.
		/// </summary>
		States state = States.Start;

    Vec3 playerFlagPosition = new Vec3(1000, 1000, 0);
    Vec3 aiFlagPosition = new Vec3(-1000, -1000, 9);
    
    float timeForTowerBuildingPhase;
        
        
    int minTowersToBeInGame;

    string medal = "";

    /// <summary>
    /// Turns off all seven spells of each magician before play, moves the flags to fixed spots and
    /// removes their stands, then hooks OnTick to the map's tick.
    /// </summary>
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

      GameMap.Instance.Tick += OnTick;
  	}

    private void OnTick(Entity tickingGameMap)
    {
      // Waits until both magicians exist, because every later state dereferences Player and AI.
      if (state == States.Start)
      {
        if ((Player != null) && (AI != null)) 
          state = States.Init; 
      }
      
      if (state == States.Init)
      {
      	// Init runs only once, so this handler is registered once and shows statistics when the
      	// map is destroyed.
      	Map.Instance.Destroying += delegate(Entity map)
                {
                  ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.Default);
                };
      	timeForTowerBuildingPhase = 60;
				minTowersToBeInGame = 3;
				ShowTimerGUI(timeForTowerBuildingPhase);
				ShowNumberOfTowersGUI(); 
				// Each check uses Contains, so a later match overwrites an earlier one; if the
				// name matches none, medal keeps its initial value.
				if (AI.Intellect.Difficulty.Name.Contains("Bronze"))
       		medal = TextProvider.GetFromID("Bronzemedal_Won");
			  if (AI.Intellect.Difficulty.Name.Contains("Silver"))
         	medal = TextProvider.GetFromID("Silvermedal_Won");
			  if (AI.Intellect.Difficulty.Name.Contains("Gold"))
          medal = TextProvider.GetFromID("Goldmedal_Won");
				MakeTextBox(TextProvider.GetFromID("07_TowerMode_Task_01"), TextProvider.GetFromID("Task_Headline"));
				
        // Skips TowerMode03_010, which has no handler.
        state = States.TowerMode03_020;
      }
      	
			if (state == States.TowerMode03_020)
      {
				AI.Spells[6].Exists = true;		
				Player.Spells[6].Exists = true;	    		
				// Stays here until Timer reports a positive value, after ShowTimerGUI above has
				// been called.
				if (Timer > 0)
				        	state = States.TowerMode03_030;	
			}
			
			if (state == States.TowerMode03_030)
			{
				// Repeated every tick of the building phase, so influence spells stay off until
				// the timer runs out.
				foreach (MagicianUnit magician in new MagicianUnit[] { Player, AI })
              foreach (Spell spell in magician.Spells)
                if (spell is SpellAddInfluence)
                  spell.Exists = false;
        	if (Timer <= 0)
	      	{
	      		foreach (MagicianUnit magician in new MagicianUnit[] { Player, AI })
                foreach (Spell spell in magician.Spells)
                  if (spell is SpellAddInfluence)
                    spell.Exists = true; 

					HideTimerGUI();          
	      	  state = States.TowerMode03_040;
	      	}
			}	

      if (state == States.TowerMode03_040)
	  	{
	  		// Removes units spawned during building; on the AI side only objects whose intellect
	  		// is an OrderableAI are deleted.
	  		for(int  i = 0; i<Player.SpawnedUnits.Count; i++)
	  			Player.SpawnedUnits[i].SetShouldDelete();
	  			
				for (int i = 0; i<AIFactionObjects.Count ; i++)
	  			if (AIFactionObjects[i].Intellect is OrderableAI) 
	  				AIFactionObjects[i].SetShouldDelete();
	  				
	  		if (AI.Intellect.Difficulty.Name.Contains("Bronze"))
        	SetAI("Tower03_Bronze");
            
    	if (AI.Intellect.Difficulty.Name.Contains("Silver"))
       		SetAI("Tower03_Silver");                
            
     	if (AI.Intellect.Difficulty.Name.Contains("Gold"))
      		SetAI("Tower03_Gold");

	  		// The AI gets spells 1 to 6 while spell 0 stays off; the player gets all seven.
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
				
        state = States.TowerMode03_050;
      }
      
      if (state == States.TowerMode03_050)
      {
      	// Both checks run in order, so if both sides drop below the minimum in the same tick the
      	// AI check wins. Example: PlayerTowers 2 and AiTowers 1 with minimum 3 ends in
      	// TowerMode03_090.
      	if((PlayerTowers<minTowersToBeInGame))
        	state = States.TowerMode03_080;
      	if((AiTowers<minTowersToBeInGame))
        	state = States.TowerMode03_090;
      }

      if (state == States.TowerMode03_080)
      {
      	GameWorld.Instance.ExitMap();
        state = States.Idle;
      }
      
      if (state == States.TowerMode03_090)
      {
        // Records the win with the medal text chosen in Init.
        ChallengeResultWindow.SetCurrentMissionWon(medal);               
      	state = States.Idle;
      }
    }
	}
}
