/*
 * Runs a timed capture-the-flag mission as a state machine driven by the game map's tick event.
 * The constructor calls CutMoney with 0 for both sides and subscribes OnTick. On each tick, OnTick
 * checks the state field in a fixed sequence of blocks. Setup picks the medal text and time limit
 * from the AI difficulty name, then a briefing box waits for a button press. After that the timer
 * is watched, and when it runs out the capture counts decide a loss, overtime or a win.
 */
namespace MapScript
{
	using Engine;
	using Engine.EntitySystem;
	using Engine.MapSystem;
	using Engine.MathEx;
	using Engine.PhysicsSystem;
	using Engine.Renderer;
	using Engine.SoundSystem;
	using Engine.UISystem;
	using GameCommon;
	using GameEntities;
    using GameSpecific;
    using MapSciptFunctions;
	using Modules.CaptureTheFlag;
	using System;
	
	[InitializableAttribute()]
	class MapScript : global::MapSciptFunctions.MapSciptFunctions
	{
		/// <summary>
		/// Idle has no block in OnTick, so the machine stays there until a callback, such as the
		/// briefing button, sets another state.
		/// </summary>
		enum States
		{
			Start,
			Init,
		    Time01_010,
			Time01_020,
			Time01_030,
			Time01_040,
			Time01_050,
			Time01_060,
			Time01_070,
			Time01_080,
			Time01_090,
			Idle
		}

		/// <summary>
		/// Start, the first member.
		/// </summary>
		States state = States.Start;
		/// <summary>
		/// This is 600 for each of the three matched difficulty names and stays 0 if the name
		/// contains none of them.
		/// </summary>
		private int missionTime;
		/// <summary>
		/// This stays empty unless the difficulty name matches, and it is handed to the result
		/// window on a win.
		/// </summary>
		private string medal = "";

		public MapScript()
		{
			CutMoney(AI, 0);
			CutMoney(Player, 0);

		    // Player and AI may still be null here, which is why OnTick starts in Start and waits
		    // until both exist.
		    GameMap.Instance.Tick += OnTick;
		}

		/// <summary>
		/// The blocks are not chained with else, so a state set in one block is handled by a later
		/// block in the same tick. For example, Init falls straight through into showing the
		/// briefing.
		/// </summary>
		void OnTick( Entity tickingGameMap )
		{
            //Startzustand
            if (state == States.Start)
            {
                if (Player != null)
                {
                    if (AI != null)
                    {
                        state = States.Init;
                    }
                }
            }
            if(state == States.Init)
            {
                ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.All);          
                // The three checks run in turn, so the last match wins; a name containing both
                // "Silver" and "Gold" gets the gold medal text.
                if (((AI)this.AI.Intellect).Difficulty.Name.Contains("Bronze"))
                {
                    this.medal = TextProvider.GetFromID("Bronzemedal_Won");
                    this.missionTime = 600;
                }
                if (((AI)this.AI.Intellect).Difficulty.Name.Contains("Silver"))
                {
                    this.medal = TextProvider.GetFromID("Silvermedal_Won");
                    this.missionTime = 600;
                }
                if (((AI)this.AI.Intellect).Difficulty.Name.Contains("Gold"))
                {
                    this.medal = TextProvider.GetFromID("Goldmedal_Won");
                    this.missionTime = 600;
                }
                this.ShowTimerGUI(this.missionTime);   
                state = States.Time01_010;
            }
		    //Missionbriefing
		    if (state == States.Time01_010)
		    {
                string MissionText = TextProvider.GetFromID("04_Time_Welcome");
		        string Headline = TextProvider.GetFromID("Welcome_Headline");
                MakeMessageBox(MissionText, Headline, delegate(EButton sender)
                {
                    state = States.Time01_020;
                });
                // Moving to Idle stops the box from being created again on every tick while it
                // waits for the button.
                state = States.Idle;
            }
            if (state == States.Time01_020)
            {                
                CutMoney(AI, 450);
                CutMoney(Player, 450);
                // CutMoney with 450 is called on every tick until Timer becomes positive, and only
                // then is the task text shown.
                if(Timer > 0)
                {   
                    MakeTextBox(TextProvider.GetFromID("04_Time_Task_01"), TextProvider.GetFromID("WinningConditons_Headline"));
                    state = States.Time01_030;
                }                
            }
            if (state == States.Time01_030)
            {
                if (Timer <= 0)
                {
                    HideTimerGUI();
                    state = States.Time01_040;
                }
            }
            if (state == States.Time01_040)
            {
                // Exactly one of the three comparisons holds, so equal counts lead to overtime and
                // any lead ends the match.
                if(PlayerFlag.FlagStand.Caps == AIFlag.FlagStand.Caps)
                {   
                    state = States.Time01_050;
                }
                if(AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps)
                {   
                    state = States.Time01_070;
                }
                if(PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps)
                {   
                    state = States.Time01_080;
                }
            }            
            if (state == States.Time01_050)
            {
                PlaySound("Sounds\\Overtime\\Overtime.ogg");
                MakeTextBox(TextProvider.GetFromID("04_Time_Task_02"), TextProvider.GetFromID("Overtime_Headline"));     
                state = States.Time01_060;
            }          
            // Overtime stays in this state while the counts are level, and the first capture that
            // breaks the tie decides the result.
            if (state == States.Time01_060)
            {
                if (AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps)
                {
                    state = States.Time01_070;
                }
                if (PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps)
                {
                    state = States.Time01_080;
                }
            }
            //Lost
            if (state == States.Time01_070)
            {
                GameWorld.Instance.ExitMap();                
                state = States.Idle;
            }
            //Won
            if (state == States.Time01_080)
            {
                // The medal text chosen during Init is passed here, and it is empty if no
                // difficulty name matched.
                ChallengeResultWindow.SetCurrentMissionWon(this.medal);  
                state = States.Idle;
            }
		}
    }
}
