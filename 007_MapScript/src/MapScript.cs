/*
 * Runs a timed challenge map as a state machine driven by the map tick. The constructor disables
 * every spell slot for both sides, collects fence objects by their text user data, hides their
 * particles and subscribes OnTick. Once both sides exist, OnTick takes a money amount, a time
 * limit and medal text from the AI difficulty name, then shows a chain of message boxes. Each box
 * parks the state at Idle until its confirm button sets the next state. It then cuts AI money,
 * enables some spells and starts a timer, and ends on either flag captures or the timer running
 * out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.UISystem;
using GameCommon;
using GameEntities;
using MapSciptFunctions;



namespace MapScript
{
	[Initializable]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		enum States
		{
			Start,
			Init,
			Basic04_010,
			Basic04_020,
			Basic04_030,
			Basic04_040,
			Basic04_050,
			Basic04_060,
			Basic04_070,
			Basic04_080,
			Basic04_085,
			Basic04_090,
			Basic04_100,
			Idle,
		}

		/// <summary>
		/// Shared by OnTick and the button callbacks; Idle makes OnTick do nothing until a callback
		/// moves it on.
		/// </summary>
		States state = States.Start;

		List<MapObject> fences;
		List<MapObject> staticFences;

		/// <summary>
		/// Stays empty, and the task values stay zero, unless the difficulty name contains Bronze,
		/// Silver or Gold.
		/// </summary>
		private string medal = "";

		private int aiMoneyTask;
		private int timeForTask;
		private string timeForTextInMinutes;

		public MapScript()
		{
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

				fences = GetObjects(delegate(MapObject fence)
				{
					// The null check comes first because objects without user data have a null
					// TextUserData and Contains would throw.
					return fence.TextUserData != null && fence.TextUserData.Contains( "Fence" );
				} );

				staticFences = GetObjects(delegate(MapObject staticFence)
				{
					return staticFence.TextUserData != null && staticFence.TextUserData.Contains(
						"staticFences" );
				});

				foreach( MapObject fence in fences )
				{
					SetParticlesVisibility( fence, false );
				}

				foreach( MapObject staticFence in staticFences )
				{
					SetParticlesVisibility( staticFence, false );
				}

				Entities.CreateDeleteEntityDelegate SendSpawnedUnits = delegate( Entity createdEntity )
				{
					if( createdEntity.Type.Name == "Disruptor" && createdEntity is Unit )
					{
						createdEntity.PostCreated += delegate( Entity entity, bool loaded )
						{
						};
					}
				};

				Entities.Instance.CreateEntity += SendSpawnedUnits;

				// Removes the creation handler when the map is destroyed, so it is not left
				// attached to the global Entities instance.
				GameMap.Instance.Destroying += delegate( Entity entity )
				{
					Entities.Instance.CreateEntity -= SendSpawnedUnits;
				};
			}

			GameMap.Instance.Tick += OnTick;
		}

		

		void OnTick( Entity tickingGameMap )
		{
			// The blocks are separate ifs, not else-ifs, so one tick can pass through several
			// states, for example Start to Init to Basic04_010.
			if( state == States.Start && Player != null && AI != null )
				state = States.Init;

			if( state == States.Init )
			{
				
				if (((AI)AI.Intellect).Difficulty.Name.Contains("Bronze"))
				{
					medal = TextProvider.GetFromID("Bronzemedal_Won");
					aiMoneyTask = 80;
					timeForTask = 330;
				}
				// If more than one name matches, the later check wins, so Gold overrides Silver
				// and Silver overrides Bronze.
				if (((AI)AI.Intellect).Difficulty.Name.Contains("Silver"))
				{
					medal = TextProvider.GetFromID("Silvermedal_Won");
					aiMoneyTask = 140;
					timeForTask = 480;
				}

				if (((AI)AI.Intellect).Difficulty.Name.Contains("Gold"))
				{
					medal = TextProvider.GetFromID("Goldmedal_Won");
					aiMoneyTask = 165;
					timeForTask = 600;
				}

				// For example, 330 gives 5 minutes and 30 seconds, so "5:30"; 600 gives 10 and 0,
				// padded to "10:00".
				int minutes = (int)(timeForTask / 60f);
				int seconds = (int)(timeForTask - minutes * 60f);
				timeForTextInMinutes = minutes + ":" + (seconds < 10 ? "0" : "") + seconds;

				GameSpecific.ChallengeResultWindow.ShowStatistics(GameSpecific.ChallengeResultWindow.ShowStatisticsMode.ShowAll);
							
				state = States.Basic04_010;
			}
						
			if (state == States.Basic04_010)
			{
				string text = TextProvider.GetFromID( "01_Basic_04_Welcome" );
				string headline = TextProvider.GetFromID( "Welcome_Headline" );
				EButton.ClickDelegate onConfirmButton = delegate( EButton sender )
				{
					state = States.Basic04_030;
				};
				MakeMessageBox(text, headline, onConfirmButton);
				// Setting Idle straight after opening the box stops a new box from opening on
				// every tick while the first waits for confirmation.
				state = States.Idle;
			}

			if (state == States.Basic04_030)
			{
				string text = TextProvider.GetFromID( "01_Basic_04_TaskOne_02" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				EButton.ClickDelegate onConfirmButton = delegate( EButton sender )
				{
					state = States.Basic04_040;
				};
				MakeMessageBox(text, headline, onConfirmButton);
				state = States.Idle;
			}

			if (state == States.Basic04_040)
			{
				string text = TextProvider.GetFromID( "01_Basic_04_TaskOne_03" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				EButton.ClickDelegate onConfirmButton = delegate( EButton sender )
				{
					state = States.Basic04_050;
				};
				MakeMessageBox(text, headline, onConfirmButton);
				state = States.Idle;
			}

			if (state == States.Basic04_050)
			{
				// Inserts the formatted time limit into the localized task text.
				string text = string.Format( TextProvider.GetFromID( "01_Basic_04_TaskOne_04" ), timeForTextInMinutes );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				EButton.ClickDelegate onConfirmButton = delegate( EButton sender )
				{
					state = States.Basic04_070;
				};
				MakeMessageBox( text, headline, onConfirmButton );
				state = States.Idle;
			}

			if (state == States.Basic04_070)
			{
				string text = TextProvider.GetFromID( "01_Basic_04_TaskOne_06" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				EButton.ClickDelegate onConfirmButton = delegate( EButton sender )
				{
					state = States.Basic04_080;
				};
				MakeMessageBox(text, headline, onConfirmButton);
				state = States.Idle;
			}
			
			if (state == States.Basic04_080)
			{
								
				// The state moves on only once Timer is positive, so this block runs again on the
				// next tick until then.
				CutMoney( AI, aiMoneyTask );

				AI.Spells[0].Exists = true;
				AI.Spells[1].Exists = true;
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
				Player.Spells[5].Exists = true;
				Player.Spells[6].Exists = false;

				MakeTextBox(TextProvider.GetFromID("01_Basic_04_TaskOne_07"), TextProvider.GetFromID("Task_Headline"));
				ShowTimerGUI(timeForTask);
				
				if (Timer > 0)
				{
					state = States.Basic04_085;
				}
			}

			if (state == States.Basic04_085)
			{
				// The timer check runs after the capture check, so if the timer expires on the
				// same tick as the third capture, Basic04_100 wins.
				if (AIFlag.FlagStand.Caps == 3)
				{
					state = States.Basic04_090;
				}

				if (Timer <= 0)
				{
					HideTimerGUI();
					state = States.Basic04_100;
				}
			}

			if (state == States.Basic04_090)
			{
				HideTimerGUI();
				// Three AI captures end the map without the won call made in Basic04_100.
				GameWorld.Instance.ExitMap();
				state = States.Idle;
			}

			if (state == States.Basic04_100)
			{
				// Reports the medal text chosen in Init; Idle then stops all further processing.
				GameSpecific.ChallengeResultWindow.SetCurrentMissionWon( medal );
				state = States.Idle;
			}
		}
	}
	
}
