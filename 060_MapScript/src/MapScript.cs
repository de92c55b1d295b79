/*
 * Runs a scripted fighting tutorial as a state machine that advances on the map's Tick event. The
 * constructor turns off all spells for both sides and passes starting amounts to CutMoney. It also
 * sorts tagged map objects into lists by their TextUserData, and puts arrows, triggers, fences and
 * a2 spawn points into their opening condition. OnTick then tests the state field in a fixed chain
 * of if blocks, so a step that sets the next state lets the blocks below it run in the same tick.
 * Message boxes park the machine in Idle until their button callback picks the next step, while
 * other steps poll regions, the AI object count or a timer. The shared count field serves each
 * step as a tally or a snapshot, and the moving flag stops the 3b fence from being raised and
 * lowered at the same time.
 */
using System;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.SoundSystem;
using Engine.UISystem;
using Engine.Utils;
using Game;
using GameCommon;
using GameEntities;
using GameSpecific;
using MapSciptFunctions;
using System.Collections.Generic;

namespace MapScript
{

    /// <summary>
    /// All behaviour lives in the constructor's setup and in OnTick. Helpers such as GetObjects,
    /// Move, MakeMessageBox, MakeTextBox and SetPhysicsModel come from the MapSciptFunctions base
    /// class.
    /// </summary>
    [InitializableAttribute]
    class MapScript : MapSciptFunctions.MapSciptFunctions
    {
        /// <summary>
        /// Steps of the tutorial in the order OnTick normally walks them. No block handles Idle, so
        /// it holds the machine still while a message box waits for its button, and for good after
        /// the end.
        /// </summary>
        private enum States
        {
            /// <summary>
            /// The machine stays here until both Player and AI are non-null.
            /// </summary>
            Start,
            
            Init,

            Tutorial05_010,
            Tutorial05_015,
            Tutorial05_020, //Textbox Task 1
            Tutorial05_025, //Check Instinct
            Tutorial05_027, //Check Instinct
            Tutorial05_030, //Textbox
            Tutorial05_035, //Open Pathway
            Tutorial05_040, //Info

            Tutorial05_045, //Check
            Tutorial05_050, //Kill ohne Fuß
            Tutorial05_060, //Task 2
            Tutorial05_065, //Wait Instinct
            Tutorial05_067, //Wait Instinct
            Tutorial05_070, //Task 2

            Tutorial05_073, //Gegner spawnfenster auf
            Tutorial05_075,
            Tutorial05_080, //Check gegner 2x n diagnolaktivieren

            Tutorial05_085, //Check
            Tutorial05_090,
            Tutorial05_095, //time
            Tutorial05_100, //Killen bsp.
            Tutorial05_105, //Task 3
            Tutorial05_110,

            Tutorial05_120, //Spells noch aus Task3
            Tutorial05_130, //Nun auf den gegner und aktion mit spells und weg ist frei
            Tutorial05_135, //Punkte RW
            Tutorial05_140, //Spells an
            Tutorial05_145, //check sollte am ende kommen weg ist frei
            Tutorial05_147, //check stage diagnol and else two times
            Tutorial05_149,
            Tutorial05_150, //end


            Idle
        }


        private System.Collections.Generic.List<MapObject> clickables = new System.Collections.Generic.List<MapObject>();
        /// <summary>
        /// Starts at Start, the first enum member, so the first tick begins the chain.
        /// </summary>
        private States state;

        private List<MapObject> Arrows;
        private List<MapObject> Triggers;
        private List<MapObject> Fences;
        private List<MapObject> StaticFences;
        private List<MapObject> SpawnPoints;
        /// <summary>
        /// Shared scratch value. It is a tally of units in a region in 025, 065 and 147, and a
        /// snapshot of AIFactionObjects.Count that 045, 073 and 085 compare against. Each step that
        /// reads it has it set by the step just before, so reordering steps can leave it stale.
        /// </summary>
        private int count;
        /// <summary>
        /// Absolute Simulation.TickTime at which the pause between 085 and 100 ends.
        /// </summary>
        private float timer;
        /// <summary>
        /// True while a 3b fence sinks or rises back up. Region_11 and Region_22 are not checked again
        /// until its Move callback clears it, so raise and lower never overlap.
        /// </summary>
        private bool moving;


        public MapScript()
        {
            //Standartwerte
            CutMoney(Player, 65);
            // All seven spell slots, 0 to 6, start switched off. OnTick later turns only slot 2 on
            // and off as the tasks need it.
            Player.Spells[0].Exists = false;
            Player.Spells[1].Exists = false;
            Player.Spells[2].Exists = false;
            Player.Spells[3].Exists = false;
            Player.Spells[4].Exists = false;
            Player.Spells[5].Exists = false;
            Player.Spells[6].Exists = false;
            // The AI gets the same treatment, with 0 passed to CutMoney.
            CutMoney(AI, 0);
            AI.Spells[0].Exists = false;
            AI.Spells[1].Exists = false;
            AI.Spells[2].Exists = false;
            AI.Spells[3].Exists = false;
            AI.Spells[4].Exists = false;
            AI.Spells[5].Exists = false;
            AI.Spells[6].Exists = false;

            // Each list is picked by a substring of TextUserData after a null check. Later loops
            // rely on this when they call Contains on arrows and triggers without testing for
            // null. Objects tagged "staticFences" also contain "Fence", so they are in Fences as
            // well as StaticFences.
            Arrows = GetObjects(arrow => arrow.TextUserData != null && arrow.TextUserData.Contains("Arrow"));
            Triggers = GetObjects(trigger => trigger.TextUserData != null && trigger.TextUserData.Contains("Trigger"));
            Fences = GetObjects(fence => fence.TextUserData != null && fence.TextUserData.Contains("Fence"));
            StaticFences = GetObjects(staticFence => staticFence.TextUserData != null && staticFence.TextUserData.Contains("staticFences"));
            // Takes every object with any non-null TextUserData, so this list also holds the
            // arrows, triggers and fences gathered above.
            SpawnPoints = GetObjects(spawnPoint => spawnPoint.TextUserData != null);
            
            foreach (MapObject arrow in Arrows)
            {
                // Arrows stay hidden until a step opens the path they mark.
                arrow.Visible = false;
            }

            foreach (MapObject trigger in Triggers)
            {
                // Triggers start hidden with particles off; step 140 shows the ones whose tag
                // contains "3".
                trigger.Visible = false;
                SetParticlesVisibility(trigger, false);
            }

            foreach (MapObject fence in Fences)
            {
                // Fences start up: visible, with collision on and particles off. The opening steps
                // later turn collision off and move them.
                fence.Visible = true;
                SetParticlesVisibility(fence, false);
                SetPhysicsModel(fence, true);
            }

            foreach (MapObject staticFence in StaticFences)
            {
                staticFence.Visible = true;
                SetParticlesVisibility(staticFence, false);
                SetPhysicsModel(staticFence, true);
            }

            foreach (MapObject trigger in Triggers)
            {
                SwitchTrigger(trigger, "Gunman", 1);
            }

            // The a2 spawn points begin with zero slots. Step 073 opens them and 075 and 080 close
            // them again. The type check skips any a2-tagged object that is not a SpawnPoint.
            foreach (MapObject spawn in GetObjects(spawnPoint => spawnPoint.TextUserData != null && spawnPoint.TextUserData.Contains("a2")))
            {
                if (spawn is SpawnPoint)
                {
                    ((SpawnPoint)spawn).NumberSpawnSlots = 0;
                }
            }


            //OnTick
            GameMap.Instance.Tick += OnTick;

        }

        /// <summary>
        /// Called once per map tick. Blocks run in source order within one call, so states chain.
        /// For example, once Player and AI exist, Start becomes Init and then Tutorial05_010 in the
        /// same tick, and 135 runs straight through 140 into 145. Moving a block above the block
        /// that feeds it would delay that step by a tick.
        /// </summary>
        private void OnTick(Entity tickingGameMap)
        {
            if (state == States.Start && Player != null && AI != null)
            {
                state = States.Init;
            }
            
            if (state == States.Init)
            {
                // Runs once at the start. Statistics mode is set to noStats and
                // SetCurrentMissionWon is given null; the final step calls SetCurrentMissionWon
                // with no argument.
                ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.noStats);
                ChallengeResultWindow.SetCurrentMissionWon(null);

                state = States.Tutorial05_010;
            }

            
            //Tutorial 5 Fighting - start
            if (state == States.Tutorial05_010)
            {


                // Slot 2 is kept off while the welcome box is up and comes on at 020.
                Player.Spells[2].Exists = false;
                string tutorial05_010 = TextProvider.GetFromID("00_T_05_Fighting_Welcome");
                string tutorial05_010Headline = TextProvider.GetFromID("Welcome_Headline");
                // The message-box pattern used throughout: the callback sets the next step and the
                // line after the call parks the state in Idle. Nothing advances until the box's
                // button is pressed.
                MakeMessageBox(tutorial05_010, tutorial05_010Headline, delegate(EButton sender)
                                                  {
                                                      state = States.Tutorial05_020;
                                                  });

                state = States.Idle;

            }

            if (state == States.Tutorial05_020)
            {
                Player.Spells[2].Exists = true;
                // A text box takes no callback, so the flow goes straight on to 025 in the same
                // tick.
                MakeTextBox(TextProvider.GetFromID("00_T_05_Fighting_TaskOne_02"), TextProvider.GetFromID("Task_Headline"));
                state = States.Tutorial05_025;
            }
            if (state == States.Tutorial05_025)
            {
                // Waits for the first Unit in Region_0 and ignores other object types. If the
                // region holds no Unit, the state stays at 025 and the region is checked again
                // next tick.
                count = 0;
                foreach (MapObject regionObject in ((Region)Entities.Instance.GetByName("Region_0")).ObjectsInRegion)
                {
                    if (regionObject is Unit)
                    {
                        count++;
                        if (count == 1)
                        {
                            count = 0;
                            state = States.Tutorial05_030;
                        }
                    }
                }
            }

            if (state == States.Tutorial05_030)
            {
                
                string tutorial05_030 = TextProvider.GetFromID("00_T_05_Fighting_TaskOne_03");
                string tutorial05_030Headline = TextProvider.GetFromID("Task_Headline");
                MakeMessageBox(tutorial05_030, tutorial05_030Headline, delegate(EButton sender)
                                                            {
                                                                state = States.Tutorial05_035;
                                                            });
                state = States.Idle;
            }
            


            if (state == States.Tutorial05_035)
            {
                //open and set pathway 1a - 8 Pfeile an
                foreach (MapObject fence in Fences)
                {

                    if (fence.TextUserData != null && fence.TextUserData.Contains("1a"))
                    {
                        // Opening a 1a fence turns particles on and collision off, then calls Move
                        // with a negative Z vector. The callback passed to Move turns the
                        // particles off again.
                        SetParticlesVisibility(fence, true);

                        SetPhysicsModel(fence, false);
                        Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence)
                            {
                                SetParticlesVisibility(movedFence, false);
                            });
                    }
                }
                foreach (MapObject arrow in Arrows)
                {
                    // No null check is needed here, because Arrows only holds objects with
                    // non-null TextUserData.
                    if (arrow.TextUserData.Contains("1a"))
                    {
                        arrow.Visible = true;
                        SetParticlesVisibility(arrow, true);
                    }
                }
                
                state = States.Tutorial05_040;
            }

            if (state == States.Tutorial05_040)
            {
                MakeTextBox(TextProvider.GetFromID("00_T_05_Fighting_TaskOne_04"), TextProvider.GetFromID("Task_Headline"));
                // Snapshot of the AI object count as the task starts. For example, if the snapshot
                // is 12, step 045 passes once 10 or fewer remain.
                count = AIFactionObjects.Count;

                state = States.Tutorial05_045;
            }

            if (state == States.Tutorial05_045)
            {
                if (AIFactionObjects.Count <= count - 2)
                {
                    state = States.Tutorial05_050;
                }
            }
            if (state == States.Tutorial05_050)
            {
                string tutorial05_050 = TextProvider.GetFromID("00_T_05_Fighting_TaskOne_05");
                string tutorial05_050Headline = TextProvider.GetFromID("Task_Headline");
                // Same Idle-and-callback pattern as the other boxes, with the NoPause variant; the
                // button leads to 060.
                MakeMessageBoxNoPause(tutorial05_050, tutorial05_050Headline, delegate(EButton sender)
                                                                    {
                                                                        state = States.Tutorial05_060;
                                                                    });
                state = States.Idle;
            }
            
            if (state == States.Tutorial05_060)
            {
                
                //Planquadrate 1a - ausschalten
                foreach (MapObject arrow in Arrows)
                {
                    // The 1a path markers are hidden once the first kill task is done.
                    if (arrow.TextUserData.Contains("1a"))
                    {
                        arrow.Visible = false;
                        SetParticlesVisibility(arrow, false);
                    }
                }
                

                MakeTextBox(TextProvider.GetFromID("00_T_05_Fighting_TaskTwo_01"), TextProvider.GetFromID("Task_Headline"));
                // The second task starts with 130 + 65 passed to CutMoney; slot 2 is still on from
                // 020.
                CutMoney(Player, 130 + 65);
                state = States.Tutorial05_065;
            }

            if (state == States.Tutorial05_065)
            {
                // Needs two Units inside Region_3 at the same tick; with fewer, the state stays at
                // 065. Reaching count 2 sets 067, which passes straight into 070 in this same
                // tick.
                count = 0;
                foreach (MapObject regionObject in ((Region)Entities.Instance.GetByName("Region_3")).ObjectsInRegion)
                {
                    if (regionObject is Unit)
                    {
                        count++;
                        if (count == 2)
                        {
                            count = 0;
                            state = States.Tutorial05_067;
                        }
                    }
                }
            }

            if (state == States.Tutorial05_067)
            {
                // 067 only passes through to 070 within the same tick.
                state = States.Tutorial05_070;
            }

            
            if (state == States.Tutorial05_070)
            {
                // Snapshot taken before the a2 spawners open, so 073 can tell when 8 more
                // enemies exist.
                count = AIFactionObjects.Count;
                string tutorial05_070 = TextProvider.GetFromID("00_T_05_Fighting_TaskTwo_02");
                string tutorial05_070Headline = TextProvider.GetFromID("Task_Headline");
                MakeMessageBox(tutorial05_070, tutorial05_070Headline, delegate(EButton sender)
                                                            {
                                                                state = States.Tutorial05_073;
                                                            });
                state = States.Idle;
            }

            if (state == States.Tutorial05_073)
            {
                // Runs every tick while waiting and keeps setting one slot per a2 spawn point. The
                // check uses >=, so a total that skips past count + 8 in one tick still ends it.
                foreach (MapObject spawn in GetObjects(spawnPoint => spawnPoint.TextUserData != null && spawnPoint.TextUserData.Contains("a2")))
                {
                    if (spawn is SpawnPoint)
                    {
                        ((SpawnPoint)spawn).NumberSpawnSlots = 1;
                    }
                }

                if (AIFactionObjects.Count >= count + 8)
                {
                    count = 0;
                    state = States.Tutorial05_075;
                }
            }

            if (state == States.Tutorial05_075)
            {
                //Planquadrate 2a - einschalten
                foreach (MapObject arrow in Arrows)
                {
                    // The 2a path opens only after the eight extra enemies counted in 073 exist.
                    if (arrow.TextUserData.Contains("2a"))
                    {
                        arrow.Visible = true;
                        SetParticlesVisibility(arrow, true);
                    }
                }
                foreach (MapObject fence in Fences)
                {
                    if (fence.TextUserData != null && fence.TextUserData.Contains("2a"))
                    {
                        SetParticlesVisibility(fence, true);

                        SetPhysicsModel(fence, false);
                        Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence)
                        {
                            SetParticlesVisibility(movedFence, false);
                        });
                    }
                }
                // Spawning is closed again as soon as the eighth enemy appears, so the
                // wave that was counted is fought.
                foreach (MapObject spawn in GetObjects(spawnPoint => spawnPoint.TextUserData != null && spawnPoint.TextUserData.Contains("a2")))
                {
                    if (spawn is SpawnPoint)
                    {
                        ((SpawnPoint)spawn).NumberSpawnSlots = 0;
                    }
                }

                state = States.Tutorial05_080;
            }

            if (state == States.Tutorial05_080)
            {
                
                // count is re-snapshotted after the wave has spawned, so 085 measures kills
                // against the full enemy total. The a2 slots are set to zero again here as well.
                MakeTextBox(TextProvider.GetFromID("00_T_05_Fighting_TaskTwo_03"), TextProvider.GetFromID("Task_Headline"));
                count = AIFactionObjects.Count;
                foreach (MapObject spawn in GetObjects(spawnPoint => spawnPoint.TextUserData != null && spawnPoint.TextUserData.Contains("a2")))
                {
                    if (spawn is SpawnPoint)
                    {
                        ((SpawnPoint)spawn).NumberSpawnSlots = 0;
                    }
                }
                state = States.Tutorial05_085;
            }
            
            //checks feindlicheUnits 
            {
            if (state == States.Tutorial05_085)
                {
                    // Waits for eight fewer AI objects than the snapshot. For example, with a
                    // snapshot of 20 it moves on at 12 or fewer.
                    if (AIFactionObjects.Count <= count - 8)
                    {
                        // Marks a point 1.3 later on the Simulation.TickTime clock.
                        timer = Simulation.TickTime + 1.3f;
                        state = States.Tutorial05_095;
                    }
                }

            

                if (state == States.Tutorial05_095)
                {
                    // Strict less-than, so the step waits until TickTime has moved past the stored
                    // moment.
                    if (timer < Simulation.TickTime)
                    {
                        state = States.Tutorial05_100;
                    }
                }

                if (state == States.Tutorial05_100)
                {
                    
                    // Slot 2 is turned off again while the spell explanation runs.
                    Player.Spells[2].Exists = false;
                    string tutorial05_100 = TextProvider.GetFromID("00_T_05_Fighting_TaskTwo_05");
                    string tutorial05_100Headline = TextProvider.GetFromID("Task_Headline");
                    MakeMessageBoxNoPause(tutorial05_100, tutorial05_100Headline, delegate(EButton sender)
                    {
                        state = States.Tutorial05_105;
                    });
                    state = States.Idle;
                }

                if (state == States.Tutorial05_105)
                {
                    foreach (MapObject arrow in Arrows)
                    {
                        if (arrow.TextUserData.Contains("2a"))
                        {
                            arrow.Visible = false;
                            SetParticlesVisibility(arrow, false);
                        }
                    }
                    // Marks every unit the player has spawned for deletion, so the spell task
                    // starts without the army from task two. The loop reads SpawnedUnits.Count on
                    // every pass.
                    for (int i = 0; i < Player.SpawnedUnits.Count; ++i)
                    {
                        Player.SpawnedUnits[i].SetShouldDelete();
                    }
                    state = States.Tutorial05_110;
                }
            

                if (state == States.Tutorial05_110)
                {
                    //Spellfunktion
                    string tutorial05_110 = TextProvider.GetFromID("00_T_05_Fighting_TaskThree_01");
                    string tutorial05_110Headline = TextProvider.GetFromID("Task_Headline");
                    MakeMessageBoxNoPause(tutorial05_110, tutorial05_110Headline, delegate(EButton sender)
                                                                    {
                                                                       state = States.Tutorial05_120;
                                                                    });
                    state = States.Idle;
                }





                if (state == States.Tutorial05_120)
                {
                    Player.Spells[2].Exists = false;
                    // Takes the first key bound to the Agressive action for RTSGameTypeHandler and
                    // formats it into the message, so the text names the player's own binding.
                    string agroKey = Input.GetBindings("Agressive", typeof(RTSGameTypeHandler))[0];
                    string tutorial05_120 = string.Format(TextProvider.GetFromID("00_T_05_Fighting_TaskThree_02"), agroKey);
                    string tutorial05_120Headline = TextProvider.GetFromID("Task_Headline");
                    MakeMessageBox(tutorial05_120, tutorial05_120Headline, delegate(EButton sender)
                                                        {
                                                            state = States.Tutorial05_130;
                                                        });
                    state = States.Idle;
                }
                if (state == States.Tutorial05_130)
                {
                    foreach (MapObject arrow in Arrows)
                    {
                        // The 3a path markers appear for the spell task.
                        if (arrow.TextUserData.Contains("3a"))
                        {
                            arrow.Visible = true;
                            SetParticlesVisibility(arrow, true);
                        }
                    }
                    string tutorial05_130 = TextProvider.GetFromID("00_T_05_Fighting_TaskThree_03");
                    string tutorial05_130Headline = TextProvider.GetFromID("Task_Headline");
                    MakeMessageBox(tutorial05_130, tutorial05_130Headline, delegate(EButton sender)
                                                        {
                                                            state = States.Tutorial05_135;
                                                        });
                    state = States.Idle;
                }

                if (state == States.Tutorial05_135)
                {
                    // Before spells are enabled, CutMoney is given 400 and spell slot 2 comes
                    // back.
                    CutMoney(Player, 400);
                    Player.Spells[2].Exists = true;
                    state = States.Tutorial05_140;
                }

                if (state == States.Tutorial05_140)
                {
                    MakeTextBox(TextProvider.GetFromID("00_T_05_Fighting_TaskThree_04"), TextProvider.GetFromID("Task_Headline"));
                    
                    foreach (MapObject trigger in Triggers)
                    {
                
                        // Shows only triggers whose tag contains the character 3; they were hidden
                        // in the constructor.
                        if (trigger.TextUserData.Contains("3"))
                        {
                            trigger.Visible = true;
                        }
                    }
                    state = States.Tutorial05_145;
                }

            //Spinnennetz entfernen
                       

                if (state == States.Tutorial05_145)
                {
                    // Any object in Region_3 opens the 3a fences, not only Units. The break after
                    // the first object means each 3a fence is moved once, and an empty region is
                    // polled again next tick.
                    foreach (MapObject regionObject in ((Region)Entities.Instance.GetByName("Region_3")).ObjectsInRegion)
                    {
                        foreach (MapObject fence in Fences)
                        {
                            if (fence.TextUserData != null && fence.TextUserData.Contains("3a"))
                            {
                                SetParticlesVisibility(fence, true);

                                SetPhysicsModel(fence, false);
                                Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence)
                                {
                                    SetParticlesVisibility(movedFence, false);
                                });
                                // The state moves to 147 only when at least one fence tag contains
                                // 3a; without one, it stays at 145.
                                state = States.Tutorial05_147;
                            }
                        }
                        // One object in the region is enough: each 3a fence is lowered once.
                        break;
                    }
                }

                if (state == States.Tutorial05_147)
                {
            

                    // The 3b gate logic is skipped while a 3b fence is still moving.
                    if (!moving)
                    {
                        // Each region adds at most one to count because of the break, so count is
                        // 0, 1 or 2. count > 1 means both Region_11 and Region_22 hold some
                        // object, of any type. For example, one unit in Region_11 and nothing in
                        // Region_22 gives 1, so the gate stays up or rises again.
                        count = 0;
                        foreach (MapObject regionObject in ((Region)Entities.Instance.GetByName("Region_11")).ObjectsInRegion)
                        {
                            count++;
                            break;
                        }
                        foreach (MapObject regionObject in ((Region)Entities.Instance.GetByName("Region_22")).ObjectsInRegion)
                        {
                            count++;
                            break;
                        }

                        if (count > 1)
                        {
                            // With both regions occupied, the arrows switch from the 3a markers to
                            // the 3b markers.
                            foreach (MapObject arrow in Arrows)
                            {
                                if (arrow.TextUserData.Contains("3b"))
                                {
                                    arrow.Visible = true;
                                    SetParticlesVisibility(arrow, true);
                                }
                                if (arrow.TextUserData.Contains("3a"))
                                {
                                    arrow.Visible = false;
                                    SetParticlesVisibility(arrow, false);
                                }
                            }
                            foreach (MapObject fence in Fences)
                            {
                                // GetPhysicsModel returning true marks a 3b fence that is still
                                // up, so only those are lowered. A fence already down is left
                                // alone on later ticks.
                                if (fence.TextUserData != null && fence.TextUserData.Contains("3b") && GetPhysicsModel(fence))
                                {
                                    SetParticlesVisibility(fence, true);
                                    moving = true;
                                    SetPhysicsModel(fence, false);
                                    Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence)
                                    {
                                        SetParticlesVisibility(movedFence, false);
                                        // moving is set for the lowering as for the raise, so
                                        // the gate check pauses until the fence is down.
                                        moving = false;
                                    });
                                }
                            }
                            
                        }
                        else
                        {
                            // Otherwise the arrows point back to 3a, and any lowered 3b fence gets
                            // collision back and moves up with a positive Z vector.
                            foreach (MapObject arrow in Arrows)
                            {
                                if (arrow.TextUserData.Contains("3b"))
                                {
                                    arrow.Visible = false;
                                    SetParticlesVisibility(arrow, false);
                                }
                                if (arrow.TextUserData.Contains("3a"))
                                {
                                    arrow.Visible = true;
                                    SetParticlesVisibility(arrow, true);
                                }
                            }
                            foreach (MapObject fence in Fences)
                            {
                                // !GetPhysicsModel picks the 3b fences that are currently down.
                                if (fence.TextUserData != null && fence.TextUserData.Contains("3b") && !GetPhysicsModel(fence))
                                {
                                    SetParticlesVisibility(fence, true);
                                    moving = true;
                                    SetPhysicsModel(fence, true);
                                    Move(fence, 0.05f * Vec3.ZAxis, delegate(MapObject movedFence)
                                    {
                                        SetParticlesVisibility(movedFence, false);
                                        moving = false;
                                    });
                                }
                            }
                            
                        }

                    }


                    // Checked on every tick in 147, even while a fence moves. Any Unit in
                    // Region_33 ends the tutorial, and the 3b logic above has already run for that
                    // tick.
                    foreach (MapObject regionObject in ((Region)Entities.Instance.GetByName("Region_33")).ObjectsInRegion)
                    {
                        if (regionObject is Unit)
                        {
                            state = States.Tutorial05_150;
                        }
                    }

                }

                if (state == States.Tutorial05_150)
                {
                    // Hides every arrow, plays the win sound, marks the mission won, and parks in
                    // Idle for good, since no callback leads out of this step.
                    foreach (MapObject arrow in Arrows)
                    {
                        arrow.Visible = false;
                        SetParticlesVisibility(arrow, false);
                    }

                    PlaySound("Sounds\\MissionWon\\MissionWon.ogg");
                    ChallengeResultWindow.SetCurrentMissionWon();
                    state = States.Idle;
                }
            }
        }
    }
}
