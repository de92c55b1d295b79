/*
 * Runs a three-task tutorial map as a state machine advanced once per game-map tick. The
 * constructor passes 0 to CutMoney for both Player and AI, switches off their spell slots 0 to 6,
 * hides every arrow and sign object, and hooks OnTick to the map's Tick event. OnTick checks the
 * state in a fixed sequence of independent if-blocks, so several states can pass in one tick.
 * Blocks that open a message box park the state at Idle, and the button callback moves it on. Task
 * three loops back to Basic05_080 on timeout and ends in Basic05_110 when won.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MapSciptFunctions;
using Engine;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.SoundSystem;
using Engine.UISystem;
using GameCommon;
using GameEntities;
using GameSpecific;

namespace MapScript
{
	[Initializable]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		/// <summary>
		/// Blocks in OnTick run in this order, so a state set by an earlier block is handled in the
		/// same tick. Idle matches no block and is left only through a message-box callback.
		/// </summary>
		enum States
		{
			Start,
			Init,
			Basic05_010,
			Basic05_011,
			Basic05_015,
			Basic05_017,
			Basic05_019,
			Basic05_020,
			Basic05_030,
			Basic05_033,
			Basic05_035,
			Basic05_040,
			Basic05_045,
			Basic05_050,
			Basic05_060,
			Basic05_065,
			Basic05_070,
			Basic05_080,
			Basic05_085,
			Basic05_090,
			Basic05_093,
			Basic05_095,
			Basic05_100,
			Basic05_105,
			Basic05_110,
			Idle
		}
	

		/// <summary>
		/// Starts at Init, so the first tick runs the difficulty setup.
		/// </summary>
		States state = States.Init;

		/// <summary>
		/// Filled in the constructor by substring match on TextUserData. A digit in that text later
		/// picks which objects to show or hide, so any text containing "1" counts as group 1.
		/// </summary>
		List<MapObject> signs = new List<MapObject>();
		List<MapObject> arrows = new List<MapObject>();

		/// <summary>
		/// Taken on every tick spent in Basic05_015. Task one's kill goal is met once the live
		/// count falls by 4, for example from 12 to 8.
		/// </summary>
		int aiFactionObjectCount;
		/// <summary>
		/// Stays empty unless a difficulty name matched in Init. It is passed to
		/// SetCurrentMissionWon on victory.
		/// </summary>
		string medal = "";

		int playerMoneyTask1;
		int playerMoneyTask2;
		int aiMoneyTask2;
		int aiMoneyTask3;

		/// <summary>
		/// Task three's limit in seconds, passed to ShowTimerGUI. The text field below holds the
		/// same value as m:ss.
		/// </summary>
		int timeForTask3;
		string timeForTextInMinutes;

		public MapScript()
		{
			// When the map is destroyed, the statistics window is closed through ShowStatistics.
			Map.Instance.Destroying += delegate( Entity map )
			{
				ChallengeResultWindow.ShowStatistics( ChallengeResultWindow.ShowStatisticsMode.CloseWindow );
			};

			// Every spell slot from 0 to 6 is switched off, so nothing can be used until a task
			// state enables it.
			CutMoney( Player, 0 );
			Player.Spells[0].Exists = false;
			Player.Spells[1].Exists = false;
			Player.Spells[2].Exists = false;
			Player.Spells[3].Exists = false;
			Player.Spells[4].Exists = false;
			Player.Spells[5].Exists = false;
			Player.Spells[6].Exists = false;

			CutMoney( AI, 0 );
			AI.Spells[0].Exists = false;
			AI.Spells[1].Exists = false;
			AI.Spells[2].Exists = false;
			AI.Spells[3].Exists = false;
			AI.Spells[4].Exists = false;
			AI.Spells[5].Exists = false;
			AI.Spells[6].Exists = false;

			// The null check must come first because objects with no user data would throw on
			// Contains.
			arrows = GetObjects( delegate( MapObject arrow )
			{
				return ( arrow.TextUserData != null ) && ( arrow.TextUserData.Contains( "arrow" ) );
			} );

			signs = GetObjects( delegate( MapObject sign )
			{
				return ( sign.TextUserData != null ) && ( sign.TextUserData.Contains( "sign" ) );
			} );

			// All arrows and signs start hidden, and task states reveal them by digit.
			foreach ( MapObject arrow in arrows )
			{
				arrow.Visible = false;
			}

			foreach ( MapObject sign in signs )
			{
				sign.Visible = false;
			}

			// This subscription is the only thing that drives OnTick and therefore the whole
			// script.
			GameMap.Instance.Tick += new Entity.TickDelegate( OnTick );
		}

		private void OnTick( Entity tickingGameMap )
		{
			// Start moves to Init only once both Player and AI exist.
			if ( ( state == States.Start ) && ( Player != null ) && ( AI != null ) )
			{
				state = States.Init;
			}

			//Init
			if ( state == States.Init )
			{
				// Caps is reset to -2. Later states wait for it to read -1, 0 or 2.
				PlayerFlag.FlagStand.Caps = -2;

				// These are three separate checks, not else-if. A name matching none leaves all
				// amounts at 0 and medal empty, and a name containing several words takes the last
				// match, Gold.
				if ( ( ( AI )AI.Intellect ).Difficulty.Name.Contains( "Bronze" ) )
				{
					medal = TextProvider.GetFromID( "Bronzemedal_Won" );

					playerMoneyTask1 = 250;
					playerMoneyTask2 = 400;
					aiMoneyTask2 = 200;
					aiMoneyTask3 = 300;

					timeForTask3 = 480;
				}

				if ( ( ( AI )AI.Intellect ).Difficulty.Name.Contains( "Silver" ) )
				{
					medal = TextProvider.GetFromID( "Silvermedal_Won" );

					playerMoneyTask1 = 205;
					playerMoneyTask2 = 350;
					aiMoneyTask2 = 300;
					aiMoneyTask3 = 350;

					timeForTask3 = 400;
				}

				if ( ( ( AI )AI.Intellect ).Difficulty.Name.Contains( "Gold" ) )
				{
					medal = TextProvider.GetFromID( "Goldmedal_Won" );

					playerMoneyTask1 = 180;
					playerMoneyTask2 = 300;
					aiMoneyTask2 = 400;
					aiMoneyTask3 = 350;

					timeForTask3 = 300;
				}

				// For example, 400 gives 6 minutes and 40 seconds, shown as "6:40". 485 would give
				// "8:05" because seconds under 10 are zero-padded.
				int minutes = timeForTask3 / 60;
				int seconds = timeForTask3 - minutes * 60;

				timeForTextInMinutes = minutes + ":" + ( seconds < 10 ? "0" : "" ) + seconds;

				state = States.Basic05_010;
			}

			//Willkommen
			if ( state == States.Basic05_010 )
			{
				MakeTextBox( TextProvider.GetFromID( "01_Basic_05_Welcome" ), TextProvider.GetFromID( "Welcome_Headline" ) );
				state = States.Basic05_015;
			}

			//Wait until block 3 is reached
			if ( state == States.Basic05_015 )
			{
				// The count is refreshed each tick until the camera reaches PigStand_1, so it
				// reflects the AI forces at that moment.
				aiFactionObjectCount = AIFactionObjects.Count;

				// Objects in the central screen area from 0.3 to 0.7 are tested against
				// PigStand_1, which is looked up by name once per candidate.
				Map.Instance.GetObjectsByScreenRectangle( new Rect( 0.3f, 0.3f, 0.7f, 0.7f ),
					delegate( MapObject candidateMapObject )
					{	
						if ( candidateMapObject == Entities.Instance.GetByName( "PigStand_1" ) )
						{
							PlaySound( GameMap.Instance.GetVirtualFileDirectory() + "\\Test.ogg" );
							state = States.Basic05_017;
						}
					} );
			}

			//Sign 1 sagt vorhandene Feinde zerstören
			if ( state == States.Basic05_017 )
			{
				//Sign 1 und Pfeil 1 anzeigen
				foreach ( MapObject arrow in arrows )
				{
					if ( arrow.TextUserData.Contains( "1" ) )
					{
						arrow.Visible = true;
					}
				}

				foreach ( MapObject sign in signs )
				{
					if ( sign.TextUserData.Contains( "1" ) )
					{
						sign.Visible = true;
					}
				}
				MakeTextBox( TextProvider.GetFromID( "01_Basic_05_TaskOne_02" ), TextProvider.GetFromID( "Task_Headline" ) );

				state = States.Basic05_019;
			}

			//Wait until block 5 is reached
			if ( state == States.Basic05_019 )
			{
				// Only buildings are tested this time, against ProductionBuilding_1.
				Map.Instance.GetObjectsByScreenRectangle( new Rect( 0.3f, 0.3f, 0.7f, 0.7f ), Map.FilterGroups.Buildings,
					delegate( MapObject candidateMapObject )
					{
						if ( candidateMapObject == Entities.Instance.GetByName( "ProductionBuilding_1" ) )
						{
							PlaySound( GameMap.Instance.GetVirtualFileDirectory() + "\\Test.ogg" );
							state = States.Basic05_020;
						}
					} );
			}

			//Schild 3 sagt killt alle Gegner und nehmt euch die Fahne
			if ( state == States.Basic05_020 )
			{
				//Sign 3 und Pfeil 3 anzeigen
				foreach ( MapObject arrow in arrows )
				{
					if ( arrow.TextUserData.Contains( "3" ) )
					{
						arrow.Visible = true;
					}
				}

				foreach ( MapObject sign in signs )
				{
					if ( sign.TextUserData.Contains( "3" ) )
					{
						sign.Visible = true;
					}
				}

				// State is parked at Idle on the next line. Pressing the button later sets
				// Basic05_030.
				MakeMessageBox( TextProvider.GetFromID( "01_Basic_05_TaskOne_03" ), TextProvider.GetFromID( "Task_Headline" ), delegate( EButton sender )
				{
					state = States.Basic05_030;
				} );
				state = States.Idle;
			}

			//Spieler bekommt Geld und die Bauliste wird freigeschaltet
			if ( state == States.Basic05_030 )
			{
				// The player receives the difficulty's first money amount, and only spell slots 0
				// and 1 are enabled.
				CutMoney( Player, playerMoneyTask1 );

				Player.Spells[0].Exists = true;
				Player.Spells[1].Exists = true;

				Player.Spells[2].Exists = false;
				Player.Spells[3].Exists = false;
				Player.Spells[4].Exists = false;
				Player.Spells[5].Exists = false;
				Player.Spells[6].Exists = false;


				MakeTextBox( TextProvider.GetFromID( "01_Basic_05_TaskOne_04" ), TextProvider.GetFromID( "Task_Headline" ) );

				state = States.Basic05_033;
			}

			//Wait until player killed enough enemies
			if ( state == States.Basic05_033 )
			{
				// This check and the flag check below run independently. Arrow 2 appears after
				// four AI objects are lost, but removing the AI flag alone also advances the task.
				if ( ( AIFactionObjects.Count <= ( aiFactionObjectCount - 4 ) ) )
				{
					//Sign 1 und Pfeil 1 ausblenden
					foreach ( MapObject arrow in arrows )
					{
						if ( arrow.TextUserData.Contains( "1" ) )
						{
							arrow.Visible = false;
						}
					}

					foreach ( MapObject sign in signs )
					{
						if ( sign.TextUserData.Contains( "1" ) )
						{
							sign.Visible = false;
						}
					}

					//Sign 2 und Pfeil 2 anzeigen
					foreach ( MapObject arrow in arrows )
					{
						if ( arrow.TextUserData.Contains( "2" ) )
						{
							arrow.Visible = true;
						}
					}
				}

				if ( ( AIFlag.FlagStand.IsFlagPresent == false ) )
				{
					//Sign 2 und Pfeil 2 ausblenden
					foreach ( MapObject arrow in arrows )
					{
						if ( arrow.TextUserData.Contains( "2" ) )
						{
							arrow.Visible = false;
						}
					}

					// The AI is given 225 and only spell slot 1, so it can start rebuilding.
					MakeTextBox( TextProvider.GetFromID( "01_Basic_05_TaskOne_05" ), TextProvider.GetFromID( "Task_Headline" ) );

					//Spieler neutral, Gegner Spieler
					CutMoney( AI, 225 );

					//Gegner bekommt die Bauliste
					AI.Spells[0].Exists = false;
					AI.Spells[1].Exists = true;
					AI.Spells[2].Exists = false;
					AI.Spells[3].Exists = false;
					AI.Spells[4].Exists = false;
					AI.Spells[5].Exists = false;
					AI.Spells[6].Exists = false;

					state = States.Basic05_035;
				}
			}

			//Wait until AI loses the flag
			if ( ( state == States.Basic05_035 ) && ( PlayerFlag.FlagStand.Caps == -1 ) )
			{
				state = States.Basic05_040;
			}

			//Message-Box Aufgabe geschafft
			if ( state == States.Basic05_040 )
			{
				// Player building is switched off while the completion message is open.
				Player.Spells[0].Exists = false;
				Player.Spells[1].Exists = false;
				Player.Spells[2].Exists = false;

				MakeMessageBox( TextProvider.GetFromID( "01_Basic_05_TaskOne_06" ), TextProvider.GetFromID( "Task_Headline" ), delegate( EButton sender )
				{
					state = States.Basic05_045;
				} );
				state = States.Idle;
			}

			//Over Taks1 kill all units...
			if ( state == States.Basic05_045 )
			{
				// Before task two, the player's spawned units are marked for deletion, along with
				// every AI object whose Intellect is an OrderableAI. Signs are hidden, but arrows
				// are left as they are.
				for ( int i = 0; i < Player.SpawnedUnits.Count; ++i )
				{
					Player.SpawnedUnits[ i ].SetShouldDelete();
				}

				for ( int i = 0; i < AIFactionObjects.Count; ++i )
				{
					if ( AIFactionObjects[ i ].Intellect is OrderableAI )
					{
						AIFactionObjects[ i ].SetShouldDelete();
					}
				}

				foreach ( MapObject sign in signs )
				{
					sign.Visible = false;
				}

				state = States.Basic05_050;
			}

			//Task2 start
			if ( state == States.Basic05_050 )
			{
				CutMoney( Player, 0 );
				CutMoney( AI, 0 );

				Player.Spells[0].Exists = true;
				Player.Spells[1].Exists = true;
				Player.Spells[2].Exists = true;

				AI.Spells[2].Exists = false;

				// This message uses the no-pause variant, and its button moves the state to
				// Basic05_060.
				MakeMessageBoxNoPause( TextProvider.GetFromID( "01_Basic_05_TaskTwo_01" ), TextProvider.GetFromID( "Task_Headline" ), delegate( EButton sender )
				{
					state = States.Basic05_060;
				} );
				state = States.Idle;
			}

			//Give the money of task2
			if ( state == States.Basic05_060 )
			{
				// Task two money comes from the difficulty table.
				CutMoney( Player, playerMoneyTask2 );
				CutMoney( AI, aiMoneyTask2 );

				MakeTextBox( TextProvider.GetFromID( "01_Basic_05_TaskTwo_02" ), TextProvider.GetFromID( "Task_Headline" ) );

				state = States.Basic05_065;
			}

			//Wait until the flag belongs to the player
			if ( ( state == States.Basic05_065 ) && ( PlayerFlag.FlagStand.Caps == 0 ) )
			{
				// Reached when Caps reads 0. Money and player spells are cleared before the
				// completion message.
				CutMoney( Player, 0 );
				CutMoney( AI, 0 );

				Player.Spells[0].Exists = false;
				Player.Spells[1].Exists = false;
				Player.Spells[2].Exists = false;

				state = States.Basic05_070;
			}

			//Task2 complete
			if ( state == States.Basic05_070 )
			{
				MakeMessageBox( TextProvider.GetFromID( "01_Basic_05_TaskTwo_03" ), TextProvider.GetFromID( "Task_Headline" ), delegate( EButton sender )
				{
					state = States.Basic05_080;
				} );
				state = States.Idle;
			}

			//kill all the units before Task3.
			if ( state == States.Basic05_080 )
			{
				// This is also where a failed task three returns, so units are cleared again and
				// player spell slots 0 to 3 are re-enabled on each attempt.
				for ( int i = 0; i < Player.SpawnedUnits.Count; ++i )
				{
					Player.SpawnedUnits[ i ].SetShouldDelete();
				}

				for ( int i = 0; i < AIFactionObjects.Count; ++i )
				{
					if ( AIFactionObjects[ i ].Intellect is OrderableAI )
					{
						AIFactionObjects[ i ].SetShouldDelete();
					}
				}

				Player.Spells[0].Exists = true;
				Player.Spells[1].Exists = true;
				Player.Spells[2].Exists = true;
				Player.Spells[3].Exists = true;

				// The formatted time, such as "5:00", is inserted as the first format argument.
				string task3Text = string.Format( TextProvider.GetFromID( "01_Basic_05_TaskThree_01" ), timeForTextInMinutes );

				MakeMessageBoxNoPause( task3Text, TextProvider.GetFromID( "Task_Headline" ), delegate( EButton sender )
				{
					state = States.Basic05_085;
				} );
				state = States.Idle;
			}


			//task3 starts, money - maybe mehr bauen
			if ( state == States.Basic05_085 )
			{
				// Statistics are set to show only before victory or defeat.
				ChallengeResultWindow.ShowStatistics( ChallengeResultWindow.ShowStatisticsMode.OnlyBeforeVictoryOrDefeat );

				// The player always gets 450 here, while the AI's amount depends on difficulty.
				CutMoney( Player, 450 );
				CutMoney( AI, aiMoneyTask3 );

				AI.Spells[0].Exists = true;
				AI.Spells[1].Exists = true;
				AI.Spells[2].Exists = true;

				state = States.Basic05_090;
			}

			//top layer mit message-box TASK3 .gegnerflagge
			if ( state == States.Basic05_090 )
			{
				string task3Text = string.Format( TextProvider.GetFromID( "01_Basic_05_TaskThree_02" ), timeForTextInMinutes );
				MakeTextBox( task3Text, TextProvider.GetFromID( "Task_Headline" ) );

				// The text box and ShowTimerGUI are called again on every tick until Timer reads
				// above 0.
				ShowTimerGUI( timeForTask3 );

				if ( Timer > 0 )
				{
					state = States.Basic05_095;
				}

			}

			//Wait until the timer reaches 0 or Player has the flag
			if ( state == States.Basic05_095 )
			{
				// Both checks run. If time runs out and Caps reaches 2 in the same tick, the
				// second check wins and the task counts as won.
				if ( ( Timer <= 0 ) )
				{
					HideTimerGUI();
					state = States.Basic05_100;
				}

				if ( PlayerFlag.FlagStand.Caps == 2 )
				{
					HideTimerGUI();
					state = States.Basic05_110;
				}
			}

			//Task3 Fail, messagebox Klick OK Retry
			if ( state == States.Basic05_100 )
			{

				// On timeout, units are cleared so the retry at Basic05_080 starts from an empty
				// field.
				for ( int i = 0; i < Player.SpawnedUnits.Count; ++i )
				{
					Player.SpawnedUnits[ i ].SetShouldDelete();
				}

				for ( int i = 0; i < AIFactionObjects.Count; ++i )
				{
					if ( AIFactionObjects[ i ].Intellect is OrderableAI )
					{
						AIFactionObjects[ i ].SetShouldDelete();
					}
				}

				state = States.Basic05_105;
			}

			//try again (skip old frame base)
			if ( state == States.Basic05_105 )
			{
				// Pressing the button returns to Basic05_080, which restarts task three with fresh
				// money and a new timer.
				MakeMessageBox( TextProvider.GetFromID( "01_Basic_05_TaskThree_03" ), TextProvider.GetFromID( "Task_Failed_Headline" ), delegate( EButton sender )
				{
					state = States.Basic05_080;
				} );
				state = States.Idle;
			}

			//Victory
			if ( state == States.Basic05_110 )
			{
				// The medal text chosen in Init is reported, and Idle then stops all further
				// progress.
				ChallengeResultWindow.SetCurrentMissionWon( medal );
				state = States.Idle;
			}
		} //Ontick
	} //MapScript
} //namespace MapScript
