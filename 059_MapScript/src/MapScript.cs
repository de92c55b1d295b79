/*
 * Runs a capture-the-flag tutorial as a state machine that advances once per map tick. The
 * constructor sets both sides' money through CutMoney, hides the player's tower and summon spells,
 * collects the fence and arrow map objects by their TextUserData, and caps building counts, then
 * hooks OnTick to the map's Tick event. OnTick tests its state blocks in source order, so a block
 * that sets the next state unconditionally lets that next block run in the same tick. Message-box
 * steps park the machine in Idle, and the box's button callback sets the state to resume from; a
 * failed capture loops back to the speed-tower step.
 */
using System.Collections.Generic;
using GameCommon;
using GameEntities;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.UISystem;
using MapSciptFunctions;
using Modules.CaptureTheFlag;
using GameSpecific;

namespace MapScript
{
    [Initializable]
    class MapScript : MapSciptFunctions.MapSciptFunctions
    {
        /// <summary>
        /// The cast values of these members (0 to 3, by declaration order) are compared with the
        /// int tower index passed to LimitBuildingsPerType, so reordering them changes which
        /// building type each limit applies to.
        /// </summary>
        enum Towers
        {
            SpellTowerA_Speed,
            SpellTowerB_Neutralize,
            SpellTowerC_Protection,
            SpellTowerD_Damage
        }

        /// <summary>
        /// Tutorial steps as OnTick handles them; Idle has no block, so the machine stays there
        /// until a message-box callback writes a new state.
        /// </summary>
        enum States
        {
            Start,
            Init,
            Tutorial04_010,
            Tutorial04_020,
            Tutorial04_030,
            Tutorial04_035,
            Tutorial04_040,
            Tutorial04_050,
            Tutorial04_060,
            Tutorial04_070,
            Tutorial04_080,
            Tutorial04_090,
            Tutorial04_100,
            Tutorial04_110,
            Tutorial04_120,
            Tutorial04_130,
            Tutorial04_140,
            Tutorial04_150,
            Tutorial04_160,

            Idle
        }

        /// <summary>
        /// Written both by OnTick and by the message-box callbacks created inside it.
        /// </summary>
        States state = States.Start;
        
        /// <summary>
        /// List of static fences
        /// </summary>
        List<MapObject> StaticFences;

        /// <summary>
        /// List of spell tutorial arrows.
        /// </summary>
        List<MapObject> Arrows;

        public MapScript()
        {
            // The player gets other amounts only at steps 040 (50) and 060 (30).
            CutMoney(AI, 0);
            CutMoney(Player, 0);

            // Of these four tower spells, only TowerSpellSpeedUp is switched on again in this
            // script, at step 070, and it is switched off at step 120.
            Player.Spells[(int)Spells.TowerSpellSpeedUp].Exists = false;
            Player.Spells[(int)Spells.TowerSpellNeutralize].Exists = false;
            Player.Spells[(int)Spells.TowerSpellProtection].Exists = false;
            Player.Spells[(int)Spells.TowerSpellDamageEmanation].Exists = false;

            // Summon_Mage_1 is switched on at step 020 and off again at step 050, once the first
            // unit has spawned.
            Player.Spells[(int)Spells.Summon_Squire_1].Exists = false;
            Player.Spells[(int)Spells.Summon_Mage_1].Exists = false;
            Player.Spells[(int)Spells.Summon_Thief_1].Exists = false;

            state = States.Start;

            // The null check comes before Contains because objects without TextUserData would
            // otherwise throw; any object whose text contains "Fence" is matched.
            StaticFences = GetObjects(delegate(MapObject staticFence)
            {
                return staticFence.TextUserData != null && staticFence.TextUserData.Contains("Fence");
            });

            foreach (MapObject staticFence in StaticFences)
            {
                // Nothing in this script shows the fence particles again.
                SetParticlesVisibility(staticFence, false);
            }

            // Arrows are later shown in groups by a digit in their TextUserData: group "1" at step
            // 040 and group "2" at step 110. Matching is by substring, so an object with text such
            // as "Arrow12" belongs to both groups.
            Arrows = GetObjects(delegate(MapObject arrow)
            {
                return arrow.TextUserData != null && arrow.TextUserData.Contains("Arrow");
            });

            foreach (MapObject arrow in Arrows)
            {
                arrow.Visible = false;
            }

            // Limits how many production buildings of each type can be built. The player may build
            // only one Speed tower (step 070 asks for it); every other type, and every type for the
            // AI, is capped at 0.
            CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType =
                delegate(int tower, bool player, ref int limit)
                {
                    if (player)
                    {
                        switch (tower)
                        {
                            case (int)Towers.SpellTowerA_Speed:
                                limit = 1;
                                break;
                            default:
                                limit = 0;
                                break;
                        }
                    }
                    else
                    {
                        switch (tower)
                        {
                            case (int)Towers.SpellTowerB_Neutralize:
                                limit = 0;
                                break;
                            default:
                                limit = 0;
                                break;
                        }
                    }
                };
            

            // The whole tutorial flow is started from this subscription; OnTick runs once per map
            // tick from here on.
            GameMap.Instance.Tick += OnTick;
        }

        void OnTick(Entity tickingGameMap)
        {
            // The machine leaves Start only once both Player and AI are non-null.
            if (state == States.Start && Player != null && AI != null)
            {
                state = States.Init;
            }

            if (state == States.Init)
            {
                // Statistics are hidden, and the mission is not marked won until step 160 calls
                // SetCurrentMissionWon without an argument.
                ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.Never);
                ChallengeResultWindow.SetCurrentMissionWon(null);

                state = States.Tutorial04_010;
            }


            if (state == States.Tutorial04_010)
            {
                // Each created Unit gets a PostCreated handler attached at creation time.
                Entities.CreateDeleteEntityDelegate SendSpawnedUnits = delegate(Entity entity)
                {
                    if (entity is Unit)
                    {
                        entity.PostCreated += delegate(Entity createdEntity, bool loaded)
                        {
                            if (createdEntity is Unit)
                            {
                            }
                        };
                    }
                };

                Entities.Instance.CreateEntity += SendSpawnedUnits;
                // Unsubscribing when the map is destroyed keeps the handler from staying on the
                // Entities instance after this map is gone.
                GameMap.Instance.Destroying += delegate(Entity entity)
                {
                    Entities.Instance.CreateEntity -= SendSpawnedUnits;
                };

                // Does nothing when a flag is grabbed.
                Flag.FlagGrabbedDelegate GoHunting = delegate
                {
                };

                Flag.FlagGrabbed += GoHunting;
                // Same cleanup for the static FlagGrabbed event, which would otherwise keep the
                // handler after the map is gone.
                GameMap.Instance.Destroying += delegate(Entity entity)
                {
                    Flag.FlagGrabbed -= GoHunting;
                };

                // Step 010 runs only once, and because the 020 block follows, the welcome box
                // opens in the same tick.
                state = States.Tutorial04_020;
            }

            // mission start, introduction with overlays done -> show mission text
            if (state == States.Tutorial04_020)
            {
                CutMoney(Player, 0);

                Player.Spells[(int)Spells.Summon_Mage_1].Exists = true;

                string text = TextProvider.GetFromID("00_T_04_Capping_Welcome");
                string headline = TextProvider.GetFromID("Welcome_Headline");

                // The callback resumes at 035, so steps 030 and 020's successors are skipped until
                // the button is pressed.
                MakeMessageBoxNoPause(text, headline, delegate(EButton sender)
                {
                    state = States.Tutorial04_035;
                });

                // Switching to Idle right after creating the box keeps the block from opening a
                // new box on every tick while this one is open.
                state = States.Idle;
            }

            if (state == States.Tutorial04_035)
            {
                string text = TextProvider.GetFromID("00_T_04_Capping_TaskOne_02");
                string headline = TextProvider.GetFromID("Task_Headline");

                MakeMessageBoxNoPause(text, headline, delegate(EButton sender)
                {
                    state = States.Tutorial04_040;
                });

                state = States.Idle;
            }


            if (state == States.Tutorial04_040)
            {
                foreach (MapObject arrow in Arrows)
                {
                    // Only arrows whose text contains "1" are shown, pointing at the first task.
                    if (arrow.TextUserData.Contains("1"))
                        arrow.Visible = true;
                }

                CutMoney(Player, 50);

                MakeTextBox(TextProvider.GetFromID("00_T_04_Capping_TaskOne_03"),
                           TextProvider.GetFromID("Task_Headline"));

                state = States.Tutorial04_050;
            }

            // Waits for exactly one spawned unit. The cast assumes it is a MagicianUnit, which
            // holds while Summon_Mage_1 is the only summon spell enabled; another unit type would
            // throw here.
            if (state == States.Tutorial04_050 && Player.SpawnedUnits.Count == 1)
            {
                ((MagicianUnit)Player.SpawnedUnits[0]).Spells[0].Exists = false;
                // Removing the unit's first spell and the summon spell keeps the count at one.
                Player.Spells[(int)Spells.Summon_Mage_1].Exists = false;

                state = States.Tutorial04_060;
            }

            // Moves on once the unit is gone (count below 1), then hides every arrow.
            if (state == States.Tutorial04_060 && Player.SpawnedUnits.Count < 1)
            {
                foreach (MapObject arrow in Arrows)
                {
                    arrow.Visible = false;
                }

                CutMoney(Player, 30);

                state = States.Tutorial04_070;
            }

            // Also the re-entry point after a failed capture from step 140, so the speed-tower
            // spell is switched on again on each attempt.
            if (state == States.Tutorial04_070)
            {
                Player.Spells[(int)Spells.TowerSpellSpeedUp].Exists = true;

                MakeTextBox(TextProvider.GetFromID("00_T_04_Capping_TaskOne_04"),
                           TextProvider.GetFromID("Task_Headline"));

                state = States.Tutorial04_080;
            }

            // Waits for exactly one spawned unit again before giving the next task.
            if (state == States.Tutorial04_080 && Player.SpawnedUnits.Count == 1)
            {
                state = States.Tutorial04_090;
            }

            if (state == States.Tutorial04_090)
            {
                MakeTextBox(TextProvider.GetFromID("00_T_04_Capping_TaskOne_05"),
                           TextProvider.GetFromID("Task_Headline"));

                state = States.Tutorial04_100;
            }

            // Moves on once the AI's flag is gone from its stand.
            if (state == States.Tutorial04_100 && !AIFlag.FlagStand.IsFlagPresent)
            {
                state = States.Tutorial04_110;
            }

            if (state == States.Tutorial04_110)
            {
                foreach (MapObject arrow in Arrows)
                {
                    // Shows the second arrow group for the flag-capture leg.
                    if (arrow.TextUserData.Contains("2"))
                        arrow.Visible = true;
                }

                string text = TextProvider.GetFromID("00_T_04_Capping_TaskOne_06");
                string headline = TextProvider.GetFromID("Task_Headline");

                MakeMessageBox(text, headline, delegate(EButton sender)
                {
                    state = States.Tutorial04_120;
                });

                state = States.Idle;
            }

            if (state == States.Tutorial04_120)
            {
                // The speed-tower spell is taken away once the flag is grabbed, so no more towers
                // can be started.
                Player.Spells[(int)Spells.TowerSpellSpeedUp].Exists = false;

                MakeTextBox(TextProvider.GetFromID("00_T_04_Capping_TaskOne_07"),
                           TextProvider.GetFromID("Task_Headline"));

                state = States.Tutorial04_130;
            }

            // player grabbed the flag, destry old spawned units
            if (state == States.Tutorial04_130)
            {
                // Checked before the failure branch, so if a cap is counted and the AI flag is
                // back in the same tick, success wins. When neither holds, the state stays at 130
                // and both are checked again next tick.
                if (PlayerFlag.FlagStand.Caps > 0)
                {
                    // Marks for deletion each AI faction object whose Intellect is an OrderableAI,
                    // clearing the attackers before moving on.
                    for (int i = 0; i < AIFactionObjects.Count; i++)
                    {
                        if (AIFactionObjects[i].Intellect is OrderableAI)
                        {
                            AIFactionObjects[i].SetShouldDelete();
                        }
                    }

                    state = States.Tutorial04_160;
                }
                else if (AIFlag.FlagStand.IsFlagPresent)
                {
                    for (int i = 0; i < AIFactionObjects.Count; i++)
                    {
                        if (AIFactionObjects[i].Intellect is OrderableAI)
                        {
                            AIFactionObjects[i].SetShouldDelete();
                        }
                    }

                    foreach (MapObject arrow in Arrows)
                    {
                        if (arrow.TextUserData.Contains("2"))
                            arrow.Visible = false;
                    }

                    state = States.Tutorial04_140;
                }
            }

            // ok, try it again
            if (state == States.Tutorial04_140)
            {
                string text = TextProvider.GetFromID("00_T_04_Capping_TaskOne_08");
                string headline = TextProvider.GetFromID("Task_Headline");

                MakeMessageBoxNoPause(text, headline, delegate(EButton sender)
                {
                    // Sending the state back to 070 starts the tower, spawn and capture steps
                    // over.
                    state = States.Tutorial04_070;
                });

                state = States.Idle;
            }

            // mission complete
            if (state == States.Tutorial04_160)
            {
                // Marks the mission as won; the state then stays Idle because no callback is left
                // to move it.
                PlaySound("Sounds\\MissionWon\\MissionWon.ogg");
                ChallengeResultWindow.SetCurrentMissionWon();

                state = States.Idle;
            }
        }
    }
}
