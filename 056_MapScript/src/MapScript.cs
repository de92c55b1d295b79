/*
 * Runs a one-mission tutorial as a state machine driven by the game map's tick. The constructor
 * hides the resource towers, speed spell towers and their guide arrows, marks seven spell slots as
 * nonexistent, hides the AI, and subscribes OnTick. On each tick, OnTick tests the current state
 * in a chain of separate if blocks, so one tick can pass through several states. Message-box steps
 * park the machine in Idle until the box's button callback sets the next state. Click steps fill
 * clickables and subscribe RemoveClickedObjectFromList to mouse-down; once every listed object has
 * been hit, the handler is unsubscribed and the story continues.
 */
using System;
using System.Collections.Generic;
using Engine;
using Engine.MathEx;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.UISystem;
using Engine.EntitySystem;
using Engine.PhysicsSystem;
using GameCommon;
using MapSciptFunctions;
using GameEntities;
using GameSpecific;

namespace MapScript
{
    [InitializableAttribute]
    class MapScript : MapSciptFunctions.MapSciptFunctions
    {
        /// <summary>
        /// Steps of the tutorial in the order they run; Idle has no branch in OnTick, so while in
        /// Idle nothing changes until a message-box callback assigns a state.
        /// </summary>
        enum States
        {
            Start,
            Init,


            Tutorial01_010,
            Tutorial01_020,
            Tutorial01_030,
            Tutorial01_040,
            Tutorial01_050,
            Tutorial01_060,
            Tutorial01_070,
            Tutorial01_080,
            Tutorial01_090,
            Tutorial01_100,
            Tutorial01_110,
            Tutorial01_120,
            Tutorial01_130,
            Tutorial01_140,
            Tutorial01_150,
            Tutorial01_160,
            Tutorial01_170,
            Tutorial01_180,
            Tutorial01_190,
            Tutorial01_200,
            Tutorial01_210,
            Tutorial01_220,
            Tutorial01_230,

            Idle,
        }

        /// <summary>
        /// Starts at Start so that OnTick waits until both Player and AI are available before doing
        /// anything.
        /// </summary>
        States state = States.Start;

        /// <summary>
        /// Objects the player still has to click in the current task; RemoveClickedObjectFromList
        /// removes hits, and the polling states advance when the list is empty.
        /// </summary>
        List<MapObject> clickables;
        /// <summary>
        /// Resource towers hidden by the constructor and shown again at Tutorial01_180.
        /// </summary>
        List<MapObject> visibles;
        /// <summary>
        /// Speed spell towers found by exact type name and hidden at construction.
        /// </summary>
        List<MapObject> spellTowers;
        /// <summary>
        /// Guide arrows for resource towers; in Tutorial01_200 each one is paired with a tower
        /// through equal TextUserData.
        /// </summary>
        List<MapObject> ArrowsResTower;
        /// <summary>
        /// Guide arrows for spell towers, hidden at construction.
        /// </summary>
        List<MapObject> ArrowsSpellTower;

        public MapScript()
        {
            clickables = new List<MapObject>();
            visibles = new List<MapObject>();

            spellTowers = new List<MapObject>();

            

            // Calls CutMoney on the AI with 0; the AI itself stays hidden until the first click
            // task is done.
            CutMoney(AI, 0);
            AI.Visible = false;

            // Slots 0 through 6 are indexed directly, so Spells must hold at least seven entries.
            Player.Spells[0].Exists = false;
            Player.Spells[1].Exists = false;
            Player.Spells[2].Exists = false;
            Player.Spells[3].Exists = false;
            Player.Spells[4].Exists = false;
            Player.Spells[5].Exists = false;
            Player.Spells[6].Exists = false;

            visibles.Clear();
            // Matches the exact type name and casts each match to MapObject, so any child with
            // that type name must be a MapObject.
            foreach (Entity child in Map.Instance.Children)
            {
                if (child.Type.Name == "RessourceTower")
                {
                    visibles.Add((MapObject)child);
                    ((MapObject)child).Visible = false;
                }
            }

            spellTowers.Clear();
            foreach (Entity child in Map.Instance.Children)
            {
                if (child.Type.Name == "SpellTowerA_Speed")
                {
                    spellTowers.Add((MapObject)child);
                    ((MapObject)child).Visible = false;
                }
            }

            // The predicate keeps objects whose type name equals the arrow type exactly; the
            // result becomes the arrow list that later steps toggle.
            ArrowsResTower = GetObjects(delegate (MapObject mapObject)
            {
                return mapObject.Type.Name == "Arrow_ResTower";
            });

            ArrowsSpellTower = GetObjects(delegate (MapObject mapObject)
            {
                return mapObject.Type.Name == "Arrow_SpellTower";
            });

            foreach (MapObject ArrowResTower in ArrowsResTower)
            {
                ArrowResTower.Visible = false;
            }

            foreach (MapObject ArrowSpellTower in ArrowsSpellTower)
            {
                ArrowSpellTower.Visible = false;
            }

            {
                // Every later step runs from this handler, once per map tick.
                GameMap.Instance.Tick += new Entity.TickDelegate(OnTick);
            }
        }

        /// <summary>
        /// Mouse-down handler for the click tasks; any mouse button counts. It casts a ray from the
        /// default camera through the mouse position and only acts when the hit body belongs to an
        /// object still in clickables.
        /// </summary>
        private void RemoveClickedObjectFromList(EControl sender, EMouseButtons button)
        {
            Ray ray = RendererWorld.Instance.DefaultCamera.GetCameraToViewportRay(EngineApp.Instance.MousePosition);
            // A NaN direction means no usable ray could be built, so the click is ignored.
            if (!float.IsNaN(ray.Direction.X))
            {
                RayCastResult result = PhysicsWorld.Instance.RayCast(ray, (int)ContactGroup.CastOnlyContact);
                if (result.Shape != null)
                {
                    if (clickables.Contains(MapSystemWorld.GetMapObjectByBody(result.Shape.Body)))
                    {
                        // Only objects whose name contains "Tower" disappear when clicked; others
                        // stay visible and are only dropped from the list.
                        if (MapSystemWorld.GetMapObjectByBody(result.Shape.Body).Name.Contains("Tower"))
                        {
                            MapSystemWorld.GetMapObjectByBody(result.Shape.Body).Visible = false;
                        }
                        // Removing the object shrinks clickables; the polling state sees the new
                        // count on the next tick.
                        clickables.Remove(MapSystemWorld.GetMapObjectByBody(result.Shape.Body));
                        // The click sound is read from the map's own virtual directory.
                        this.PlaySound((GameMap.Instance.GetVirtualFileDirectory() + "\\" + "Test.ogg"));
                    }
                }
            }
        }

        void OnTick(Entity tickingGameMap)
        {

            // Both Player and AI are used by later steps, so the machine does not leave Start
            // while either is null.
            if (state == States.Start && Player != null && AI != null)
            {
                state = States.Init;
            }

            // Because the next checks are separate ifs, Init and Tutorial01_010 both run on the
            // tick that leaves Start.
            if (state == States.Init)
            {
                ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.Off);
                ChallengeResultWindow.SetCurrentMissionWon(null);
                // At this point statistics display is off and SetCurrentMissionWon has been given
                // null.
                state = States.Tutorial01_010;
            }
            //__________________ Mission 1 - Start ___________________________________

            if (state == States.Tutorial01_010)
            {
                MakeMessageBox(
                    TextProvider.GetFromID("00_T_01_Camera_Welcome"),
                    TextProvider.GetFromID("Welcome_Headline"),
                    delegate(EButton sender)
                    {
                        state = States.Tutorial01_020;
                       
                    });
                // Switching to Idle stops the box from being recreated on every tick; only the
                // button callback moves the machine on.
                state = States.Idle;
            }
            
            if (state == States.Tutorial01_020)
            {
                MakeMessageBoxNoPause(
                    TextProvider.GetFromID("00_T_01_Camera_TaskOne_01"),
                    TextProvider.GetFromID("Task_Headline"),
                    delegate(EButton sender)
                    {
                        state = States.Tutorial01_030;
                        
                    });
                state = States.Idle;
            }

            if (state == States.Tutorial01_030)
            {
                MakeMessageBoxNoPause(
                    TextProvider.GetFromID("00_T_01_Camera_TaskOne_02"),
                    TextProvider.GetFromID("Task_Headline"),
                    delegate(EButton sender)
                    {
                        state = States.Tutorial01_040;
                    });
                state = States.Idle;
            }

            if (state == States.Tutorial01_040)
            {
                // A text box has no callback, so the machine moves straight on, and in the same
                // tick 050 and 060 also run.
                MakeTextBox(TextProvider.GetFromID("00_T_01_Camera_TaskOne_03"), TextProvider.GetFromID("Task_Headline"));
                state = States.Tutorial01_050;
            }

            if (state == States.Tutorial01_050)
            {
                clickables.Clear();
                // The first click task has a single target, the object named ClickingBox_0.
                clickables.Add((MapObject)Entities.Instance.GetByName("ClickingBox_0"));
               
                // Subscribed here and removed in Tutorial01_060; a removal with a new delegate of
                // the same method on this instance removes the earlier subscription because C#
                // compares delegates by target and method.
                GameMap.Instance.GameWindow.MouseDown += new EControl.MouseButtonDelegate(RemoveClickedObjectFromList);
                state = States.Tutorial01_060;
            }

            if (state == States.Tutorial01_060)
            {
                // Polled every tick until the mouse handler has emptied the list.
                if (clickables.Count == 0)
                {
                    GameMap.Instance.GameWindow.MouseDown -= new EControl.MouseButtonDelegate(RemoveClickedObjectFromList);
                	state = States.Tutorial01_070;
                }
            }

            if (state == States.Tutorial01_070)
            {
                // The AI becomes visible once the first click task is done.
                AI.Visible = true;
                MakeMessageBox(
                    TextProvider.GetFromID("00_T_01_Camera_TaskOne_04"),
                    TextProvider.GetFromID("Task_Fullfilled_Headline"),
                    delegate(EButton sender)
                    {
                        state = States.Tutorial01_080;
                    });
                state = States.Idle;
            }
            
            if (state == States.Tutorial01_080)
            {
                MakeMessageBoxNoPause(
                    TextProvider.GetFromID("00_T_01_Camera_TaskTwo_01"),
                    TextProvider.GetFromID("Task_Headline"),
                    delegate(EButton sender)
                    {
                        state = States.Tutorial01_090;
                    });
                state = States.Idle;
            }

            if (state == States.Tutorial01_090)
            {
                MakeTextBox(TextProvider.GetFromID("00_T_01_Camera_TaskTwo_02"), TextProvider.GetFromID("Task_Headline"));
                clickables.Clear();
                // Every child whose type name starts with PowerPlant becomes a target, so the task
                // needs one click per power plant.
                foreach (Entity child in Map.Instance.Children)
                {
                    if (child.Type.Name.StartsWith("PowerPlant"))
                    {
                        clickables.Add((MapObject)child);
                    }
                }
                GameMap.Instance.GameWindow.MouseDown += new EControl.MouseButtonDelegate(RemoveClickedObjectFromList);
                state = States.Tutorial01_100;
            }

            if (state == States.Tutorial01_100)
            {
                if (clickables.Count == 0)
                {
                    GameMap.Instance.GameWindow.MouseDown -= new EControl.MouseButtonDelegate(RemoveClickedObjectFromList);
                    state = States.Tutorial01_110;
                }
            }

            if (state == States.Tutorial01_110)
            {
                MakeMessageBox(
                    TextProvider.GetFromID("00_T_01_Camera_TaskTwo_03"),
                    TextProvider.GetFromID("Task_Fullfilled_Headline"),
                    delegate(EButton sender)
                    {
                        state = States.Tutorial01_120;
                    });
                state = States.Idle;
            }

            if (state == States.Tutorial01_120)
            {
                MakeMessageBox(
                    TextProvider.GetFromID("00_T_01_Camera_TaskThree_01"),
                    TextProvider.GetFromID("Task_Headline"),
                    delegate(EButton sender)
                    {
                        state = States.Tutorial01_130;
                    });
                state = States.Idle;
            }
            if (state == States.Tutorial01_130)
            {
                MakeMessageBox(
                    TextProvider.GetFromID("00_T_01_Camera_TaskThree_02"),
                    TextProvider.GetFromID("Task_Headline"),
                    delegate(EButton sender)
                    {
                        state = States.Tutorial01_140;
                    });
                state = States.Idle;
            }
            
            if (state == States.Tutorial01_140)
            {
                MakeMessageBox(
                    TextProvider.GetFromID("00_T_01_Camera_TaskThree_03"),
                    TextProvider.GetFromID("Task_Headline"),
                    delegate(EButton sender)
                    {
                        state = States.Tutorial01_150;
                    });
                state = States.Idle;
            }

            if (state == States.Tutorial01_150)
            {
                MakeTextBox(TextProvider.GetFromID("00_T_01_Camera_TaskThree_04"), TextProvider.GetFromID("Task_Headline"));
                clickables.Clear();
                // This task combines both earlier target sets: all PowerPlant children and all
                // ClickingBox children. ClickingBox_0 is still on the map and is added again
                // because the earlier click only removed it from the list.
                foreach (Entity child in Map.Instance.Children)
                {
                    if (child.Type.Name.StartsWith("PowerPlant"))
                    {
                        clickables.Add((MapObject)child);
                    }
                    if (child.Type.Name.StartsWith("ClickingBox"))
                    {
                        clickables.Add((MapObject)child);
                    }
                }
                GameMap.Instance.GameWindow.MouseDown += new EControl.MouseButtonDelegate(RemoveClickedObjectFromList);
                state = States.Tutorial01_160;
            }

            if (state == States.Tutorial01_160)
            {
                if (clickables.Count == 0)
                {
                    GameMap.Instance.GameWindow.MouseDown -= new EControl.MouseButtonDelegate(RemoveClickedObjectFromList);
                    state = States.Tutorial01_170;
                }
            }

            if (state == States.Tutorial01_170)
            {
                MakeMessageBox(
                    TextProvider.GetFromID("00_T_01_Camera_TaskFour_01"),
                    TextProvider.GetFromID("Task_Headline"),
                    delegate(EButton sender)
                    {
                        state = States.Tutorial01_180;
                    });
                state = States.Idle;
            }
            if (state == States.Tutorial01_180)
            {
                // The resource towers hidden in the constructor become visible here.
                foreach (MapObject visible in visibles)
                {
                    visible.Visible = true;
                }
                // Arrows are hidden first, then on this same tick 190 and 200 run and
                // Tutorial01_200 shows the arrow of every tower still in clickables.
                foreach (MapObject ArrowResTower in ArrowsResTower)
                {
                    ArrowResTower.Visible = false;
                }
                state = States.Tutorial01_190;
            }
            if (state == States.Tutorial01_190)
            {
                clickables.Clear();
                // Targets are every child whose type name is exactly RessourceTower, the same set
                // that the constructor hid and 180 showed.
                foreach (Entity child in Map.Instance.Children)
                {
                    if (child.Type.Name == "RessourceTower")
                    {
                        clickables.Add((MapObject)child);
                    }
                }

                MakeTextBox(TextProvider.GetFromID("00_T_01_Camera_TaskFour_02"), TextProvider.GetFromID("Task_Headline"));
                GameMap.Instance.GameWindow.MouseDown += new EControl.MouseButtonDelegate(RemoveClickedObjectFromList);
                state = States.Tutorial01_200;
            }

            // Recomputed on every tick: an arrow is visible only while some remaining clickable
            // has the same TextUserData. Example: with towers keyed A and B left, both matching
            // arrows show; after tower A is hit and removed, only B's arrow stays visible.
            if (state == States.Tutorial01_200)
            {
                string clickableKey = null, arrowKey = null;
                foreach (MapObject ArrowResTower in ArrowsResTower)
                {
                    arrowKey = ArrowResTower.TextUserData;
                    bool found = false;
                    foreach (MapObject clickable in clickables)
                    {
                        clickableKey = clickable.TextUserData;
                        if (arrowKey == clickableKey)
                        {
                            found = true;
                            break;
                        }
                    }
                    ArrowResTower.Visible = found;
                }
                // The arrow loop above has already run this tick, so when the last tower is
                // removed every arrow has just been hidden before the handler is unsubscribed.
                if (clickables.Count == 0)
                {
                    GameMap.Instance.GameWindow.MouseDown -= new EControl.MouseButtonDelegate(RemoveClickedObjectFromList);
                    state = States.Tutorial01_210;
                }
            }

            // Final step: plays the win sound and records the mission as won.
            if (state == States.Tutorial01_210)
            {
                this.PlaySound("Sounds\\MissionWon\\MissionWon.ogg");
                ChallengeResultWindow.SetCurrentMissionWon();
                // No callback is pending here, so the machine stays in Idle for the rest of the
                // map's life.
                state = States.Idle;
            }
            //__________________ Mission 1 - End ___________________________________
        }
    }
}
