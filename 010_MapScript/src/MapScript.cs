/*
 * Runs a timed tower challenge on a capture-the-flag map as a state machine driven by the map's
 * tick. The constructor clears every spell slot on both sides, moves both flags and deletes their
 * stands, and sets a static building-limit hook. It then has each builder cast its first spell
 * just ahead of itself and hooks OnTick to the map tick. On each tick OnTick checks its state
 * blocks from top to bottom, so one tick can pass through several states. Message boxes park the
 * machine in Idle until their button callback sets the next state, and the run ends by leaving the
 * map or reporting a medal win.
 */
using System;
using System.Collections.Generic;
using Engine;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.MapSystem;
using Engine.UISystem;
using Engine.MathEx;
using Engine.SoundSystem;
using GameCommon;
using GameEntities;
using Modules.CaptureTheFlag;

namespace MapScript
{
    /// <summary>
    /// Holds the challenge's progress between ticks; the AI, Player, flag, timer and tower members
    /// come from the base class.
    /// </summary>
    [Initializable]
    class MapScript : MapSciptFunctions.MapSciptFunctions
    {
        /// <summary>
        /// The values match the tower index the building-limit hook receives, so each can be used
        /// as a switch case.
        /// </summary>
        enum Towers
        {
            SpellTowerA_Speed = 0,
            SpellTowerB_Neutralize = 1,
            SpellTowerC_Protection = 2,
            SpellTowerD_Damage = 3,
        }

        /// <summary>
        /// Listed in the order the challenge moves through them; Idle is the parking state while a
        /// message box waits for its button.
        /// </summary>
        enum States
        {
            Start = 0,
            Init,
            Basic07_010,
            Basic07_015,
            Basic07_020,
            Basic07_030,
            Basic07_040,
            Basic07_050,
            Basic07_060,
            Basic07_065,
            Basic07_070,
            Basic07_080,
            Basic07_090,
            Basic07_100,
            Idle,
        }

        /// <summary>
        /// Written both by OnTick and by the button and destroy callbacks, which is how events from
        /// outside the tick move the machine on.
        /// </summary>
        private States state = States.Start;

        private Vec3 playerFlagPosition = new Vec3(1000, 1000, 0);
        private Vec3 aiFlagPosition = new Vec3(-1000, -1000, 9);

        /// <summary>
        /// Both stay zero until Init finds a difficulty name it knows.
        /// </summary>
        private int towerLimit, timeLimit;
        /// <summary>
        /// An absolute simulation time (a deadline), not a duration.
        /// </summary>
        private float waitingForTowersToBeBuild;

        private string medal = "";

        /// <summary>
        /// The time limit as m:ss, built once in Init and put into the task text.
        /// </summary>
        private string timeForTextInMinutes;

        public MapScript()
        {
            //Disable AI Towers
            base.AI.Spells[0].Exists = false;
            // Slots 0 through 6 are all cleared, so neither side can cast anything until
            // Basic07_065 turns chosen slots back on.
            base.AI.Spells[1].Exists = false;
            base.AI.Spells[2].Exists = false;
            base.AI.Spells[3].Exists = false;
            base.AI.Spells[4].Exists = false;
            base.AI.Spells[5].Exists = false;
            base.AI.Spells[6].Exists = false;

            //Disable Player Towers
            base.Player.Spells[0].Exists = false;
            base.Player.Spells[1].Exists = false;
            base.Player.Spells[2].Exists = false;
            base.Player.Spells[3].Exists = false;
            base.Player.Spells[4].Exists = false;
            base.Player.Spells[5].Exists = false;
            base.Player.Spells[6].Exists = false;

            // Both flags are moved before their stands are deleted, so only the flags themselves
            // remain in place.
            base.PlayerFlag.Position = this.playerFlagPosition;
            base.AIFlag.Position = this.aiFlagPosition;

            base.PlayerFlag.FlagStand.SetShouldDelete();
            base.AIFlag.FlagStand.SetShouldDelete();

            // The limit comes back through the ref parameter; every branch, default included,
            // writes 0, so neither side may build any tower type through this hook.
            CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = delegate(int tower, bool player, ref int limit)
                {
                    if (player)
                    {
                        switch (tower)
                        {
                            case (int)Towers.SpellTowerA_Speed:
                                {
                                    limit = 0;
                                }
                                break;
                            case (int)Towers.SpellTowerD_Damage:
                                {
                                    limit = 0;
                                }
                                break;
                            case (int)Towers.SpellTowerB_Neutralize:
                                {
                                    limit = 0;
                                }
                                break;
                            case (int)Towers.SpellTowerC_Protection:
                                {
                                    limit = 0;
                                }
                                break;
                            default:
                                {
                                    limit = 0;
                                }
                                break;
                        }
                    }
                    else
                    {
                        switch (tower)
                        {
                            case (int)Towers.SpellTowerA_Speed:
                                {
                                    limit = 0;
                                }
                                break;
                            case (int)Towers.SpellTowerD_Damage:
                                {
                                    limit = 0;
                                }
                                break;
                            case (int)Towers.SpellTowerB_Neutralize:
                                {
                                    limit = 0;
                                }
                                break;
                            case (int)Towers.SpellTowerC_Protection:
                                {
                                    limit = 0;
                                }
                                break;
                            default:
                                {
                                    limit = 0;
                                }
                                break;
                        }
                    }
                };

            // Builders are gathered first, so the casts below don't run while Children is still
            // being enumerated.
            List<MagicianUnit> builders = new List<MagicianUnit>();

            foreach (Entity entity in GameMap.Instance.Children)
            {
                if (entity.Type.Name == @"Builder")
                {
                    builders.Add((MagicianUnit)entity);
                }
            }

            foreach (MagicianUnit builder in builders)
            {
                // Targets a point 1.4 grid fields along the builder's facing; with a field size of
                // 2 the target lands 2.8 units ahead of the builder.
                builder.Spells[0].SetTarget(builder.Position + 1.4f * RTSGridPathFindSystem.Instance.Type.FieldSize * builder.Rotation.GetForward());
                builder.Spells[0].Perform();
            }

            // From here on the map calls OnTick every tick.
            GameMap.Instance.Tick += new Entity.TickDelegate(OnTick);
        }

        private void OnTick(Entity tickingGameMap)
        {
            // Init waits until both sides exist, and because the blocks run in order it can begin
            // in this same tick.
            if (state == States.Start && Player != null && AI != null)
            {
                state = States.Init;
            }

            if (state == States.Init)
            {
                // The three checks are separate, so if a name matches more than one, the last
                // match wins; if none matches, both limits stay zero.
                if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains(@"Bronze"))
                {
                    medal = TextProvider.GetFromID("Bronzemedal_Won");
                    towerLimit = 3;
                    // 420 seconds for Bronze, 480 for Silver and 540 for Gold; larger tower counts
                    // come with more time.
                    timeLimit = 7 * 60;
                }
                if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains(@"Silver"))
                {
                    medal = TextProvider.GetFromID("Silvermedal_Won");
                    towerLimit = 4;
                    timeLimit = 8 * 60;
                }
                if (((GameEntities.AI)AI.Intellect).Difficulty.Name.Contains(@"Gold"))
                {
                    medal = TextProvider.GetFromID("Goldmedal_Won");
                    towerLimit = 5;
                    timeLimit = 9 * 60;
                }

                // The statistics window is shown in Stop mode whenever the map is torn down,
                // whether the challenge was won, failed or left.
                Map.Instance.Destroying += new Entity.DestroyingDelegate((Entity map) =>
                {
                    GameSpecific.ChallengeResultWindow.ShowStatistics(GameSpecific.ChallengeResultWindow.ShowStatisticsMode.Stop);
                });

                // Turns seconds into m:ss. For 420 seconds, minutes = 7 and seconds = 0, giving "7:00".
                // The zero pad turns 5 seconds into "05".
                int minutes = (int)(timeLimit / 60f);
                int seconds = (int)(timeLimit - minutes * 60f);
                timeForTextInMinutes = minutes + ":" + ((seconds < 10) ? "0" : "") + seconds;

                this.MakeTextBox(TextProvider.GetFromID("01_Basic_07_Initializing"), TextProvider.GetFromID("Initializing_Headline"));
                this.ShowTimerGUI(timeLimit);
                this.ShowNumberOfTowersGUI();

                foreach (Entity entity in Map.Instance.Children)
                {
                    // Only a power plant of the player's faction is watched; the cast assumes any
                    // entity named PowerPlant has a faction.
                    if (entity.Type.Name.StartsWith("PowerPlant") && ((GameEntities.IFactioned)entity).Faction == base.Player.Faction)
                    {
                        // Losing this building jumps straight to the failure state, no matter
                        // which state the machine is in.
                        entity.Destroying += new Entity.DestroyingDelegate((Entity powerPlant) => { state = States.Basic07_080; });
                        // Only the first matching power plant gets the handler.
                        break;
                    }
                }

                // Gives the builders' spells nine seconds of simulation time before the welcome
                // text appears.
                waitingForTowersToBeBuild = GameEntities.Simulation.TickTime + 9.0f;
                state = States.Basic07_010;
            }

            // Polled each tick until the deadline set in Init has passed.
            if (state == States.Basic07_010 && waitingForTowersToBeBuild <= GameEntities.Simulation.TickTime)
            {
                state = States.Basic07_015;
            }

            if (state == States.Basic07_015)
            {
                string text = TextProvider.GetFromID("01_Basic_07_Welcome");
                string headline = TextProvider.GetFromID("Welcome_Headline");

                this.MakeMessageBox(text, headline, delegate(EButton sender)
                {
                    state = States.Basic07_030;
                });
                // Going Idle right away keeps the box from being opened again on the next tick;
                // the callback moves the machine on later.
                state = States.Idle;
            }


            if (state == States.Basic07_030)
            {
                string text = TextProvider.GetFromID("01_Basic_07_TaskOne_02");
                string headline = TextProvider.GetFromID("Task_Headline");

                this.MakeMessageBox(text, headline, delegate(EButton sender)
                {
                    state = States.Basic07_050;
                });
                state = States.Idle;
            }

            if (state == States.Basic07_050)
            {
                // Placeholder 0 gets the tower count and placeholder 1 the m:ss time, for example
                // 3 and "7:00" on Bronze.
                string text = string.Format(TextProvider.GetFromID("01_Basic_07_TaskOne_04"), towerLimit, timeForTextInMinutes);
                string headline = TextProvider.GetFromID("Task_Headline");

                this.MakeMessageBox(text, headline, delegate(EButton sender)
                {
                    state = States.Basic07_065;
                });
                state = States.Idle;
            }

            if (state == States.Basic07_065)
            {
                base.AI.Spells[0].Exists = false;
                base.AI.Spells[1].Exists = false;
                base.AI.Spells[2].Exists = false;
                // The AI gets slots 3, 5 and 6 back, and the player gets slots 1, 4 and 6.
                base.AI.Spells[3].Exists = true;
                base.AI.Spells[4].Exists = false;
                base.AI.Spells[5].Exists = true;
                base.AI.Spells[6].Exists = true;

                base.Player.Spells[0].Exists = false;
                base.Player.Spells[1].Exists = true;
                base.Player.Spells[2].Exists = false;
                base.Player.Spells[3].Exists = false;
                base.Player.Spells[4].Exists = true;
                base.Player.Spells[5].Exists = false;
                base.Player.Spells[6].Exists = true;

                string text = string.Format(TextProvider.GetFromID("01_Basic_07_TaskOne_06"), towerLimit);
                this.MakeTextBox(text, TextProvider.GetFromID("Task_Headline"));
                // While Timer is not positive the machine stays here and repeats these steps, text
                // box included, on each tick.
                if (Timer > 0)
                {
                    state = States.Basic07_070;
                }
            }

            if (state == States.Basic07_070)
            {
                // Both checks run in the same tick; if the player is short of towers and the time
                // has also run out, the second assignment wins and the state ends at Basic07_100.
                if (PlayerTowers < towerLimit)
                {
                    state = States.Basic07_090;
                }
                if (Timer <= 0)
                {
                    this.HideTimerGUI();
                    state = States.Basic07_100;
                }
            }

            // The power-plant handler can set this state from any point, Idle included, so it
            // overrides whatever box is waiting.
            if (state == States.Basic07_080)
            {
                this.HideTimerGUI();
                this.MakeMessageBox(TextProvider.GetFromID("01_Basic_07_TaskOne_07"), TextProvider.GetFromID("Mission_Failed_Headline"), delegate(EButton sender)
                {
                    // The map is left only once the player presses the box's button.
                    GameWorld.Instance.ExitMap();
                });

                state = States.Idle;
            }

            if (state == States.Basic07_090)
            {
                this.HideTimerGUI();
                // This branch leaves the map at once, without a message box.
                GameWorld.Instance.ExitMap();
                state = States.Idle;
            }

            if (state == States.Basic07_100)
            {
                // The medal text picked in Init is the one the result window records as won.
                GameSpecific.ChallengeResultWindow.SetCurrentMissionWon(medal);
                state = States.Idle;
            }
        }
    }
}
