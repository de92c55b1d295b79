/*
 * Runs a scripted tutorial map as a state machine that is stepped once per map tick. The
 * constructor prepares two production buildings, sorts tagged map objects into four lists by
 * substrings of their TextUserData, hides them, and subscribes OnTick to GameMap.Instance.Tick.
 * OnTick tests the current state against a long chain of independent if-blocks. A block that sets
 * a state handled further down lets that next step run in the same tick. Blocks that open a
 * message box park the machine in Idle until the box's button delegate writes the next state. The
 * steps show and hide arrows and triggers, lower and raise fences, adjust credits, and end by
 * marking the mission won once the flag stand reports a flag again.
 */
namespace MapScript
{
	using System;
	using System.Collections.Generic;
	using Engine;
	using Engine.MapSystem;
	using Engine.EntitySystem;
	using Engine.UISystem;
	using Engine.Renderer;
	using Engine.MathEx;
	using GameCommon;
	using GameEntities;
	using GameSpecific;
	using MapSciptFunctions;
	using Modules.CaptureTheFlag;

	/// <summary>
	/// Map script deriving from MapSciptFunctions, whose helpers it calls: GetObjects, Move,
	/// SetParticlesVisibility, SetPhysicsModel, MakeTextBox, MakeMessageBox, CutMoney and
	/// PlaySound, as well as the Player and AI members. All progress lives in the state field and
	/// the two pair flags, and only OnTick changes them after construction.
	/// </summary>
	[Initializable]
	class MapScript : global::MapSciptFunctions.MapSciptFunctions
	{
		/// <summary>
		/// Steps of the tutorial. The numeric suffixes do not give the run order; the order is set
		/// by which state each OnTick block assigns. For example, 170 jumps to 185, 225 jumps to
		/// 300, and 305 moves on to 303. Idle is the parking state while a modal box waits for
		/// input, and Init runs once before the first tutorial step.
		/// </summary>
		enum States
		{
			Start,
			Tutorial02_010,
			Tutorial02_020,
			Tutorial02_025,
			Tutorial02_030,
			Tutorial02_040,
			Tutorial02_045,
			Tutorial02_050,
			Tutorial02_055,
			Tutorial02_060,
			Tutorial02_065,
			Tutorial02_070,
			Tutorial02_075,
			Tutorial02_080,
			Tutorial02_085,
			Tutorial02_090,
			Tutorial02_095,
			Tutorial02_100,
			Tutorial02_105,
			Tutorial02_110,
			Tutorial02_115,
			Tutorial02_120,
			Tutorial02_125,
			Tutorial02_130,
			Tutorial02_135,
			Tutorial02_140,
			Tutorial02_145,
			Tutorial02_150,
			Tutorial02_155,
			Tutorial02_160,
			Tutorial02_165,
			Tutorial02_170,
			Tutorial02_175,
			Tutorial02_180,
			Tutorial02_185,
			Tutorial02_190,
			Tutorial02_193,
			Tutorial02_195,
			Tutorial02_200,
			Tutorial02_205,
			Tutorial02_210,
			Tutorial02_215,
			Tutorial02_220,
			Tutorial02_221,
			Tutorial02_222,
			Tutorial02_223,
			Tutorial02_224,
			Tutorial02_225,
			Tutorial02_226,
			Tutorial02_226_2,
			Tutorial02_227,
			Tutorial02_228,
			Tutorial02_229,
			Tutorial02_230,
			Tutorial02_235,
			Tutorial02_240,
			Tutorial02_250,
			Tutorial02_259,
			Tutorial02_260,
			Tutorial02_265,
			Tutorial02_270,
			Tutorial02_275,
			Tutorial02_277,
			Tutorial02_280,
			Tutorial02_285,
			Tutorial02_290,
			Tutorial02_295,
			Tutorial02_297,
			Tutorial02_300,
			Tutorial02_303,
			Tutorial02_305,
			Tutorial02_307,
			Tutorial02_310,
			Tutorial02_313,
			Tutorial02_315,
			Tutorial02_320,
			Tutorial02_323,
			Tutorial02_325,
			Tutorial02_330,
			Tutorial02_335,
			Tutorial02_340,
			Tutorial02_343,
			Tutorial02_345,
			Tutorial02_350,

			Lost,
			Won,
			Idle,
			Init
		}
		/// <summary>
		/// Starts at Start, so nothing happens until Player and AI are both available on some tick.
		/// </summary>
		States state = States.Start;
		/// <summary>
		/// Holds Simulation.TickTime truncated to int when the first unit appears, so step 030 can
		/// wait about five time units from that moment.
		/// </summary>
		int timer;
		/// <summary>
		/// Filled once in the constructor by substring match on TextUserData. Later steps pick
		/// members by further tags inside that text, such as "1a" or "3b".
		/// </summary>
		List<MapObject> Arrows;
		List<MapObject> Triggers;
		List<MapObject> Fences;
		List<MapObject> StaticFences;

		/// <summary>
		/// Pair flags shared by steps 323, 330 and 340. Each flag records whether its region held
		/// exactly two units on the last tick checked. Each of those steps clears both flags before
		/// handing over, so the next step starts from false.
		/// </summary>
		bool firstRegionHasPair = false;
		bool secondRegionHasPair = false;

		/// <summary>
		/// Sets up the initial map before any tick runs. It looks up both buildings by name and
		/// casts them to MagicianUnit, so a missing or differently typed entity fails here rather
		/// than later.
		/// </summary>
		public MapScript()
		{
			MagicianUnit building1 = (MagicianUnit)Entities.Instance.GetByName("ProductionBuilding_1");
			{
				// ProductionBuilding_1 gets a credit ceiling of 0, while ProductionBuilding_0 gets
				// 45 below. Step 120 raises building 0 to 90.
				ResourceRegenerator resourceRegenerator = ResourceRegenerator.Get(building1, EntityTypes.Instance.GetByName("Credits") as ResourceType);
				resourceRegenerator.ResourceMax = 0; 
			}

			// Spell slots 0 to 6 are switched off on both buildings. Step 020 turns slot 1 back
			// on, but on Player rather than on these buildings.
			building1.Spells[0].Exists = false;
			building1.Spells[1].Exists = false;
			building1.Spells[2].Exists = false;
			building1.Spells[3].Exists = false;
			building1.Spells[4].Exists = false;
			building1.Spells[5].Exists = false;
			building1.Spells[6].Exists = false;

			MagicianUnit building0 = (MagicianUnit)Entities.Instance.GetByName("ProductionBuilding_0");
			{
				ResourceRegenerator resourceRegenerator = ResourceRegenerator.Get(building0, EntityTypes.Instance.GetByName("Credits") as ResourceType);
				resourceRegenerator.ResourceMax = 45;
			}

			building0.Spells[0].Exists = false;
			building0.Spells[1].Exists = false;
			building0.Spells[2].Exists = false;
			building0.Spells[3].Exists = false;
			building0.Spells[4].Exists = false;
			building0.Spells[5].Exists = false;
			building0.Spells[6].Exists = false;

			// Each list takes objects whose TextUserData contains the given word. The null check
			// comes first so objects without text are skipped. An object whose text holds several
			// of these words lands in more than one list.
			Arrows = GetObjects(delegate(MapObject arrow) { return arrow.TextUserData != null && arrow.TextUserData.Contains("Arrow"); });
			Triggers = GetObjects(delegate(MapObject trigger) { return trigger.TextUserData != null && trigger.TextUserData.Contains("Trigger"); });
			Fences = GetObjects(delegate(MapObject fence) { return fence.TextUserData != null && fence.TextUserData.Contains("Fence"); });
			// Objects tagged "staticFences" keep their visibility and physics; only their
			// particles are turned off.
			StaticFences = GetObjects(delegate(MapObject staticFence) { return staticFence.TextUserData != null && staticFence.TextUserData.Contains("staticFences"); });

			foreach (MapObject arrow in Arrows)
			{
				arrow.Visible = false;
			}

			foreach (MapObject trigger in Triggers)
			{
				trigger.Visible = false;
				SetParticlesVisibility(trigger, false);
			}

			// Fences start invisible, without particles and without a physics model. Init brings
			// them back visible and solid once the player exists.
			foreach (MapObject fence in Fences)
			{
				fence.Visible = false;
				SetParticlesVisibility(fence, false);
				SetPhysicsModel(fence, false);
			}

			foreach (MapObject staticFence in StaticFences)
			{
				SetParticlesVisibility(staticFence, false);
			}

			// From here on OnTick runs every map tick for the life of this object.
			GameMap.Instance.Tick += OnTick;
		}

		/// <summary>
		/// Advances the tutorial by at most a chain of steps per tick. Each block checks state and,
		/// where needed, a world condition such as region occupancy, spawned-unit count or the flag
		/// stand. Unguarded blocks run once and pass straight to the next state. Waiting blocks
		/// re-check every tick until their condition holds.
		/// </summary>
		private void OnTick(Entity tickingGameMap)
		{
			// Waits for both Player and AI to be non-null before anything touches them. Later
			// blocks dereference Player and AIFlag without checks.
			if (state == States.Start)
			{
				if (Player != null && AI != null)
				{
					state = States.Init;
				}
			}

			// Runs once. It configures the result window, which gets null for the current mission,
			// then makes every listed fence visible and solid before the first message.
			if (state == States.Init)
			{
				ChallengeResultWindow.ShowStatistics(ChallengeResultWindow.ShowStatisticsMode.ShowNone);
				ChallengeResultWindow.SetCurrentMissionWon(null);

				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("Fence"))
					{
						fence.Visible = true;
						SetPhysicsModel(fence, true);
					}
				}

				state = States.Tutorial02_010;
			}

			// Clears fence particles and opens the welcome box. Setting Idle right after the call
			// stops this block from reopening the box on the next tick. The delegate's assignment
			// of Tutorial02_020 only happens when the box's button is pressed.
			if (state == States.Tutorial02_010)
			{
				foreach (MapObject fence in Fences)
				{
					SetParticlesVisibility(fence, false);
				}

				string welcome = TextProvider.GetFromID("00_T_02_Movement_Welcome");
				string headline = TextProvider.GetFromID("Welcome_Headline");
				MakeMessageBox(welcome, headline, delegate(EButton sender) { state = States.Tutorial02_020; });
				state = States.Idle;
			}

			// Of spell slots 0 to 6 on the player, only slot 1 is set to exist, which limits what
			// the player can cast at this point.
			if (state == States.Tutorial02_020)
			{
				Player.Spells[0].Exists = false;
				Player.Spells[1].Exists = true;
				Player.Spells[2].Exists = false;
				Player.Spells[3].Exists = false;
				Player.Spells[4].Exists = false;
				Player.Spells[5].Exists = false;
				Player.Spells[6].Exists = false;

				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskOne_01"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_025;
			}

			// Moves on when the player's spawned-unit list holds exactly one entry. A count of two
			// on the first check would leave the script waiting here.
			if (state == States.Tutorial02_025 && Player.SpawnedUnits.Count == 1)
			{
				timer = (int)Simulation.TickTime;
				state = States.Tutorial02_030;
			}

			// The int timer with a strict less-than gives a short delay. If TickTime was 12.7 at
			// the spawn, timer is 12 and the box appears once TickTime passes 17, so about 4.3
			// units later.
			if (state == States.Tutorial02_030 && timer + 5 < Simulation.TickTime)
			{
				string gotOne = TextProvider.GetFromID("00_T_02_Movement_TaskOne_02");
				string headline = TextProvider.GetFromID("Task_Headline");
				MakeMessageBox(gotOne, headline, delegate(EButton sender) { state = States.Tutorial02_040; });
				state = States.Idle;
			}

			if (state == States.Tutorial02_040)
			{
				string newTask = TextProvider.GetFromID("00_T_02_Movement_TaskOne_03");
				string headline = TextProvider.GetFromID("Task_Headline");
				// Uses the NoPause variant of the box, but still parks in Idle until its button
				// delegate sets Tutorial02_045.
				MakeMessageBoxNoPause(newTask, headline, delegate(EButton sender) { state = States.Tutorial02_045; });
				state = States.Idle;
			}

			// Opens the "0a" fences with the shared opening sequence. Particles go on, physics
			// goes off so units can pass, and the fence is moved by -0.05 on Z. The callback
			// handed to Move turns the moved fence's particles off again.
			if (state == States.Tutorial02_045)
			{
				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("0a"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, false);
						Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });
					}
				}

				// Shows the "1a" arrows to point at the first goal. Step 095 hides them again.
				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData != null && arrow.TextUserData.Contains("1a"))
					{
						arrow.Visible = true;
					}
				}

				state = States.Tutorial02_050;
			}

			if (state == States.Tutorial02_050)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskOne_04"), TextProvider.GetFromID("Task_Headline"));

				foreach (MapObject trigger in Triggers)
				{
					if (trigger.TextUserData != null && trigger.TextUserData.Contains("1a"))
					{
						trigger.Visible = true;
					}
				}

				state = States.Tutorial02_055;
			}

			// Counts Unit instances in Region_1. The block moves on as soon as the first one is
			// counted, so any single unit in the region is enough.
			if (state == States.Tutorial02_055)
			{
				int counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_1")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;

						if (counter == 1)
						{
							state = States.Tutorial02_060;
						}
					}
				}
			}

			if (state == States.Tutorial02_060)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskOne_05"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_065;
			}

			// Any Unit in Region_2 lights the "1a" trigger particles and advances. The assignment
			// inside the loop repeats harmlessly for each further unit.
			if (state == States.Tutorial02_065)
			{
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_2")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData != null && trigger.TextUserData.Contains("1a"))
							{
								SetParticlesVisibility(trigger, true);
							}
						}

						state = States.Tutorial02_070;
					}
				}
			}

			if (state == States.Tutorial02_070)
			{
				string message = TextProvider.GetFromID("00_T_02_Movement_TaskOne_06");
				string headline = TextProvider.GetFromID("Task_Headline");
				MakeMessageBox(message, headline, delegate(EButton sender) { state = States.Tutorial02_080; });
				state = States.Idle;

			}

			// Opens the "1a" fences with the same lower-and-disable sequence, then shows the next
			// task text without pausing.
			if (state == States.Tutorial02_080)
			{
				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("1a"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, false);
						Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });
					}
				}

				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskOne_07"), TextProvider.GetFromID("Task_Headline"));
				state = States.Tutorial02_085;
			}

			// Waits for any Unit inside Region_18.
			if (state == States.Tutorial02_085)
			{
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_18")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						state = States.Tutorial02_090;
					}
				}
			}

			if (state == States.Tutorial02_090)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskOne_08"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_095;
			}

			// Continues only once the flag stand reports no flag present. It then hides the "1a"
			// triggers and arrows and shows the "1b" arrows.
			if (state == States.Tutorial02_095 && !AIFlag.FlagStand.IsFlagPresent)
			{
				foreach (MapObject trigger in Triggers)
				{
					if (trigger.TextUserData != null && trigger.TextUserData.Contains("1a"))
					{
						trigger.Visible = false;
					}
				}

				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData != null && arrow.TextUserData.Contains("1a"))
					{
						arrow.Visible = false;
					}

					if (arrow.TextUserData != null && arrow.TextUserData.Contains("1b"))
					{
						arrow.Visible = true;
					}
				}

				state = States.Tutorial02_100;
			}

			if (state == States.Tutorial02_100)
			{
				string message = TextProvider.GetFromID("00_T_02_Movement_TaskOne_09");
				string headline = TextProvider.GetFromID("Task_Headline");
				MakeMessageBox(message, headline, delegate(EButton sender) { state = States.Tutorial02_110; });
				state = States.Idle;
			}

			if (state == States.Tutorial02_110)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskOne_10"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_115;
			}

			// Waits until the flag stand reports a flag again, then closes fences. Every fence
			// whose tag contains the character "1" is matched, so "1a" and any other tag with a 1
			// are included. Closing reverses the opening sequence: the fence is made visible,
			// physics is turned back on, and it is moved up by 0.05 on Z.
			if (state == States.Tutorial02_115 && AIFlag.FlagStand.IsFlagPresent)
			{
				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("1"))
					{
						fence.Visible = true;
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, true);
						Move(fence, 0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });
					}
				}

				state = States.Tutorial02_120;
			}

			// After the first task the text box uses the fulfilled headline. ProductionBuilding_0
			// gets both its credit ceiling and its current credits set to 90, so the next units
			// can be produced at once.
			if (state == States.Tutorial02_120)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskOne_11"), TextProvider.GetFromID("Task_Fullfilled_Headline"));

                MagicianUnit building0 = (MagicianUnit)Entities.Instance.GetByName("ProductionBuilding_0");
				{
					ResourceRegenerator resourceRegenerator = ResourceRegenerator.Get(building0, EntityTypes.Instance.GetByName("Credits") as ResourceType);
					resourceRegenerator.ResourceMax = 90;
					resourceRegenerator.Resource = 90;
				}

				state = States.Tutorial02_125;
			}

			// Waits for exactly two spawned units.
			if (state == States.Tutorial02_125 && Player.SpawnedUnits.Count == 2)
			{
				state = States.Tutorial02_130;
			}

			// Shows only the "2a" triggers, with particles off, and hides the other triggers. The
			// arrows get the same treatment, with "2a" on and all others off. These trigger loops
			// read TextUserData without a null check, unlike the arrow loop.
			if (state == States.Tutorial02_130)
			{
                foreach (MapObject trigger in Triggers)
                {
                    if (trigger.TextUserData.Contains("2a"))
                    {
                        trigger.Visible = true;
                        SetParticlesVisibility(trigger, false);
                    }
                    else
                    {
                        trigger.Visible = false;
                        SetParticlesVisibility(trigger, false);
                    }
                }

				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData != null && arrow.TextUserData.Contains("2a"))
					{
						arrow.Visible = true;
					}
					else
					{
						arrow.Visible = false;
					}
				}

				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskTwo_01"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_135;
			}

			// Nested scan: the state changes when at least one Unit is in Region_11 and at least
			// one Unit is in Region_22 on the same tick.
			if (state == States.Tutorial02_135)
			{
				foreach (MapObject firstUnit in ((Region)Entities.Instance.GetByName("Region_11")).ObjectsInRegion)
				{
					if (firstUnit is Unit)
					{
						foreach (MapObject secondUnit in ((Region)Entities.Instance.GetByName("Region_22")).ObjectsInRegion)
						{
							if (secondUnit is Unit)
							{
								state = States.Tutorial02_140;
							}
						}
					}
				}
			}

			// Lights the "2a" triggers and hides the other triggers. It opens the "0b" fences,
			// then waits on a non-pausing box for Tutorial02_145.
			if (state == States.Tutorial02_140)
			{
				foreach (MapObject trigger in Triggers)
				{
					if (trigger.TextUserData.Contains("2a"))
					{
						SetParticlesVisibility(trigger, true);
					}
                    else
                    {
                        trigger.Visible = false;
                        SetParticlesVisibility(trigger, false);
                    }
				}

				foreach(MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("0b"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, false);
						Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });
					}
				}

				string message = TextProvider.GetFromID("00_T_02_Movement_TaskTwo_02");
				string headline = TextProvider.GetFromID("Task_Headline");
				MakeMessageBoxNoPause(message, headline, delegate(EButton sender) { state = States.Tutorial02_145; });
				state = States.Idle;
			}

			// Switches the arrows to "2b" only and opens the "0c" fences for the next leg.
			if (state == States.Tutorial02_145)
			{
				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData != null && arrow.TextUserData.Contains("2b"))
					{
						arrow.Visible = true;
					}
					else
					{
						arrow.Visible = false;
					}
				}

				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("0c"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, false);
						Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });
					}
				}

				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskTwo_03"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_150;
			}

			// Shows the "2b" triggers, with particles still off, so step 155 can light them.
			if (state == States.Tutorial02_150)
			{
				foreach (MapObject trigger in Triggers)
				{
					if (trigger.TextUserData.Contains("2b"))
					{
						trigger.Visible = true;
						SetParticlesVisibility(trigger, false);
					}
				}

				state = States.Tutorial02_155;
			}

			// When the second Unit in Region_3 is counted, the "2b" triggers light and every
			// spawned unit of the player is marked for deletion. Units are removed through
			// SetShouldDelete, not right away.
			if (state == States.Tutorial02_155)
			{
				int counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_3")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;
						if (counter == 2)
						{
							foreach (MapObject trigger in Triggers)
							{
								if (trigger.TextUserData.Contains("2b"))
								{
									SetParticlesVisibility(trigger, true);
								}
							}

                            for (int i = 0; i < Player.SpawnedUnits.Count; i++)
                            {
                                Player.SpawnedUnits[i].SetShouldDelete();
                            }
						}
					}
				}

                // Checked on every tick in this state, whatever the region scan found. The step
                // completes once the spawned-unit list is empty, then CutMoney is called for the
                // player with 90 before moving on.
                if (Player.SpawnedUnits.Count == 0)
                {
                    CutMoney(Player, 90);
			        state = States.Tutorial02_160;
                }
			}

			// Closes the "0b" fences again and shows only triggers tagged with both "3" and
			// "erst". It also hides every arrow whose tag contains "2".
			if (state == States.Tutorial02_160)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskThree_01"), TextProvider.GetFromID("Task_Headline"));

				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("0b"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, true);
						Move(fence, 0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });
					}
				}

				foreach (MapObject trigger in Triggers)
				{
					if (trigger.TextUserData.Contains("3") && trigger.TextUserData.Contains("erst"))
					{
						trigger.Visible = true;
					}
					else
					{
						trigger.Visible = false;
					}
				}

				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData.Contains("2"))
					{
						arrow.Visible = false;
					}
				}

				state = States.Tutorial02_165;
			}

			// Waits for exactly two spawned units, then raises the "0c" fences behind them.
			if (state == States.Tutorial02_165 && Player.SpawnedUnits.Count == 2)
			{
				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("0c"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, true);
						Move(fence, 0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });
					}
				}

				state = States.Tutorial02_170;
			}

			// Hides the "2b" triggers and shows the "3b" arrows. It then skips directly to
			// Tutorial02_185.
			if (state == States.Tutorial02_170)
			{
				foreach (MapObject trigger in Triggers)
				{
					if (trigger.TextUserData.Contains("2b"))
					{
						trigger.Visible = false;
					}

				}

				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData.Contains("3b"))
					{
						arrow.Visible = true;
					}
				}

				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskThree_02"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_185;
			}

			// Needs two Units in Region_6. The check is made while counting, so three or more
			// units also pass. Only triggers whose tag contains "(erst)" with the brackets get
			// their particles turned on, which is a narrower match than the "erst" used in step
			// 160.
			if (state == States.Tutorial02_185)
			{
				int counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_6")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;

						if (counter == 2)
						{
							foreach (MapObject trigger in Triggers)
							{
								if (trigger.TextUserData.Contains("(erst)"))
								{
									SetParticlesVisibility(trigger, true);
								}
							}

							state = States.Tutorial02_190;
						}
					}
				}
			}

			// Reveals the "3" plus "zweit" triggers and calls CutMoney for the player with 180
			// before the next task text.
			if (state == States.Tutorial02_190)
			{
				foreach (MapObject trigger in Triggers)
				{
					if (trigger.TextUserData.Contains("3") && trigger.TextUserData.Contains("zweit"))
					{
						trigger.Visible = true;
					}
				}

				CutMoney(Player, 180);

				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskThree_03"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_193;
			}

			// Waits until exactly four units are spawned.
			if (state == States.Tutorial02_193 && Player.SpawnedUnits.Count == 4)
			{
				state = States.Tutorial02_195;
			}

			// Swaps the "3b" arrows for the "3c" arrows, then parks in Idle on a pausing box until
			// Tutorial02_200.
			if (state == States.Tutorial02_195)
			{
				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData.Contains("3b"))
					{
						arrow.Visible = false;
					}

					if (arrow.TextUserData.Contains("3c"))
					{
						arrow.Visible = true;
					}
				}

				string newTask03 = TextProvider.GetFromID("00_T_02_Movement_TaskThree_04");
				string headline = TextProvider.GetFromID("Task_Headline");
				MakeMessageBox(newTask03, headline, delegate(EButton sender) { state = States.Tutorial02_200; });
				state = States.Idle;
			}

			if (state == States.Tutorial02_200)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskThree_05"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_205;
			}

			// Two Units counted in Region_14 light the "(zweit)" triggers and reveal the "dritt"
			// and "viert" triggers for the next pair of regions.
			if (state == States.Tutorial02_205)
			{
				int counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_14")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;

						if (counter == 2)
						{
							foreach (MapObject trigger in Triggers)
							{
								if (trigger.TextUserData.Contains("(zweit)"))
								{
									SetParticlesVisibility(trigger, true);
								}

								if (trigger.TextUserData.Contains("3") && trigger.TextUserData.Contains("dritt"))
								{
									trigger.Visible = true;
								}

								if (trigger.TextUserData.Contains("3") && trigger.TextUserData.Contains("viert"))
								{
									trigger.Visible = true;
								}
							}

							state = States.Tutorial02_210;
						}
					}
				}
			}

			// Opens the "3a" fences and goes directly to Tutorial02_220.
			if (state == States.Tutorial02_210)
			{
				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("3a"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, false);
						Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });
					}
				}

				state = States.Tutorial02_220;
			}

			if (state == States.Tutorial02_220)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskThree_06"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_221;
			}

			// Replaces the "3c" arrows with the "3d" arrows in one pass.
			if (state == States.Tutorial02_221)
			{
				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData.Contains("3d"))
					{
						arrow.Visible = true;
					}

					if (arrow.TextUserData.Contains("3c"))
					{
						arrow.Visible = false;
					}
				}

				state = States.Tutorial02_222;
			}

			// The two flags are locals and are recomputed every tick. Both regions must hold two
			// or more Units on the same tick for the step to finish. Region_15 drives the
			// "(viert)" triggers, and Region_4 drives the "(dritt)" triggers. Each flag is set
			// only if a matching trigger exists, so missing tags keep the step waiting.
			if (state == States.Tutorial02_222)
			{
				bool both3 = false;
				bool both4 = false;

				int counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_15")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;

						if (counter == 2)
						{
							foreach (MapObject trigger in Triggers)
							{
								if (trigger.TextUserData.Contains("(viert)"))
								{
									SetParticlesVisibility(trigger, true);
									both4 = true;
								}
							}
						}
					}
				}

				// Resets the counter so Region_4 is counted from zero, separate from Region_15.
				counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_4")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;

						if (counter == 2)
						{
							foreach (MapObject trigger in Triggers)
							{
								if (trigger.TextUserData.Contains("(dritt)"))
								{
									SetParticlesVisibility(trigger, true);
									both3 = true;
								}
							}
						}
					}
				}

				// Both pairs in place: reveals the "fuenft" and "sechst" triggers for step 224.
				if (both3 && both4)
				{
					foreach (MapObject trigger in Triggers)
					{
						if (trigger.TextUserData.Contains("3") && trigger.TextUserData.Contains("fuenft"))
						{
							trigger.Visible = true;
						}

						if (trigger.TextUserData.Contains("3") && trigger.TextUserData.Contains("sechst"))
						{
							trigger.Visible = true;
						}
					}

					state = States.Tutorial02_223;
				}
			}

			// Opens the "3b" fences and swaps the "3d" arrows for the "3e" arrows.
			if (state == States.Tutorial02_223)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskThree_07"), TextProvider.GetFromID("Task_Headline"));

				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("3b"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, false);
						Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });
					}
				}

				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData.Contains("3d"))
					{
						arrow.Visible = false;
					}

					if (arrow.TextUserData.Contains("3e"))
					{
						arrow.Visible = true;
					}
				}

				state = States.Tutorial02_224;
			}

			// Same two-region check as step 222: Region_16 lights the "(sechst)" triggers and
			// Region_5 lights the "(fuenft)" triggers. Both must succeed in one tick.
			if (state == States.Tutorial02_224)
			{
				bool both5 = false;
				bool both6 = false;

				int counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_16")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;

						if (counter == 2)
						{
							foreach (MapObject trigger in Triggers)
							{
								if (trigger.TextUserData.Contains("(sechst)"))
								{
									SetParticlesVisibility(trigger, true);
									both6 = true;
								}
							}
						}
					}
				}

				counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_5")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;

						if (counter == 2)
						{
							foreach (MapObject trigger in Triggers)
							{
								if (trigger.TextUserData.Contains("(fuenft)"))
								{
									SetParticlesVisibility(trigger, true);
									both5 = true;
								}
							}
						}
					}
				}

				if (both5 && both6)
				{
					state = States.Tutorial02_225;
				}
			}

			// Opens the "3c" fences, hides the "3e" arrows, and jumps to Tutorial02_300.
			if (state == States.Tutorial02_225)
			{
				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("3c"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, false);
						Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });
					}
				}

				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData.Contains("3e"))
					{
						arrow.Visible = false;
					}
				}

				state = States.Tutorial02_300;
			}

			// Shows only the "4d" arrows and hides every other arrow.
			if (state == States.Tutorial02_300)
			{
				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData.Contains("4d"))
					{
						arrow.Visible = true;
					}
					else
					{
						arrow.Visible = false;
					}
				}

				state = States.Tutorial02_305;
			}

			if (state == States.Tutorial02_305)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskFour_04"), TextProvider.GetFromID("Task_Headline"));

				// Hands over to 303, whose block comes later in this method. So 303's flag check
				// can already run in this same tick.
				state = States.Tutorial02_303;
			}

			// Waits for the flag to be gone from the stand, then raises the "3b" fences again. The
			// state changes inside the loop, so with no "3b" fence in the list the script stays
			// here.
			if (state == States.Tutorial02_303 && !AIFlag.FlagStand.IsFlagPresent)
			{
				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("3b"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, true);
						Move(fence, 0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });

						state = States.Tutorial02_307;
					}

				}
			}

			// Shows only the "3z" triggers and swaps the "4d" arrows for the "3f" arrows.
			if (state == States.Tutorial02_307)
			{
				foreach (MapObject trigger in Triggers)
				{
					if (trigger.TextUserData.Contains("3z"))
					{
						trigger.Visible = true;
					}
					else
					{
						trigger.Visible = false;
					}
				}

				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData.Contains("4d"))
					{
						arrow.Visible = false;
					}

					if (arrow.TextUserData.Contains("3f"))
					{
						arrow.Visible = true;
					}
				}

				state = States.Tutorial02_310;
			}

			if (state == States.Tutorial02_310)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskFour_05"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_313;
			}

			// Needs four Units in Region_17, checked while counting. At that point, triggers
			// tagged "4" and "xxx" become visible without particles and all others are hidden. The
			// step only advances if at least one trigger carries both tags.
			if (state == States.Tutorial02_313)
			{
				int counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_17")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;

						if (counter == 4)
						{
							foreach (MapObject trigger in Triggers)
							{
								if (trigger.TextUserData.Contains("4") && trigger.TextUserData.Contains("xxx"))
								{
									trigger.Visible = true;
									SetParticlesVisibility(trigger, false);

									state = States.Tutorial02_320;
								}
								else
								{
									trigger.Visible = false;
									SetParticlesVisibility(trigger, false);
								}
							}
						}
					}
				}
			}

			// Shows only the "4e" arrows with the next task text.
			if (state == States.Tutorial02_320)
			{
				foreach (MapObject arrow in Arrows)
				{
					if (arrow.TextUserData.Contains("4e"))
					{
						arrow.Visible = true;
					}
					else
					{
						arrow.Visible = false;
					}
				}

				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskFour_06"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_323;
			}

			// Unlike the earlier region checks, this counts every Unit in Region_7 before
			// comparing. The result must be exactly two, so a third unit entering clears the pair.
			if (state == States.Tutorial02_323)
			{
				int counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_7")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;
					}
				}
				// The flag gives hysteresis. The "(r7)" particles turn on once when the count
				// becomes two and off once when it leaves two, rather than being set on every
				// tick. For example, counts of 2, 2, 1 over three ticks give on, no change, off.
				if (counter == 2)
				{
					if (!firstRegionHasPair)
					{
						firstRegionHasPair = true;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r7)"))
							{
								SetParticlesVisibility(trigger, true);
							}
						}
					}
				}
				else
				{
					if (firstRegionHasPair)
					{
						firstRegionHasPair = false;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r7)"))
							{
								SetParticlesVisibility(trigger, false);
							}
						}
					}
				}

				// Region_8 feeds secondRegionHasPair and the "(r8)" triggers using the same
				// exact-two rule.
				counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_8")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;
					}
				}
				if (counter == 2)
				{
					if (!secondRegionHasPair)
					{
						secondRegionHasPair = true;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r8)"))
							{
								SetParticlesVisibility(trigger, true);
							}
						}
					}
				}
				else
				{
					if (secondRegionHasPair)
					{
						secondRegionHasPair = false;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r8)"))
							{
								SetParticlesVisibility(trigger, false);
							}
						}
					}
				}

				// Both regions held exactly two units on this tick. The flags are cleared for
				// reuse by step 330. Only the "4" plus "yyy" triggers and the "4f" arrows stay
				// shown.
				if (firstRegionHasPair && secondRegionHasPair)
				{
					firstRegionHasPair = false;
					secondRegionHasPair = false;
					foreach (MapObject trigger in Triggers)
					{
						if (trigger.TextUserData.Contains("4") && trigger.TextUserData.Contains("yyy"))
						{
							trigger.Visible = true;
							SetParticlesVisibility(trigger, false);
						}
						else
						{
							trigger.Visible = false;
							SetParticlesVisibility(trigger, false);
						}
					}
					foreach (MapObject arrow in Arrows)
					{
						if (arrow.TextUserData.Contains("4f"))
						{
							arrow.Visible = true;
						}
						else
						{
							arrow.Visible = false;
						}
					}
					state = States.Tutorial02_325;
				}
			}

			// Opens the "4a" fences. The state is set per matching fence, so the step waits if no
			// "4a" fence exists.
			if (state == States.Tutorial02_325)
			{
				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("4a"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, false);
						Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });

						state = States.Tutorial02_330;
					}
				}
			}

			// Repeats the exact-two pair check with Region_9 and the "(r9)" triggers for the first
			// flag, and Region_10 and the "(r10)" triggers for the second. It relies on step 323
			// having left both flags false.
			if (state == States.Tutorial02_330)
			{
				int counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_9")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;
					}
				}
				if (counter == 2)
				{
					if (!firstRegionHasPair)
					{
						firstRegionHasPair = true;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r9)"))
							{
								SetParticlesVisibility(trigger, true);
							}
						}
					}
				}
				else
				{
					if (firstRegionHasPair)
					{
						firstRegionHasPair = false;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r9)"))
							{
								SetParticlesVisibility(trigger, false);
							}
						}
					}
				}

				counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_10")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;
					}
				}
				if (counter == 2)
				{
					if (!secondRegionHasPair)
					{
						secondRegionHasPair = true;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r10)"))
							{
								SetParticlesVisibility(trigger, true);
							}
						}
					}
				}
				else
				{
					if (secondRegionHasPair)
					{
						secondRegionHasPair = false;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r10)"))
							{
								SetParticlesVisibility(trigger, false);
							}
						}
					}
				}

				// On success, only the "4" plus "zzz" triggers and the "4g" arrows remain. The
				// flags are reset afterwards for step 340.
				if (firstRegionHasPair && secondRegionHasPair)
				{
					foreach (MapObject trigger in Triggers)
					{
						if (trigger.TextUserData.Contains("4") && trigger.TextUserData.Contains("zzz"))
						{
							trigger.Visible = true;
							SetParticlesVisibility(trigger, false);
						}
						else
						{
							trigger.Visible = false;
							SetParticlesVisibility(trigger, false);
						}
					}
					foreach (MapObject arrow in Arrows)
					{
						if (arrow.TextUserData.Contains("4g"))
						{
							arrow.Visible = true;
						}
						else
						{
							arrow.Visible = false;
						}
					}
					firstRegionHasPair = false;
					secondRegionHasPair = false;
					state = States.Tutorial02_335;
				}
			}

			// Opens the "4b" fences and advances only when at least one exists.
			if (state == States.Tutorial02_335)
			{
				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("4b"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, false);
						Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });

						state = States.Tutorial02_340;
					}
				}
			}

			// Last pair check. Region_13 drives the first flag and the "(r13)" triggers; Region_12
			// drives the second flag and the "(r12)" triggers. On success only the "4h" arrows
			// stay visible.
			if (state == States.Tutorial02_340)
			{
				int counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_13")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;
					}
				}
				if (counter == 2)
				{
					if (!firstRegionHasPair)
					{
						firstRegionHasPair = true;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r13)"))
							{
								SetParticlesVisibility(trigger, true);
							}
						}
					}
				}
				else
				{
					if (firstRegionHasPair)
					{
						firstRegionHasPair = false;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r13)"))
							{
								SetParticlesVisibility(trigger, false);
							}
						}
					}
				}

				counter = 0;
				foreach (MapObject unit in ((Region)Entities.Instance.GetByName("Region_12")).ObjectsInRegion)
				{
					if (unit is Unit)
					{
						counter++;
					}
				}
				if (counter == 2)
				{
					if (!secondRegionHasPair)
					{
						secondRegionHasPair = true;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r12)"))
							{
								SetParticlesVisibility(trigger, true);
							}
						}
					}
				}
				else
				{
					if (secondRegionHasPair)
					{
						secondRegionHasPair = false;
						foreach (MapObject trigger in Triggers)
						{
							if (trigger.TextUserData.Contains("(r12)"))
							{
								SetParticlesVisibility(trigger, false);
							}
						}
					}
				}

				if (firstRegionHasPair && secondRegionHasPair)
				{
					foreach (MapObject arrow in Arrows)
					{
						if (arrow.TextUserData.Contains("4h"))
						{
							arrow.Visible = true;
						}
						else
						{
							arrow.Visible = false;
						}
					}
					firstRegionHasPair = false;
					secondRegionHasPair = false;
					// Goes on to 343, which shows the last task's text, then 345 opens the "4c" fence.
					state = States.Tutorial02_343;
				}
			}

			if (state == States.Tutorial02_343)
			{
				MakeTextBox(TextProvider.GetFromID("00_T_02_Movement_TaskFour_07"), TextProvider.GetFromID("Task_Headline"));

				state = States.Tutorial02_345;
			}

			// The state changes inside the loop, so without a "4c" fence the script stays in this
			// step.
			if (state == States.Tutorial02_345)
			{
				foreach (MapObject fence in Fences)
				{
					if (fence.TextUserData != null && fence.TextUserData.Contains("4c"))
					{
						SetParticlesVisibility(fence, true);
						SetPhysicsModel(fence, false);
						Move(fence, -0.05f * Vec3.ZAxis, delegate(MapObject movedFence) { SetParticlesVisibility(movedFence, false); });

						state = States.Tutorial02_350;
					}
				}
			}

			// Final condition: the flag stand reports a flag present again.
			if (state == States.Tutorial02_350 && AIFlag.FlagStand.IsFlagPresent)
			{
				state = States.Won;
			}

			// Runs once. It plays the win sound and calls SetCurrentMissionWon with no argument,
			// in contrast to the null passed during Init. It then parks in Idle, which no block
			// leaves.
			if (state == States.Won)
			{
				PlaySound("Sounds\\MissionWon\\MissionWon.ogg");
				ChallengeResultWindow.SetCurrentMissionWon();
				state = States.Idle;
			}
		}
	}
}
