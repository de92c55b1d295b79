/*
 * Runs a tutorial map as a state machine driven by the game map's tick event. The constructor
 * disables spells for the player and the AI, sorts map objects into lists by substrings of their
 * TextUserData, sets each group's visibility, particles and physics, and empties the slots of some
 * spawn points. OnTick then moves through the tutorial steps: a welcome box, lowering fences,
 * waiting until the player has no spawned units, granting spells, and waiting for three flag
 * captures. While a message box is open, the state is Idle, and the box's button callback sets the
 * next state.
 */
using System;
using System.Collections.Generic;

using Engine.MapSystem;
using GameCommon;
using GameEntities;
using GameSpecific;
using MapSciptFunctions;
using Engine.MathEx;
using Engine.UISystem;
using Engine;

namespace MapScript
{
    [Initializable]
    partial class MapScript : MapSciptFunctions.MapSciptFunctions
    {
      
        /// <summary>
        /// The states are used in this order: Start, Init, Tutorial06_010, Tutorial06_030,
        /// Tutorial06_040, Tutorial06_050, Tutorial06_060, Tutorial06_070, Tutorial06_080. Idle
        /// parks the machine while a message box waits for its button, and again once the mission
        /// is won.
        /// </summary>
        private enum States
        {
            Start,
            Init,
            
            Tutorial06_010,
            Tutorial06_020,
            Tutorial06_030,
            Tutorial06_040,
            Tutorial06_050,
            Tutorial06_060,
            Tutorial06_070,
            Tutorial06_080,
            Tutorial06_090,

            Idle,

        }

        /// <summary>
        /// Only OnTick and the message box callbacks it registers change this value.
        /// </summary>
        States state = States.Start;

        List<Engine.MapSystem.MapObject> clickables;

      
       
        /// <summary>
        /// Filled once in the constructor by a substring test on TextUserData. Because
        /// "staticFences" contains "Fence", every static fence is also in Fences.
        /// </summary>
        List<Engine.MapSystem.MapObject> Arrows;
        List<Engine.MapSystem.MapObject> Triggers;
        List<Engine.MapSystem.MapObject> Fences;
        List<Engine.MapSystem.MapObject> StaticFences;
        /// <summary>
        /// Holds every object with any TextUserData, not only spawn points; the type check happens
        /// where slots are changed.
        /// </summary>
        List<Engine.MapSystem.MapObject> SpawnPoints;

        /// <summary>
        /// Flag stand caps recorded when the capture task starts in Tutorial06_060.
        /// </summary>
        int playerCaps;
        /// <summary>
        /// Keeps the "4" fences from being lowered again on every tick that Tutorial06_030 runs.
        /// </summary>
        bool fencesFourOpened;
        
     
        /// <summary>
        /// Builds all the object lists and sets the starting map state before subscribing to Tick,
        /// so OnTick never sees an unset list.
        /// </summary>
        public MapScript()
        {
            clickables = new List<Engine.MapSystem.MapObject>();

            //Player Daten
           
            CutMoney(Player, 65);
            // Spell slots 0 to 6 are all turned off here; Tutorial06_050 turns slots 0 to 2 back
            // on for the player and 0 to 1 for the AI.
            Player.Spells[0].Exists = false; //Herumwerfen
            Player.Spells[1].Exists = false; //Stachelei
            Player.Spells[2].Exists = false; //Katapult
            Player.Spells[3].Exists = false;
            Player.Spells[4].Exists = false;
            Player.Spells[5].Exists = false;
            Player.Spells[6].Exists = false;

            //KI Daten

            CutMoney(AI, 0);
            AI.Spells[0].Exists = false; //Herumwerfen
            AI.Spells[1].Exists = false; //Stachelei
            AI.Spells[2].Exists = false; //Katapult
            AI.Spells[3].Exists = false;
            AI.Spells[4].Exists = false;
            AI.Spells[5].Exists = false;
            AI.Spells[6].Exists = false;





            //Arrows erstellen
            Arrows = GetObjects(delegate(Engine.MapSystem.MapObject arrow)
            {

                // The null check comes first because calling Contains on a null string would
                // throw.
                return (arrow.TextUserData != null) && arrow.TextUserData.Contains("Arrow");


            }
            );

            //Trigger erstellen
            Triggers = GetObjects(delegate(Engine.MapSystem.MapObject trigger)
            {
                return (trigger.TextUserData != null) && trigger.TextUserData.Contains("Trigger");
            }
            );

            //Fences erstellen
            Fences = GetObjects(delegate(Engine.MapSystem.MapObject fence)
            {
                return (fence.TextUserData != null) && fence.TextUserData.Contains("Fence");
            }
            );

            //statische Fences erstellen

            StaticFences = GetObjects(delegate(Engine.MapSystem.MapObject staticFence)
            {
                return (staticFence.TextUserData != null) && staticFence.TextUserData.Contains("staticFences");
            }
                
            );

            //SpawnPoints erstellen

            SpawnPoints = GetObjects(delegate(Engine.MapSystem.MapObject spawnPoint)
            {
                return (spawnPoint.TextUserData != null);
            }
                );


            //Arrows ausschalten
            foreach (MapObject arrow in Arrows)
            {
                // Arrows stay hidden throughout; nothing in OnTick makes them visible again.
                arrow.Visible = false;
            }

            //Trigger ausblenden
            foreach (MapObject trigger in Triggers)
            {
                trigger.Visible = false;
                // Triggers are hidden here, and Tutorial06_030 hides them again on each of its
                // ticks.
                SetParticlesVisibility(trigger, false);
            }

            //Fences einblenden

            foreach (MapObject fence in Fences)
            {
                fence.Visible = true;
                SetParticlesVisibility(fence, false);
                // Fences start visible with physics set to true; opening a fence in OnTick sets it
                // to false and moves the fence down.
                SetPhysicsModel(fence, true);


            }

            //statische Fences Einblenden

            foreach (MapObject staticFence in StaticFences)
            {
                staticFence.Visible = true;
                SetParticlesVisibility(staticFence, false);
                SetPhysicsModel(staticFence, true);


            }

            //Alle Trigger für den Hunter setzen
            foreach (MapObject trigger in Triggers)
            {
                SwitchTrigger(trigger, "Hunter", 1);

            }

            //Alle Spawnpoints ausschalten

            List<MapObject> spawnPointList = GetObjects(delegate(Engine.MapSystem.MapObject spawnPoint)
            {
                // Spawn points tagged "a2" or "spawnagain" start with zero slots; Tutorial06_030
                // later sets every spawn point to zero.
                return (spawnPoint.TextUserData != null) && spawnPoint.TextUserData.Contains("a2");
            }
              );
            foreach (MapObject spawnPoint in spawnPointList)
            {
                // An object matched only by its text may be of another type, so only actual
                // SpawnPoint instances are changed.
                if (spawnPoint is GameEntities.SpawnPoint)
                {
                    (spawnPoint as GameEntities.SpawnPoint).NumberSpawnSlots = 0;
                }
            }

            List<MapObject> spawnPointSecondList = GetObjects(delegate(Engine.MapSystem.MapObject spawnPoint)
            {
                return (spawnPoint.TextUserData != null) && spawnPoint.TextUserData.Contains("spawnagain");
            }
             );
            foreach (MapObject spawnPoint in spawnPointSecondList)
            {
                if (spawnPoint is GameEntities.SpawnPoint)
                {
                    (spawnPoint as GameEntities.SpawnPoint).NumberSpawnSlots = 0;
                }
            }
            GameMap.Instance.Tick += OnTick;
        }

        /// <summary>
        /// Checks the states one after another on each tick. Blocks without a return fall through
        /// to later states in the same tick, so 030 can reach 040, and 050 passes through 060 into
        /// 070, within one call.
        /// </summary>
        private void OnTick(Engine.EntitySystem.Entity tickingGameMap)
        {
            
                #region Init

                if (state == States.Start)
                {
                   
                    // Stays in Start until both sides exist, so later blocks can use Player and AI
                    // without null checks.
                    if (Player != null && AI != null)
                    {
                        state = States.Init;
                    }
                }

                if (state == States.Init)
                {


                    ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.Auto);
                    
                    // Passing null here, unlike the argument-less call in Tutorial06_080, marks
                    // the mission as not yet won at the start.
                    ChallengeResultWindow.SetCurrentMissionWon(null);

                    string text = TextProvider.GetFromID("00_T_06_CaptureTheFlag_Welcome");
                    string headline = TextProvider.GetFromID("Welcome_Headline");



                    MakeMessageBoxNoPause(text, headline, delegate(EButton sender)
                    {
                       
                        // Runs when the box's button is pressed and resumes the machine from Idle.
                        state = States.Tutorial06_010;

                    });


                    // Without Idle, the next tick would run Init again and open a second box; the
                    // return ends this tick.
                    state = States.Idle;

                    return;
                }

                #endregion

                if (state == States.Tutorial06_010)
                {

                    foreach (MapObject fence in Fences)
                    {
                        // Only fences whose text contains "3c" are opened in this step.
                        if ((fence.TextUserData != null) && fence.TextUserData.Contains("3c"))
                        {
                            SetParticlesVisibility(fence, true);
                            SetPhysicsModel(fence, false);
                            // Lowers the fence by 0.05 along Z with its particles on; the callback
                            // turns the particles off once the move is done.
                            Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence)
                            {
                                SetParticlesVisibility(movedFence, false);
                            });
                        }
                    }

                    string text = TextProvider.GetFromID("00_T_06_CaptureTheFlag_TaskFour_01");
                    string headline = TextProvider.GetFromID("Task_Headline");

                    MakeMessageBoxNoPause(text, headline, delegate(EButton sender)
                    {
                        // The button leads directly to Tutorial06_030.
                        state = States.Tutorial06_030;

                    });


                    state = States.Idle;

                    return;
                }


                if (state == States.Tutorial06_030)
                {
                    // This runs on every tick spent waiting in this state, so every spawn point
                    // keeps zero slots while the player's units die off.
                    foreach (MapObject spawn in GetObjects(delegate(Engine.MapSystem.MapObject spawnPoint)
                    {
                        return spawnPoint.TextUserData != null;
                    }))
                    {
                        if (spawn is GameEntities.SpawnPoint)
                        {
                            (spawn as GameEntities.SpawnPoint).NumberSpawnSlots = 0;
                        }
                    }


                    // The fences are opened on the first pass only.
                    foreach (MapObject fence in Fences)
                    {
                        if (!fencesFourOpened && (fence.TextUserData != null) && fence.TextUserData.Contains("4"))
                        {
                            SetParticlesVisibility(fence, true);
                            SetPhysicsModel(fence, false);
                            Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence)
                            {
                                SetParticlesVisibility(movedFence, false);
                            });
                        }
                    }
                    // Set after the loop, so every matching fence is lowered on the first pass
                    // before later passes skip them.
                    fencesFourOpened = true;

                    //Trigger ausblenden
                    foreach (MapObject trigger in Triggers)
                    {
                        trigger.Visible = false;
                    }

                    // The state stays at 030 until the player has no spawned units. There is no
                    // return, so Tutorial06_040 runs in this same tick.
                    if (Player.SpawnedUnits.Count == 0)
                    {
                        state = States.Tutorial06_040;

                    }
                    
                }
                


                if (state == States.Tutorial06_040)
                {
                    foreach (MapObject leftover in GetObjects(IsObjectToDelete))
                    {
                        // Objects chosen by IsObjectToDelete are flagged for deletion before the
                        // next task text is shown.
                        leftover.SetShouldDelete();
                    }

                    string text = TextProvider.GetFromID("00_T_06_CaptureTheFlag_TaskFour_03");
                    string headline = TextProvider.GetFromID("Task_Headline");

                    MakeMessageBoxNoPause(text, headline, delegate(EButton sender)
                    {
                        state = States.Tutorial06_050;

                    });


                    state = States.Idle;

                    return;
                }


                if (state == States.Tutorial06_050)
                {
                    // The player gets spells 0 to 2 and the AI only 0 to 1, with CutMoney called
                    // with 450 and 250.
                    CutMoney(Player, 450);
                    Player.Spells[0].Exists = true; //Herumwerfen
                    Player.Spells[1].Exists = true; //Stachelei
                    Player.Spells[2].Exists = true; //Katapult

                    CutMoney(AI, 250);
                    AI.Spells[0].Exists = true; //Herumwerfen
                    AI.Spells[1].Exists = true; //Stachelei
                    
                    // There is no Idle or return here, so Tutorial06_060 runs in the same tick.
                    state = States.Tutorial06_060;
                }

                if (state == States.Tutorial06_060)
                {
                    MakeTextBox(TextProvider.GetFromID("00_T_06_CaptureTheFlag_TaskFour_04"), TextProvider.GetFromID("Task_Headline"));
                    // The cap count is taken before waiting for captures in Tutorial06_070.
                    playerCaps = this.PlayerFlag.FlagStand.Caps;
                    state = States.Tutorial06_070;
                }

                if (state == States.Tutorial06_070)
                {
                    // The test is for exactly 3, and it is rechecked on each tick until the count
                    // equals 3.
                    if (this.PlayerFlag.FlagStand.Caps == 3)
                    {
                        state = States.Tutorial06_080;
                    }
                }

                if (state == States.Tutorial06_080)
                {

                    this.PlaySound("Sounds\\MissionWon\\MissionWon.ogg");
                    // The argument-less call records the mission as won, in contrast to the null
                    // passed at Init.
                    ChallengeResultWindow.SetCurrentMissionWon();

                  
                    // Idle ends the tutorial, because no message box callback is pending to move
                    // it on.
                    state = States.Idle;
                }
            
            
		}
       
    }
}
