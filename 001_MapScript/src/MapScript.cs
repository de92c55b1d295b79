/*
 * Runs an advanced skirmish match as a state machine driven by the game map's tick. The
 * constructor locks all seven spells for both factions and hooks OnTick. OnTick reads the menu
 * settings once, turns on the chosen tower, time and flag modes, and can run a timed building
 * phase in which only spell 6 works and builder AIs play. It then clears the units, restores the
 * chosen AI difficulties, unlocks the spells and shows the winning conditions. GetMessage picks
 * both that text and the next state through its ref parameter. OnTick then checks for win, loss or
 * overtime every tick until the map is exited or the mission is marked won.
 */
using System;
using System.Linq;
using Engine;
using Engine.MathEx;
using Engine.EntitySystem;
using Engine.MapSystem;
using GameCommon;
using GameEntities;
using GameSpecific;
using MapSciptFunctions;
using Engine.UISystem;
using Modules.CaptureTheFlag;


namespace MapScript
{
	/// <summary>
	/// Defines a script functioning in the entity which is assigned to a map object with the script name <see cref="MapScript"/>.
	/// </summary>
	[Initializable]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		//enum defintions

		//placeholder of the state machine
		enum States { GUI = -1, Start, Init, SetPlayMode, PrepareForGame, TowerMode_BuildingPhase_01, TowerMode_BuildingPhase_02, TowerMode_BuildingPhase_03, TowerMode_BuildingPhase_04, TimeMode_Check, ShowMessageWithWinningConditions,  Advanced_Skirmish_CheckWinningConditions, Advanced_Skirmish_Lost, Advanced_Skirmish_Won, Advanced_Skirmish_Overtime, Advanced_Skirmish_TowerModeOvertime, Idle };

		//variables definitions

		//placeholder of the state machine
		States state;

		/// <summary>
		/// Target positions handed to HideFlag when tower mode runs without flags.
		/// </summary>
		Vec3 playerFlagPosition = new Vec3( 1000, 1000, 0 );
		Vec3 aiFlagPosition = new Vec3( -1000, -1000, 9 );

		/// <summary>
		/// These settings are copied from the menu windows once, in the Init state, and are only
		/// read after that.
		/// </summary>
		float timeLimitforTheMatch;
		int numberOfMinimumTowers;
		float timeForTowerBuildingPhase;
		int numberOfCapsToWin;
		int difficultyIndex;

		/// <summary>
		/// Stays empty unless the AI faction's intellect is a GameEntities.AI; the building phase
		/// hands it back to SetAI to restore the AI's original difficulty.
		/// </summary>
		string difficultyName = "";

		/// <summary>
		/// Set only when the player avatar has no associated object and the Player faction's
		/// intellect is a GameEntities.AI, so the player side is run by an AI.
		/// </summary>
		int playerDifficultyIndex;
		string playerDifficultyName = "";

		/// <summary>
		/// These flags are set to true once, in SetPlayMode, and nothing in this script sets them
		/// back to false.
		/// </summary>
		bool flagModeActive;
		bool towerModeActive;
		bool timeModeActive;

		/////////////////////////////////////////
		//constructor
		public MapScript()
		{
			// Points the production-building AI's per-type building limit at the skirmish window's
			// implementation before the base class applies its own limits.
			CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = new CaptureTheFlagProductionBuildingAI.LimitBuildingsPerTypeDelegate( SkirmishExtendedWindow.LimitBuildingsPerType );
			base.LimitBuildingsPerType();

			//blocking the spells during the time of choosing the towers
			SetSpellExists( AI, 0, false );
			SetSpellExists( AI, 1, false );
			SetSpellExists( AI, 2, false );
			SetSpellExists( AI, 3, false );
			SetSpellExists( AI, 4, false );
			SetSpellExists( AI, 5, false );
			SetSpellExists( AI, 6, false );

			// The player gets the same indices 0 to 6. Spell 6 comes back in the building phase,
			// and the rest come back in TimeMode_Check.
			SetSpellExists( Player, 0, false );
			SetSpellExists( Player, 1, false );
			SetSpellExists( Player, 2, false );
			SetSpellExists( Player, 3, false );
			SetSpellExists( Player, 4, false );
			SetSpellExists( Player, 5, false );
			SetSpellExists( Player, 6, false );

			// Everything after construction happens in OnTick, because this handler is the only
			// place the state advances.
			GameMap.Instance.Tick += new Entity.TickDelegate( OnTick );



		}


		/////////////////////////
		private void OnTick( Entity tickingGameMap )
		{
			//initiate needed variables
			if ( ( state == States.Start ) && ( Player != null ) && ( AI != null ) )
			{
				// The state blocks below are separate ifs, not else branches, so one tick can
				// cascade through Init, SetPlayMode, PrepareForGame and beyond as soon as both
				// factions exist.
				state = States.Init;


			}

			//set some variables at the begining
			if ( state == States.Init )
			{
				// Init is left in the same tick, so this handler is attached only once.
				Map.Instance.Destroying += delegate( Entity map ) // Only triggers when restart a challenge.
				{
					ChallengeResultWindow.ShowStatistics( ChallengeResultWindow.ShowStatisticsMode.FactionBars );
				};



				//get the time limit for the match
				timeLimitforTheMatch = GameSpecific.SkirmishExtendedWindow.TimeLimit;

				//get number minimum towers needed to win the game
				numberOfMinimumTowers = GameSpecific.SkirmishExtendedWindow.MinimumTowers;

				//get the time limit for the tower selecting
				timeForTowerBuildingPhase = GameSpecific.SkirmishExtendedWindow.BuildingTime;


				//get the caps to win from the settings menu
				numberOfCapsToWin = GameSpecific.MapLaunchWindow.CapsToWin;
				// A cap count of 0 marks a match with no cap limit. The time-mode branches later
				// test numberOfCapsToWin == 0 to decide the match by comparing caps when the clock
				// runs out.
				if ( SkirmishExtendedWindow.FlagCountType != SkirmishExtendedWindow.FlagCountTypes.FlagLimit ) numberOfCapsToWin = 0;


				// Difficulty slot 1 belongs to the AI faction and slot 0 to the player faction, as
				// read further down.
				difficultyIndex = MapLaunchWindow.Settings.Difficulty[1];
				if ( AI.Intellect is GameEntities.AI ) { difficultyName = ( (GameEntities.AI)AI.Intellect ).Difficulty.Name; }
				// Player difficulty is captured only for an AI-controlled player side, meaning no
				// avatar object and an AI intellect; otherwise it stays 0 and an empty string.
				if ( PlayerAvatar.AssociatedObject == null )
				{
					if ( Player.Intellect is GameEntities.AI )
					{
						playerDifficultyIndex = MapLaunchWindow.Settings.Difficulty[0];
						playerDifficultyName = ( (GameEntities.AI)Player.Intellect ).Difficulty.Name;
					}
				}

				// Faction bars are shown whenever flags are in play; the default statistics are
				// used only for NoFlags.
				ChallengeResultWindow.ShowStatistics( SkirmishExtendedWindow.FlagCountType != SkirmishExtendedWindow.FlagCountTypes.NoFlags ? ChallengeResultWindow.ShowStatisticsMode.FactionBars : ChallengeResultWindow.ShowStatisticsMode.Default );
				state = States.SetPlayMode;
			}

			//checking which mode was selected
			if ( state == States.SetPlayMode )
			{

				// Tower and time modes follow the window's switches, while flag mode means any
				// flag count type other than NoFlags.
				if ( SkirmishExtendedWindow.TowerModeActive ) { towerModeActive = true; }
				if ( SkirmishExtendedWindow.TimeModeActive ) { timeModeActive = true; }

				if ( SkirmishExtendedWindow.FlagCountType != SkirmishExtendedWindow.FlagCountTypes.NoFlags ) { flagModeActive = true; }
				state = States.PrepareForGame;
			}

			//activate the selected modes
			if ( state == States.PrepareForGame )
			{
				//activate tower mode
				if ( towerModeActive )
				{

					//hide flags
					if ( ( towerModeActive ) && ( !flagModeActive ) )
					{
						// Flags are moved away only when towers are played without flags; with
						// flags on they stay at their stands.
						HideFlag( PlayerFlag, playerFlagPosition );
						HideFlag( AIFlag, aiFlagPosition );
					}

					// A building time of zero or less skips the building phase entirely and goes
					// straight to TimeMode_Check, where the spells are unlocked.
					if ( timeForTowerBuildingPhase > 0 )
					{
						//set bulder ai
						if ( difficultyIndex <= 2 ) { SetAI( "_VeryEasy_BuilderSET_AI_to_BuilderAI_VeryEasy" ); }
						// The difficulty index picks a builder AI by band: 2 or less is very easy,
						// 3 to 5 Bronze, 6 to 8 Silver, 9 and up Gold. For example, index 7
						// selects Silver.
						if ( ( difficultyIndex >= 3 ) && ( difficultyIndex <= 5 ) ) { SetAI( "AdvSkir_Builder_Bronze" ); }
						if ( ( difficultyIndex >= 6 ) && ( difficultyIndex <= 8 ) ) { SetAI( "AdvSkir_Builder_Silver" ); }
						if ( difficultyIndex >= 9 ) { SetAI( "AdvSkir_Builder_Gold" ); }
						if ( PlayerAvatar.AssociatedObject == null )
						{
							if ( Player.Intellect is GameEntities.AI )
							{
								// The AI-controlled player side gets a builder AI by the same
								// bands, using its own difficulty index.
								if ( playerDifficultyIndex <= 2 ) { SetPlayerAI( "_VeryEasy_BuilderSET_AI_to_BuilderAI_VeryEasy" ); }
								if ( ( playerDifficultyIndex >= 3 ) && ( playerDifficultyIndex <= 5 ) ) { SetPlayerAI( "AdvSkir_Builder_Bronze" ); }
								if ( ( playerDifficultyIndex >= 6 ) && ( playerDifficultyIndex <= 8 ) ) { SetPlayerAI( "AdvSkir_Builder_Silver" ); }
								if ( playerDifficultyIndex >= 9 ) { SetPlayerAI( "AdvSkir_Builder_Gold" ); }
							}
						}


						//set timer GUI
						ShowTimerGUI( timeForTowerBuildingPhase );

						//show number of towers
						ShowNumberOfTowersGUI();
						// The tower counter stays visible on both paths, because the later win
						// checks rely on tower counts.
						state = States.TowerMode_BuildingPhase_01;
					} else
					{
						//show number of towers
						ShowNumberOfTowersGUI();
						state = States.TimeMode_Check;
					}
				} else
				{
					state = States.TimeMode_Check;
				}
			}

			// Spell 6 is enabled every tick while this state waits for the building timer to
			// report a positive value. Only then is the message shown and the state moved on.
			if ( state == States.TowerMode_BuildingPhase_01 )
			{
				//enable the spell only for the towers
				SetSpellExists( AI, 6, true );
				SetSpellExists( Player, 6, true );

				//display the message and start the timer
				if ( Timer > 0 )
				{
					MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_BuildingPhase" ), TextProvider.GetFromID( "BuildingPhase_Headline" ) );
					// Paired with StopBlockingSpells, which runs once the building timer reaches
					// zero.
					StartBlockingSpells();
					state = States.TowerMode_BuildingPhase_02;
				}
			}

			//check the timer
			if ( state == States.TowerMode_BuildingPhase_02 )
			{
				//if time is over change the state
				if ( Timer <= 0 )
				{
					// Ending the phase undoes the three things set up for it: spell blocking, the
					// phase message and the timer display.
					StopBlockingSpells();
					RemoveCurrentTextBoxWindow();
					HideTimerGUI();
					state = States.TowerMode_BuildingPhase_03;

				}
			}

			// Runs in a single tick. It removes the units made during the building phase, swaps
			// the builder AIs back to the chosen difficulty, and moves on to TimeMode_Check.
			if ( state == States.TowerMode_BuildingPhase_03 )
			{
				//delete all units to start without any units
				for ( int i = 0; i < Player.SpawnedUnits.Count; i++ )
				{
					// Every unit the player faction has spawned is marked for deletion, whatever
					// its intellect.
					SetShouldDelete( Player.SpawnedUnits[i] );
				}


				for ( int i = 0; i < AIFactionObjects.Count; i++ )
				{
					// On the AI side, only objects whose intellect is an OrderableAI are marked.
					if ( AIFactionObjects[i].Intellect is OrderableAI ) { SetShouldDelete( AIFactionObjects[i] ); }
				}

				//change the ai from builder ai to the selected difficulty
				if ( AI.Intellect is GameEntities.AI )
				{

					// A very easy builder is replaced by one of three transition AIs, picked by
					// which marker the captured difficulty name contains. If none matches, the
					// builder stays.
					if ( ( (GameEntities.AI)AI.Intellect ).Difficulty.Name.Contains( "BuilderAI_VeryEasy" ) )
					{
						if ( difficultyName.Contains( "_0A_" ) ) { SetAI( "_VeryEasy_BuilderSET_AI_to_LOW" ); }
						if ( difficultyName.Contains( "_0B_" ) ) { SetAI( "_VeryEasy_BuilderSET_AI_to_MEDIUM" ); }
						if ( difficultyName.Contains( "_0C_" ) ) { SetAI( "_VeryEasy_BuilderSET_AI_to_HIGH" ); }
					}

					// Bronze, Silver and Gold builders go back to the exact difficulty name
					// captured in Init.
					if ( ( (GameEntities.AI)AI.Intellect ).Difficulty.Name.Contains( "Bronze" ) ) { SetAI( difficultyName ); }
					if ( ( (GameEntities.AI)AI.Intellect ).Difficulty.Name.Contains( "Silver" ) ) { SetAI( difficultyName ); }
					if ( ( (GameEntities.AI)AI.Intellect ).Difficulty.Name.Contains( "Gold" ) ) { SetAI( difficultyName ); }
				}

				if ( PlayerAvatar.AssociatedObject == null )
				{
					if ( Player.Intellect is GameEntities.AI )
					{
						// The same swap back is applied to an AI-controlled player side, using its
						// own captured difficulty name.
						if ( ( (GameEntities.AI)Player.Intellect ).Difficulty.Name.Contains( "BuilderAI_VeryEasy" ) )
						{
							if ( playerDifficultyName.Contains( "_0A_" ) ) { SetPlayerAI( "_VeryEasy_BuilderSET_AI_to_LOW" ); }
							if ( playerDifficultyName.Contains( "_0B_" ) ) { SetPlayerAI( "_VeryEasy_BuilderSET_AI_to_MEDIUM" ); }
							if ( playerDifficultyName.Contains( "_0C_" ) ) { SetPlayerAI( "_VeryEasy_BuilderSET_AI_to_HIGH" ); }
						}

						if ( ( (GameEntities.AI)Player.Intellect ).Difficulty.Name.Contains( "Bronze" ) ) { SetPlayerAI( playerDifficultyName ); }
						if ( ( (GameEntities.AI)Player.Intellect ).Difficulty.Name.Contains( "Silver" ) ) { SetPlayerAI( playerDifficultyName ); }
						if ( ( (GameEntities.AI)Player.Intellect ).Difficulty.Name.Contains( "Gold" ) ) { SetPlayerAI( playerDifficultyName ); }
					}
				}


				state = States.TimeMode_Check;
			}


			// With time mode on, this state repeats each tick, calling ShowTimerGUI again and
			// unlocking spells again, until Timer reports a positive value.
			if ( state == States.TimeMode_Check )
			{
				//show the timer for the actual match
				if ( timeModeActive )
				{
					ShowTimerGUI( timeLimitforTheMatch );
					if ( Timer > 0 ) { state = States.ShowMessageWithWinningConditions; }
				} else
				{
					state = States.ShowMessageWithWinningConditions;
				}

				// Undoes the lock from the constructor for all seven spells of both factions.
				SetSpellExists( AI, 0, true );
				SetSpellExists( AI, 1, true );
				SetSpellExists( AI, 2, true );
				SetSpellExists( AI, 3, true );
				SetSpellExists( AI, 4, true );
				SetSpellExists( AI, 5, true );
				SetSpellExists( AI, 6, true );

				SetSpellExists( Player, 0, true );
				SetSpellExists( Player, 1, true );
				SetSpellExists( Player, 2, true );
				SetSpellExists( Player, 3, true );
				SetSpellExists( Player, 4, true );
				SetSpellExists( Player, 5, true );
				SetSpellExists( Player, 6, true );



				//block the first spell in tower mode without flags
				if ( ( towerModeActive ) && ( !flagModeActive ) )
				{
					// In tower mode without flags, spell 0 is locked again. This happens only when
					// the AI faction is AI-driven; the player's spell 0 is locked only when the
					// player side is AI-controlled too.
					if ( AI.Intellect is GameEntities.AI )
					{
						if ( PlayerAvatar.AssociatedObject == null ) { SetSpellExists( Player, 0, false ); }
						SetSpellExists( AI, 0, false );
					}
				}
			}

			if ( state == States.ShowMessageWithWinningConditions )
			{
				// Passes the live tower counts. GetMessage writes the next state through ref; if
				// no setting combination matches, the state and an empty message come back
				// unchanged, and this step repeats on the next tick.
				string message = GetMessage( ref state, AiTowers, PlayerTowers );

				if ( !string.IsNullOrEmpty( message ) )
				{
					MakeTextBox( message, TextProvider.GetFromID( "WinningConditons_Headline" ), 5 );
				}
			}


			//check the winning conditions
			if ( state == States.Advanced_Skirmish_CheckWinningConditions )
			{
				//if towers && no flags && no countdown
				if ( towerModeActive && numberOfMinimumTowers > 0 )
				{
					// A faction that falls below the tower minimum loses. The AI test runs second,
					// so if both are below (minimum 3, player 2, AI 1) the result is Won.
					if ( !flagModeActive && !timeModeActive )
					{
						//check number of towers
						if ( PlayerTowers < numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Lost; }
						if ( AiTowers < numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Won; }
					}
				}

				// The same tower-minimum rule applies to flags with a cap limit when there is no
				// clock.
				if ( flagModeActive && numberOfCapsToWin > 0 && towerModeActive && numberOfMinimumTowers > 0 )
				{
					if ( !timeModeActive )
					{
						//check number of towers
						if ( PlayerTowers < numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Lost; }
						if ( AiTowers < numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Won; }
					}
				}

				//if time && flags && !towers mode && timer is over
				if ( timeModeActive )
				{
					// A time limit of zero or less disables every timed check below.
					if ( timeLimitforTheMatch > 0 )
					{
						if ( flagModeActive )
						{
							if ( numberOfCapsToWin == 0 )
							{
								if ( !towerModeActive )
								{
									// Acts only once Timer is below zero and the time limit type
									// is StopMatch; for any other type the state stays in
									// CheckWinningConditions.
									if ( Timer < 0 )
									{

										if ( SkirmishExtendedWindow.TimeLimitType == SkirmishExtendedWindow.TimeLimitTypes.StopMatch )
										{
											HideTimerGUI();

											//check number of flags
											if ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps ) { state = States.Advanced_Skirmish_Won; }
											if ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) { state = States.Advanced_Skirmish_Lost; }
											if ( AIFlag.FlagStand.Caps == PlayerFlag.FlagStand.Caps )
											{
												ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" );
												MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime_Caps" ), TextProvider.GetFromID( "Overtime_Headline" ) );
												state = States.Advanced_Skirmish_Overtime;
											}
										}
									}
								}
							}
						}

						//check if match should stop
						if ( towerModeActive )
						{
							if ( !flagModeActive )
							{
								if ( numberOfMinimumTowers == 0 )
								{
									if ( Timer < 0 )
									{
										if ( SkirmishExtendedWindow.TimeLimitType == SkirmishExtendedWindow.TimeLimitTypes.StopMatch )
										{
											HideTimerGUI();

											//check number of towers
											if ( PlayerTowers > AiTowers ) { state = States.Advanced_Skirmish_Won; }
											if ( AiTowers > PlayerTowers ) { state = States.Advanced_Skirmish_Lost; }
											if ( PlayerTowers == AiTowers )
											{
												ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" );
												MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime_Towers" ), TextProvider.GetFromID( "Overtime_Headline" ) );
												state = States.Advanced_Skirmish_Overtime;
											}
										}
									}
								}
							}
						}

						//time, flags and towers based match 
						if ( flagModeActive && numberOfCapsToWin == 0 && towerModeActive && numberOfMinimumTowers == 0 )
						{
							// Tower mode and flag mode are both on, with neither a cap limit nor a
							// tower minimum, so both totals are compared when time runs out.
							if ( Timer < 0 )
							{

								// The timer is hidden before the StopMatch test, so it disappears
								// for every limit type.
								HideTimerGUI();

								//get min number of caps but also towers, not a very unbalanced system
								if ( SkirmishExtendedWindow.TimeLimitType == SkirmishExtendedWindow.TimeLimitTypes.StopMatch )
								{
									// Leading in one total without trailing in the other decides
									// the match. For example, player towers 4 to 3 with caps 2 to
									// 2 gives Won.
									if ( ( PlayerTowers > AiTowers ) && ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Won; }
									if ( ( PlayerTowers > AiTowers ) && ( PlayerFlag.FlagStand.Caps == AIFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Won; }
									if ( ( PlayerTowers == AiTowers ) && ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Won; }

									if ( ( AiTowers > PlayerTowers ) && ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Lost; }
									if ( ( AiTowers > PlayerTowers ) && ( AIFlag.FlagStand.Caps == PlayerFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Lost; }
									if ( ( AiTowers == PlayerTowers ) && ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Lost; }

									//if one combination is not true then change to overtime
									if ( ( AiTowers > PlayerTowers ) && ( AIFlag.FlagStand.Caps < PlayerFlag.FlagStand.Caps ) ) { ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" ); MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime_Caps_and_Towers" ), TextProvider.GetFromID( "Overtime_Headline" ) ); state = States.Advanced_Skirmish_Overtime; }
									if ( ( AiTowers < PlayerTowers ) && ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) ) { ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" ); MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime_Caps_and_Towers" ), TextProvider.GetFromID( "Overtime_Headline" ) ); state = States.Advanced_Skirmish_Overtime; }
									if ( ( AiTowers == PlayerTowers ) && ( AIFlag.FlagStand.Caps == PlayerFlag.FlagStand.Caps ) ) { ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" ); MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime_Caps_and_Towers" ), TextProvider.GetFromID( "Overtime_Headline" ) ); state = States.Advanced_Skirmish_Overtime; }
								}

							}
						}

						//Time and flag based match
						if ( flagModeActive && numberOfCapsToWin > 0 && !towerModeActive )
						{
							// Flags with a cap limit and a clock: caps are compared only once the
							// timer is below zero.
							if ( Timer < 0 )
							{
								if ( SkirmishExtendedWindow.TimeLimitType == SkirmishExtendedWindow.TimeLimitTypes.StopMatch )
								{
									HideTimerGUI();

									//check number of flags
									if ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps ) { state = States.Advanced_Skirmish_Won; }
									if ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) { state = States.Advanced_Skirmish_Lost; }
									if ( AIFlag.FlagStand.Caps == PlayerFlag.FlagStand.Caps )
									{
										ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" );
										MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime_Caps" ), TextProvider.GetFromID( "Overtime_Headline" ) );
										state = States.Advanced_Skirmish_Overtime;
									}
								}
							}
						}



						//Time and towers mode
						if ( towerModeActive && numberOfMinimumTowers > 0 && !flagModeActive )
						{
							//check number of towers
							if ( AiTowers < numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Won; }
							// The tower minimum is checked every tick, before the timer. The
							// player test runs second here, so when both are below the minimum
							// (minimum 3, AI 2, player 1) the result is Lost.
							if ( PlayerTowers < numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Lost; }


							// Once the clock runs out, the tower totals decide the match, and a
							// tie goes to overtime.
							if ( Timer < 0 )
							{

								HideTimerGUI();

								if ( SkirmishExtendedWindow.TimeLimitType == SkirmishExtendedWindow.TimeLimitTypes.StopMatch )
								{
									//the countdown is also useful for breaking up a deadlock

									//check number of towers
									if ( PlayerTowers < AiTowers ) { state = States.Advanced_Skirmish_Lost; }
									if ( AiTowers < PlayerTowers ) { state = States.Advanced_Skirmish_Won; }
									if ( PlayerTowers == AiTowers )
									{
										ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" );
										MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime_Towers" ), TextProvider.GetFromID( "Overtime_Headline" ) );
										state = States.Advanced_Skirmish_Overtime;
									}
								}
							}
						}



						//flag, time , caps > 0, towers > 0
						if ( flagModeActive && numberOfCapsToWin > 0 && towerModeActive && numberOfMinimumTowers > 0 )
						{
							// Again the player test runs second, so if both factions drop below
							// the minimum on the same tick, the result is Lost.
							if ( AiTowers < numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Won; }
							if ( PlayerTowers < numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Lost; }

							// When time runs out, the same decision table as the no-limit combined
							// mode is applied.
							if ( Timer < 0 )
							{

								HideTimerGUI();

								//get min number of caps but also towers, not a very unbalanced system
								if ( SkirmishExtendedWindow.TimeLimitType == SkirmishExtendedWindow.TimeLimitTypes.StopMatch )
								{
									if ( ( PlayerTowers > AiTowers ) && ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Won; }
									if ( ( PlayerTowers > AiTowers ) && ( PlayerFlag.FlagStand.Caps == AIFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Won; }
									if ( ( PlayerTowers == AiTowers ) && ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Won; }

									if ( ( AiTowers > PlayerTowers ) && ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Lost; }
									if ( ( AiTowers > PlayerTowers ) && ( AIFlag.FlagStand.Caps == PlayerFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Lost; }
									if ( ( AiTowers == PlayerTowers ) && ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Lost; }

									//if one combination is not true then change to overtime
									if ( ( AiTowers > PlayerTowers ) && ( AIFlag.FlagStand.Caps < PlayerFlag.FlagStand.Caps ) ) { ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" ); MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime_Caps_and_Towers" ), TextProvider.GetFromID( "Overtime_Headline" ) ); state = States.Advanced_Skirmish_Overtime; }
									if ( ( AiTowers < PlayerTowers ) && ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) ) { ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" ); MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime_Caps_and_Towers" ), TextProvider.GetFromID( "Overtime_Headline" ) ); state = States.Advanced_Skirmish_Overtime; }
									if ( ( AiTowers == PlayerTowers ) && ( AIFlag.FlagStand.Caps == PlayerFlag.FlagStand.Caps ) ) { ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" ); MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime_Caps_and_Towers" ), TextProvider.GetFromID( "Overtime_Headline" ) ); state = States.Advanced_Skirmish_Overtime; }
								}

							}
						}
					}

				}
			}
			//overtime: the first faction that gets ahead wins
			if ( state == States.Advanced_Skirmish_Overtime )
			{
				//check for the most caps again but only use the caps for the definition and not the towers
				if ( ( flagModeActive ) && ( !towerModeActive ) )
				{
					// In overtime, the first faction to pull ahead in caps wins. Removing the text
					// box closes the overtime message.
					if ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps ) { RemoveCurrentTextBoxWindow(); state = States.Advanced_Skirmish_Won; }
					if ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) { RemoveCurrentTextBoxWindow(); state = States.Advanced_Skirmish_Lost; }
				}

				//check for the most towers again but only use the towers for the definition and not the flags
				if ( ( !flagModeActive ) && ( towerModeActive ) )
				{
					// In towers-only overtime, the first faction with more towers wins.
					if ( PlayerTowers > AiTowers ) { RemoveCurrentTextBoxWindow(); state = States.Advanced_Skirmish_Won; }
					if ( AiTowers > PlayerTowers ) { RemoveCurrentTextBoxWindow(); state = States.Advanced_Skirmish_Lost; }
				}

				//check for the most caps again
				if ( ( flagModeActive ) && ( towerModeActive ) )
				{
					//won
					if ( ( ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps ) && ( PlayerTowers > AiTowers ) ) ||
						( ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps ) && ( PlayerTowers == AiTowers ) ) ||
						( ( PlayerFlag.FlagStand.Caps == AIFlag.FlagStand.Caps ) && ( PlayerTowers > AiTowers ) ) )
					{
						RemoveCurrentTextBoxWindow();
						state = States.Advanced_Skirmish_Won;
					}

					//lost
					if ( ( ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) && ( AiTowers > PlayerTowers ) ) ||
						( ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) && ( AiTowers == PlayerTowers ) ) ||
						( ( AIFlag.FlagStand.Caps == PlayerFlag.FlagStand.Caps ) && ( AiTowers > PlayerTowers ) ) )
					{
						RemoveCurrentTextBoxWindow();
						state = States.Advanced_Skirmish_Lost;
					}
				}
			}



			// Here reaching the tower minimum wins, unlike CheckWinningConditions, where falling
			// below it loses. Every check in this state needs tower mode.
			if ( state == States.Advanced_Skirmish_TowerModeOvertime ) //extra overtime check for the modes with a tower limit
			{
				if ( towerModeActive && numberOfMinimumTowers > 0 )
				{
					if ( !flagModeActive && !timeModeActive )
					{
						//check number of towers
						if ( PlayerTowers >= numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Won; }
						if ( AiTowers >= numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Lost; }
					}
				}

				if ( flagModeActive && numberOfCapsToWin > 0 && towerModeActive && numberOfMinimumTowers > 0 )
				{
					if ( !timeModeActive )
					{
						//check number of towers
						if ( PlayerTowers >= numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Won; }
						if ( AiTowers >= numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Lost; }
					}
				}

				//check if match should stop
				if ( timeModeActive && ( timeLimitforTheMatch > 0 ) && ( towerModeActive ) && ( numberOfMinimumTowers > 0 ) && ( !flagModeActive ) )
				{
					//check number of towers
					if ( PlayerTowers >= numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Won; }
					// With a clock running, reaching the minimum is checked every tick. The total
					// comparison applies only after Timer drops below zero under StopMatch.
					if ( AiTowers >= numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Lost; }

					if ( Timer < 0 )
					{

						HideTimerGUI();

						if ( SkirmishExtendedWindow.TimeLimitType == SkirmishExtendedWindow.TimeLimitTypes.StopMatch )
						{
							//check number of towers
							if ( PlayerTowers < AiTowers ) { state = States.Advanced_Skirmish_Lost; }
							if ( AiTowers < PlayerTowers ) { state = States.Advanced_Skirmish_Won; }
							if ( PlayerTowers == AiTowers )
							{
								ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" );
								MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime" ), TextProvider.GetFromID( "Advice_Headline" ) );
								state = States.Advanced_Skirmish_Overtime;
							}
						}
					}
				}


				//time, flags and cap based match 
				if ( flagModeActive && numberOfCapsToWin > 0 && towerModeActive && numberOfMinimumTowers > 0 )
				{
					// With both limits and a clock, reaching the tower minimum ends the match
					// first. Otherwise the combined decision table applies when the timer expires.
					if ( PlayerTowers >= numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Won; }
					if ( AiTowers >= numberOfMinimumTowers ) { state = States.Advanced_Skirmish_Lost; }

					if ( Timer < 0 )
					{

						HideTimerGUI();

						//get min number of caps but also towers, not a very unbalanced system
						if ( SkirmishExtendedWindow.TimeLimitType == SkirmishExtendedWindow.TimeLimitTypes.StopMatch )
						{
							if ( ( PlayerTowers > AiTowers ) && ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Won; }
							if ( ( PlayerTowers > AiTowers ) && ( PlayerFlag.FlagStand.Caps == AIFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Won; }
							if ( ( PlayerTowers == AiTowers ) && ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Won; }

							if ( ( AiTowers > PlayerTowers ) && ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Lost; }
							if ( ( AiTowers > PlayerTowers ) && ( AIFlag.FlagStand.Caps == PlayerFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Lost; }
							if ( ( AiTowers == PlayerTowers ) && ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) ) { state = States.Advanced_Skirmish_Lost; }

							//if one combination is not true then change to overtime
							if ( ( AiTowers > PlayerTowers ) && ( AIFlag.FlagStand.Caps < PlayerFlag.FlagStand.Caps ) ) { ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" ); MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime" ), TextProvider.GetFromID( "Advice_Headline" ) ); state = States.Advanced_Skirmish_Overtime; }
							if ( ( AiTowers < PlayerTowers ) && ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) ) { ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" ); MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime" ), TextProvider.GetFromID( "Advice_Headline" ) ); state = States.Advanced_Skirmish_Overtime; }
							if ( ( AiTowers == PlayerTowers ) && ( AIFlag.FlagStand.Caps == PlayerFlag.FlagStand.Caps ) ) { ScreenControlManager.Instance.PlaySound( "Sounds\\Overtime\\Overtime.ogg" ); MakeTextBox( TextProvider.GetFromID( "AdvancedSkirmish_Overtime" ), TextProvider.GetFromID( "Advice_Headline" ) ); state = States.Advanced_Skirmish_Overtime; }
						}

					}
				}



			}




			//the LOST part
			if ( state == States.Advanced_Skirmish_Lost )
			{
				// A loss leaves the map straight away, while a win only marks the mission as won.
				// Both then go to Idle, which no block handles, so OnTick does nothing more.
				GameWorld.Instance.ExitMap();
				state = States.Idle;
			}

			//the WON part
			if ( state == States.Advanced_Skirmish_Won )
			{
				ChallengeResultWindow.SetCurrentMissionWon();

				state = States.Idle;
			}
		}

		////////////////////////

		public static string GetMessage()
		{
			// The GUI state drops the "_ingame" suffix from the text keys. Tower counts of
			// int.MaxValue meet any minimum, so the normal winning-conditions text is chosen
			// instead of the overtime text. The state written back is thrown away.
			States state = States.GUI;
			return GetMessage( ref state, int.MaxValue, int.MaxValue );
		}

		/// <summary>
		/// Returns the information about the Conditions of Victory in the right state
		/// </summary>
		/// <returns>The exact message about the Conditions of Victory </returns>
		private static string GetMessage( ref States state, int aiTowers, int playerTowers)
		{
			//get the menu settings for flags mode
			string ingame = "_ingame";
			// In-match calls read text keys ending in "_ingame", while menu calls read the base
			// keys.
			if ( state == States.GUI ) ingame = "";
			// Settings are read straight from the menu windows, not from instance fields, so this
			// static method works before any match exists.
			bool flagModeActive = SkirmishExtendedWindow.FlagCountType != SkirmishExtendedWindow.FlagCountTypes.NoFlags;
			bool massBuildingModeActive = SkirmishExtendedWindow.TowerModeActive;

			int numberOfCapsToWin = MapLaunchWindow.CapsToWin;
			if ( SkirmishExtendedWindow.FlagCountType != SkirmishExtendedWindow.FlagCountTypes.FlagLimit ) numberOfCapsToWin = 0;
			int numberOfMinimumTowers = SkirmishExtendedWindow.MinimumTowers;
			bool timeModeActive = SkirmishExtendedWindow.TimeModeActive;
			float timeLimitforTheMatch = SkirmishExtendedWindow.TimeLimit;

			string message = "";



			//check the infos which we found in the settings
			//the tower and caps mode

			//flags, no towers
			if ( ( flagModeActive ) && ( !massBuildingModeActive ) && ( !massBuildingModeActive ) )
			{
				// Applies to flags without towers, with or without a clock. When time mode is on
				// with a positive limit, a time branch further down overwrites both this message
				// and this state.
				message = string.Format( TextProvider.GetFromID( "Winning_Conditions_ctf" + ingame ), numberOfCapsToWin );
				state = States.Advanced_Skirmish_TowerModeOvertime;
			}

			//only towers
			if ( ( massBuildingModeActive ) && ( ( numberOfMinimumTowers > 0 ) && ( !flagModeActive ) ) && ( ( !timeModeActive ) ) )
			{
				// At least one faction has already reached the tower minimum, so the normal
				// conditions are shown and the tower-minimum checks run next.
				if ( ( aiTowers >= numberOfMinimumTowers ) || ( playerTowers >= numberOfMinimumTowers ) )
				{
					message = string.Format( TextProvider.GetFromID( "Winning_Conditions_TowerMode" + ingame ), numberOfMinimumTowers);
					state = States.Advanced_Skirmish_CheckWinningConditions;
				}

				if ( ( aiTowers < numberOfMinimumTowers ) && ( playerTowers < numberOfMinimumTowers ) )
				{
					// Neither faction has reached the minimum, so an overtime text is shown and
					// play moves to the state where reaching the minimum wins. This key never gets
					// the "_ingame" suffix.
					message = string.Format( TextProvider.GetFromID( "AdvancedSkirmish_TowerMode_Buildingphase_Overtime" ), numberOfMinimumTowers );
					state = States.Advanced_Skirmish_TowerModeOvertime;
				}
			}

			//flags, caps and towers
			if ( ( massBuildingModeActive ) && ( ( numberOfMinimumTowers > 0 ) && ( flagModeActive ) && ( numberOfCapsToWin > 0 ) ) && ( ( !timeModeActive ) ) )
			{
				if ( ( aiTowers >= numberOfMinimumTowers ) || ( playerTowers >= numberOfMinimumTowers ) )
				{
					message = string.Format( TextProvider.GetFromID( "Winning_Conditions_MixedMode" + ingame ), numberOfCapsToWin, numberOfMinimumTowers );
					state = States.Advanced_Skirmish_CheckWinningConditions;
				}

				if ( ( aiTowers < numberOfMinimumTowers ) && ( playerTowers < numberOfMinimumTowers ) )
				{
					// Its format arguments come in the opposite order to the MixedMode text above:
					// towers first, then caps.
					message = string.Format( TextProvider.GetFromID( "AdvancedSkirmish_MixedMode_Buildingphase_Overtime" ), numberOfMinimumTowers, numberOfCapsToWin );
					state = States.Advanced_Skirmish_TowerModeOvertime;
				}			
			}



			//only if time > 0
			if ( ( timeModeActive ) && ( timeLimitforTheMatch > 0 ) )
			{
				//the time mode settings
				if ( ( flagModeActive ) && ( numberOfCapsToWin == 0 ) && ( !massBuildingModeActive ) )
				{
					// These time-only texts take no format arguments; the countdown itself decides
					// the result.
					message = string.Format( TextProvider.GetFromID( "Winning_Conditions_TimeMode_FlagsOnly_time" + ingame ) );

					state = States.Advanced_Skirmish_CheckWinningConditions;
				} //check for the tower only mode
				else if ( ( massBuildingModeActive ) && ( numberOfMinimumTowers == 0 ) && ( !flagModeActive ) )
				{
					message = string.Format( TextProvider.GetFromID( "Winning_Conditions_TimeMode_TowersOnly_time" + ingame ) );  //initial message
					state = States.Advanced_Skirmish_CheckWinningConditions;
				}
				else if ( ( flagModeActive ) && ( numberOfCapsToWin == 0 ) && ( massBuildingModeActive ) && ( numberOfMinimumTowers == 0 ) )
				{
					message = string.Format( TextProvider.GetFromID( "Winning_Conditions_TimeMode_TowersAndFlags_time" + ingame ) ); //initial message
					state = States.Advanced_Skirmish_CheckWinningConditions;
				} 


				//check for only the time and flag cap mode
				else if ( ( flagModeActive ) && ( numberOfCapsToWin > 0 ) && ( !massBuildingModeActive ) )
				{
					message = string.Format( TextProvider.GetFromID( "Winning_Conditions_TimeMode_FlagsOnly_time_CapLimit" + ingame ),  numberOfCapsToWin ); //initial message
					state = States.Advanced_Skirmish_CheckWinningConditions;
				}

				else if ( ( massBuildingModeActive ) && ( numberOfMinimumTowers > 0 ) && ( !flagModeActive ) )
				{
					// The same split applies on the timed tower-limit path: if either side has
					// reached the minimum, the normal text is shown; if neither has, the overtime
					// text is shown.
					if ( ( aiTowers >= numberOfMinimumTowers ) || ( playerTowers >= numberOfMinimumTowers ) )
					{
						message = string.Format( TextProvider.GetFromID( "Winning_Conditions_TimeMode_TowersOnly_time_TowerLimit" + ingame ), numberOfMinimumTowers); //initial message
						state = States.Advanced_Skirmish_CheckWinningConditions;
					}
					if ( ( aiTowers < numberOfMinimumTowers ) && ( playerTowers < numberOfMinimumTowers ) )
					{
						message = string.Format( TextProvider.GetFromID( "AdvancedSkirmish_TimeMode_TowerLimit_Buildingphase_Overtime" ), numberOfMinimumTowers );
						state = States.Advanced_Skirmish_TowerModeOvertime;
					}
				}

				else if ( ( flagModeActive ) && ( numberOfCapsToWin > 0 ) && ( massBuildingModeActive ) && ( numberOfMinimumTowers > 0 ) )
				{
					// The same split applies to the timed mode with both limits, using the count
					// each side has reached.
					if ( ( aiTowers >= numberOfMinimumTowers ) || ( playerTowers >= numberOfMinimumTowers ) )
					{
						message = string.Format( TextProvider.GetFromID( "Winning_Conditions_TimeMode_TowersAndFlags_time_Caplimit_TowerLimit" + ingame ), numberOfCapsToWin, numberOfMinimumTowers ); //initial message
						state = States.Advanced_Skirmish_CheckWinningConditions;
					}

					if ( ( aiTowers < numberOfMinimumTowers ) && ( playerTowers < numberOfMinimumTowers ) )
					{
						message = string.Format( TextProvider.GetFromID("AdvancedSkirmish_TimeMode_TowerLimit_CapLimit_Buildingphase_Overtime" ), numberOfMinimumTowers, numberOfCapsToWin );
						state = States.Advanced_Skirmish_TowerModeOvertime;
					}

				}

			}




			// Returns an empty string when no setting combination matches, for example with no
			// flags and tower mode off.
			return message;
		}

	}
}
