/*
 * Runs a capture-the-flag mission as a state machine that advances on every map tick. The
 * constructor zeroes both sides' money, sets which spells the player has, shows the fences with
 * physics on and particles off, empties spawn points tagged "Silver" and subscribes OnTick. OnTick
 * waits until Player and AI exist, then takes the time limit, the medal text and the extra spawn
 * points from the AI difficulty name, and wires event handlers that are each removed when the map
 * is destroyed. A chain of message boxes parks the state at Idle until a button click sets the
 * next state; then the timer runs, three captures win the mission and a timeout exits the map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine.MapSystem;
using GameEntities;
using Engine.EntitySystem;
using GameSpecific;
using Engine.MathEx;
using Engine.UISystem;
using Modules.CaptureTheFlag;

namespace MapScript
{
    [GameCommon.Initializable]
    partial class MapScript : MapSciptFunctions.MapSciptFunctions
    {
        /// <summary>
        /// Mission steps roughly in the order OnTick walks them; Idle means waiting for a message
        /// box click, or finished.
        /// </summary>
        private enum States
        {
            Init,
            Start,
            Basic03_010,
            Basic03_015,
            Basic03_020,
            Basic03_030,
            Basic03_040,
            Basic03_050,
            Basic03_060,
            Basic03_070,
            Basic03_080,
            Basic03_090,
            Basic03_100,
            Idle
        }

        /// <summary>
        /// Starts at Start rather than Init so that OnTick first waits until both Player and AI
        /// exist.
        /// </summary>
        private States state = States.Start;
        private List<MapObject> fences;
        /// <summary>
        /// Localized medal text handed to SetCurrentMissionWon; stays empty if the difficulty name
        /// contains none of Bronze, Silver or Gold.
        /// </summary>
        private string medal = "";
        /// <summary>
        /// Time limit in seconds for the capture task, set in Init from the difficulty; stays 0 if
        /// no difficulty name matches.
        /// </summary>
        int timeForTask;
        /// <summary>
        /// Text form of timeForTask as minutes and seconds, filled into the task message at
        /// Basic03_060.
        /// </summary>
        string timeForTextInMinutes;

        public MapScript()
        {
            // Silver-tagged spawn points start with no slots; Init gives them one slot again only
            // on Silver difficulty.
            foreach ( Entity entity in Map.Instance.Children )
            {
                if ( ( entity is SpawnPoint ) && !string.IsNullOrEmpty( entity.TextUserData ) )
                {
                    if ( entity.TextUserData.Contains( "Silver" ) )
                    {
                        ( ( SpawnPoint )entity ).NumberSpawnSlots = 0;
                    }
                }
            }

            // Both sides start with zero money; CutMoney is called again with 450 for the player
            // at Basic03_070.
            CutMoney( AI, 0 );
            CutMoney( Player, 0 );
            // Of the seven spell slots, only 1 and 3 are enabled for this mission.
            Player.Spells[0].Exists = false;
            Player.Spells[1].Exists = true;
            Player.Spells[2].Exists = false;
            Player.Spells[3].Exists = true;
            Player.Spells[4].Exists = false;
            Player.Spells[5].Exists = false;
            Player.Spells[6].Exists = false;

            // Collects every map object whose TextUserData contains "Fence"; the null check skips
            // objects without user data.
            fences = GetObjects( delegate( MapObject fence )
            {
                return ( fence.TextUserData != null ) && fence.TextUserData.Contains( "Fence" );
            } );
            foreach ( MapObject fence in fences )
            {
                fence.Visible = true;
                SetParticlesVisibility( fence, false );
                SetPhysicsModel( fence, true );
            }

            // All mission logic after construction runs from OnTick, subscribed once here.
            GameMap.Instance.Tick += OnTick;
        }

        /// <summary>
        /// The state checks are separate ifs in step order, so one tick can pass through several
        /// states: Start becomes Init, then Basic03_010, then Basic03_015, which opens the welcome
        /// box on the first tick where Player and AI both exist.
        /// </summary>
        private void OnTick( Entity tickingGameMap )
        {
            //Init
            if ( ( state == States.Start ) && ( Player != null ) && ( AI != null ) )
            {
                state = States.Init;
            }

            if ( state == States.Init )
            {
                #region Optionen
                
                // The three name checks are independent. A name containing none of them leaves
                // timeForTask at 0 and medal empty, and where a name matches more than one, the
                // later block overwrites the earlier values.
                if (((AI)AI.Intellect).Difficulty.Name.Contains("Bronze"))
                {
                    timeForTask = 660;
                    medal = TextProvider.GetFromID("Bronzemedal_Won");
                }

                if (((AI)AI.Intellect).Difficulty.Name.Contains("Silver"))
                {
                    timeForTask = 600;
                    medal = TextProvider.GetFromID("Silvermedal_Won");
                    // Silver difficulty gives one slot back to the Silver-tagged spawn points
                    // emptied in the constructor.
                    foreach ( Entity entity in Map.Instance.Children )
                    {
                        if ( ( entity is SpawnPoint ) && !string.IsNullOrEmpty( entity.TextUserData ) )
                        {
                            if ( entity.TextUserData.Contains( "Silver" ) )
                            {
                                ( ( SpawnPoint )entity ).NumberSpawnSlots = 1;
                            }
                        }
                    }
                }

                if (((AI)AI.Intellect).Difficulty.Name.Contains("Gold"))
                {
                    timeForTask = 540;
                    medal = TextProvider.GetFromID("Goldmedal_Won");
                    // Gold difficulty gives Gold-tagged spawn points one slot; the Silver-tagged
                    // ones stay at zero.
                    foreach ( Entity entity in Map.Instance.Children )
                    {
                        if ( ( entity is SpawnPoint ) && !string.IsNullOrEmpty( entity.TextUserData ) )
                        {
                            if ( entity.TextUserData.Contains( "Gold" ) )
                            {
                                ( ( SpawnPoint )entity ).NumberSpawnSlots = 1;
                            }
                        }
                    }
                }
                //TimeForText
                int minutes = ( int )( timeForTask / 60.0f );
                // Example: 660 seconds gives minutes 11 and seconds 0, shown as "11:00". 540 gives
                // "9:00".
                int seconds = ( int )( timeForTask - ( minutes * 60.0f ) );

                // Seconds are padded to two digits, so 605 seconds gives minutes 10 and seconds 5,
                // shown as "10:05".
                timeForTextInMinutes = minutes + ":" + ( seconds < 10 ? "0" : "" ) + seconds;
                #endregion

                #region Add Hooks
                state = States.Basic03_010;
            }

            //Add hooks
            //after Challengewindow is closed
            if ( state == States.Basic03_010 )
            {
                //when Enemy spawnes new unit, that unit attacks player
                Entities.CreateDeleteEntityDelegate SendSpawnedUnits = delegate( Entity createdEntity )
                {
                    // Only units get PostCreate, and it is hooked to their PostCreated event
                    // instead of being called here.
                    if( createdEntity is Unit )
                    {
                        createdEntity.PostCreated += PostCreate;
                    }
                };
                Entities.Instance.CreateEntity += SendSpawnedUnits;
                // Each handler added to a shared event gets a matching removal on the map's
                // Destroying event, so none of them stays subscribed after this map ends.
                GameMap.Instance.Destroying += delegate( Entity entity )
                {
                    Entities.Instance.CreateEntity -= SendSpawnedUnits;
                };

                //when player gets power flag, spawn power hunters
                Flag.FlagGrabbedDelegate GoHunting = delegate( MapObject selfFlag, MapObject enemyFlag )
                {
                };
                Flag.FlagGrabbed += GoHunting;
                GameMap.Instance.Destroying += delegate( Entity entity )
                {
                    Flag.FlagGrabbed -= GoHunting;
                };

                //when enemy powerplant gets dispowered -> deactivate enemy spawn points
                CaptureTheFlagProductionBuildingAI.PowerPlantDestroyedDelegate DisableSpawnPoints = delegate( MapObject destroyedPowerPlant )
                {
                    // Acts only on a unit with an intellect whose faction is not the player's;
                    // every spawn point without a "Silver" tag, Gold-tagged ones included, then
                    // gets zero slots.
                    if ( destroyedPowerPlant is Unit )
                    {
                        if ( ( ( Unit )destroyedPowerPlant ).Intellect != null )
                        {
                            if ( ( ( Unit )destroyedPowerPlant ).Intellect.Faction != Player.Faction )
                            {
                                foreach ( Entity entity in Map.Instance.Children )
                                {
                                    if ( entity is SpawnPoint )
                                    {
                                        if ( string.IsNullOrEmpty( entity.TextUserData ) || !entity.TextUserData.Contains( "Silver" ) )
                                        {
                                            ( ( SpawnPoint )entity ).NumberSpawnSlots = 0;
                                        }
                                    }
                                }
                            }
                        }
                    }
                };
                CaptureTheFlagProductionBuildingAI.PowerPlantDestroyed += DisableSpawnPoints;
                GameMap.Instance.Destroying += delegate( Entity entity )
                {
                    CaptureTheFlagProductionBuildingAI.PowerPlantDestroyed -= DisableSpawnPoints;
                };

                //when enemy powerplant gets rebuilt -> re-activate enemy SPs
                CaptureTheFlagProductionBuildingAI.PowerPlantRebuiltDelegate EnableSpawnPoints = delegate( MapObject rebuiltPowerPlant )
                {
                    // Uses the same filter as DisableSpawnPoints but sets one slot, so a rebuild
                    // also gives Gold-tagged spawn points a slot on any difficulty.
                    if ( rebuiltPowerPlant is Unit )
                    {
                        if ( ( ( Unit )rebuiltPowerPlant ).Intellect != null )
                        {
                            if ( ( ( Unit )rebuiltPowerPlant ).Intellect.Faction != Player.Faction )
                            {
                                foreach ( Entity entity in Map.Instance.Children )
                                {
                                    if ( entity is SpawnPoint )
                                    {
                                        if ( string.IsNullOrEmpty( entity.TextUserData ) || !entity.TextUserData.Contains( "Silver" ) )
                                        {
                                            ( ( SpawnPoint )entity ).NumberSpawnSlots = 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                };
                CaptureTheFlagProductionBuildingAI.PowerPlantRebuilt += EnableSpawnPoints;
                GameMap.Instance.Destroying += delegate( Entity entity )
                {
                    CaptureTheFlagProductionBuildingAI.PowerPlantRebuilt -= EnableSpawnPoints;
                };

                state = States.Basic03_015;

                #endregion
            }

            //"Welcome"-Dialogue
            if (state == States.Basic03_015)
            {
                string text = TextProvider.GetFromID("01_Basic_03_Welcome");
                string caption = TextProvider.GetFromID("Welcome_Headline");
                // The box leaves the state at Idle, so no later block runs until this click moves
                // the machine on.
                EButton.ClickDelegate buttonClick = delegate(EButton sender) { state = States.Basic03_020; };
                MakeMessageBox(text, caption, buttonClick);
                state = States.Idle;
            }
            //Get Flag
            //+Messagebox with Text
            if (state == States.Basic03_020)
            {
                string text = TextProvider.GetFromID("01_Basic_03_TaskOne_01");
                string caption = TextProvider.GetFromID("Task_Headline");
                EButton.ClickDelegate buttonClick = delegate(EButton sender) { state = States.Basic03_030; };
                MakeMessageBox(text, caption, buttonClick);
                state = States.Idle;
            }

            //Text
            //+Messagebox with Text
            if (state == States.Basic03_030)
            {
                string text = TextProvider.GetFromID("01_Basic_03_TaskOne_02");
                string caption = TextProvider.GetFromID("Task_Headline");
                // Closing this box jumps straight to Basic03_060.
                EButton.ClickDelegate buttonClick = delegate(EButton sender) { state = States.Basic03_060; };
                MakeMessageBox(text, caption, buttonClick);
                state = States.Idle;
            }

            //Task2 + TimerStart
            //+Messagebox with Text
            if ( state == States.Basic03_060 )
            {
                GameSpecific.ChallengeResultWindow.ShowStatistics( ChallengeResultWindow.ShowStatisticsMode.AddNewStatistics );
                // The task text is a format string whose placeholder receives the time limit, for
                // example "11:00" on Bronze.
                string text = string.Format( TextProvider.GetFromID( "01_Basic_03_TaskOne_05" ), timeForTextInMinutes );
                string caption = TextProvider.GetFromID("Task_Headline");
                EButton.ClickDelegate buttonClick = delegate( EButton sender ) { state = States.Basic03_070; };
                MakeMessageBox( text, caption, buttonClick );
                state = States.Idle;
            }

            //Cut Money & Text
            //+Timer & InfoText
            if ( state == States.Basic03_070 )
            {
                // These calls sit inside the state check, so they repeat on every tick that the
                // state stays at Basic03_070.
                CutMoney( Player, 450 );
                MakeTextBox( TextProvider.GetFromID( "01_Basic_03_TaskOne_06" ), TextProvider.GetFromID( "Task_Headline" ) );
                ShowTimerGUI( timeForTask );
                // If Timer is not yet above zero after ShowTimerGUI, the state stays at
                // Basic03_070 and the whole block runs again on the next tick.
                if ( Timer > 0 )
                {
                    state = States.Basic03_080;
                }
            }

            //Task2Check (while Timer > 0 && Caps < 3)
            //Condition: OR!!! Time and Caps
            //Mission Ends successfully or Game Exit
            if ( state == States.Basic03_080 )
            {
                // Both checks run on the same tick. If the third capture and the timeout coincide,
                // the capture wins the mission.
                if ( PlayerFlag.FlagStand.Caps == 3 )
                {
                    // The timer display is hidden before the win is recorded at Basic03_100.
                    HideTimerGUI();
                    state = States.Basic03_100;
                }
                else if ( Timer <= 0 )
                {
                    HideTimerGUI();
                    state = States.Basic03_090;
                }
            }

            //GoHome -> ExitMap
            if ( state == States.Basic03_090 )
            {
                // A timeout leaves the map without recording a win or a medal.
                GameWorld.Instance.ExitMap();
                state = States.Idle;
            }

            //Mission won
            if ( state == States.Basic03_100 )
            {
                // Records the win with the medal text chosen in Init; this may be empty if no
                // difficulty name matched.
                GameSpecific.ChallengeResultWindow.SetCurrentMissionWon( medal );
                state = States.Idle;
            }
        }
    }
}
