/*
 * Runs a scripted tutorial mission as a state machine that advances on every tick of the game map.
 * The constructor hides four groups of towers found by type name, switches off the player's first
 * seven spells and hooks OnTick. OnTick tests the state blocks in declaration order, so a block
 * that moves to a later state lets that state run in the same tick, while a move back waits for
 * the next tick. Message boxes park the machine in Idle until their button sets the next state.
 * Click tasks fill the shared clickables list and subscribe RemoveClickedObjectFromList to
 * mouse-down; each task ends when the list empties, a timer runs out, or a flag capture is
 * counted.
 */
using System;
using System.Collections.Generic;
using GameCommon;
using GameEntities;
using GameSpecific;
using MapSciptFunctions;
using Modules.CaptureTheFlag;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.PhysicsSystem;
using Engine.Renderer;
using Engine.UISystem;


namespace MapScript
{
	[Initializable]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		/// <summary>
		/// Steps in the order OnTick tests them; Idle matches no block, so the machine does nothing
		/// until a message box button assigns a real step.
		/// </summary>
		enum States
		{
			Start,
			Init,
			Basic01_010, Basic01_020, Basic01_023, Basic01_030, Basic01_040, Basic01_050,
			Basic01_060, Basic01_070, Basic01_080, Basic01_090, Basic01_100,
			Basic01_110, Basic01_120, Basic01_130, Basic01_140, Basic01_150, Basic01_160,
			Basic01_170, Basic01_180, Basic01_190, Basic01_200, Basic01_210, Basic01_220,
			Basic01_230, Basic01_240, Basic01_250, Basic01_260,

			Idle
		}

		/// <summary>
		/// Start moves to Init only once both Player and AI exist, so no step reads the AI's
		/// difficulty before it is there.
		/// </summary>
		private States state = States.Start;
		/// <summary>
		/// Objects still to be clicked in the current task; RemoveClickedObjectFromList shrinks it,
		/// and an empty list means the task is done.
		/// </summary>
		private List<MapObject> clickables = new List<MapObject>();
		private List<MapObject> resourceTowers = new List<MapObject>();
		private List<MapObject> speedTowers = new List<MapObject>();
		private List<MapObject> protectionTowers = new List<MapObject>();
		private List<MapObject> damageTowers = new List<MapObject>();
		/// <summary>
		/// Highest capture count seen on any flag stand, so only a capture above it counts as a new
		/// one.
		/// </summary>
		private int caps = 0;
		/// <summary>
		/// Set by the creation handler armed in Basic01_190; stays null until an entity of type
		/// Hunter appears.
		/// </summary>
		private MapObject hunter;
		/// <summary>
		/// PigStand_0's position moved 2 units along X, recomputed on every creation event the
		/// handler sees.
		/// </summary>
		private Vec3 playerPigStand;
		private string medal = "";
		private int timeLimitTask1;
		private int timeLimitTask2;
		/// <summary>
		/// Gold sets both flags, so silver alone decides the protection towers and gold the damage
		/// towers.
		/// </summary>
		private bool silver = false;
		private bool gold = false;


		/// <summary>
		/// Mouse-down handler for any button: casts a ray from the default camera through the mouse
		/// position and removes the hit object if it is still clickable.
		/// </summary>
		void RemoveClickedObjectFromList(EControl sender, EMouseButtons button)
		{
			if (Simulation.Running) {
				Ray ray = RendererWorld.Instance.DefaultCamera.GetCameraToViewportRay(EngineApp.Instance.MousePosition);
				// A NaN direction means no usable ray for this mouse position, so the click is
				// ignored.
				if (!float.IsNaN(ray.Direction.X)) {
					RayCastResult result = PhysicsWorld.Instance.RayCast(ray, 6);
					if (result.Shape != null && clickables.Contains(MapSystemWorld.GetMapObjectByBody(result.Shape.Body))) {
						// Objects whose name contains Tower are hidden as they are clicked;
						// others, such as buildings or the hunter, stay visible and only leave the
						// list.
						if (MapSystemWorld.GetMapObjectByBody(result.Shape.Body).Name.Contains("Tower")) {
							MapSystemWorld.GetMapObjectByBody(result.Shape.Body).Visible = false;
						}
						clickables.Remove(MapSystemWorld.GetMapObjectByBody(result.Shape.Body));
						PlaySound(GameMap.Instance.GetVirtualFileDirectory() + @"\Test.ogg");
					}
				}
			}
		}

		/// <summary>
		/// Hides every tower of the four types up front; later steps show them again only when
		/// their task starts.
		/// </summary>
		public MapScript()
		{
			CutMoney(AI, 0);
			Player.Spells[0].Exists = false;
			Player.Spells[1].Exists = false;
			Player.Spells[2].Exists = false;
			Player.Spells[3].Exists = false;
			Player.Spells[4].Exists = false;
			Player.Spells[5].Exists = false;
			Player.Spells[6].Exists = false;
			resourceTowers.Clear();
			foreach (MapObject child in Map.Instance.Children) {
				if (child.Type.Name == "RessourceTower") {
					resourceTowers.Add(child);
					child.Visible = false;
				}
			}
			speedTowers.Clear();
			foreach (MapObject child in Map.Instance.Children) {
				if (child.Type.Name == "SpellTowerA_Speed") {
					speedTowers.Add(child);
					child.Visible = false;
				}
			}
			protectionTowers.Clear();
			foreach (MapObject child in Map.Instance.Children) {
				if (child.Type.Name == "SpellTowerC_Protection") {
					protectionTowers.Add(child);
					child.Visible = false;
				}
			}
			damageTowers.Clear();
			foreach (MapObject child in Map.Instance.Children) {
				if (child.Type.Name == "SpellTowerD_Damage") {
					damageTowers.Add(child);
					child.Visible = false;
				}
			}

			GameMap.Instance.Tick += OnTick;
		}

		/// <summary>
		/// Called every game map tick. Each step is a separate if rather than an else-if, which is
		/// what lets a forward move run on in the same tick.
		/// </summary>
		private void OnTick(Entity tickingGameMap)
		{
			if (state == States.Start && Player != null && AI != null) {
				state = States.Init;
			}
			if (state == States.Init) {
				// The three checks are independent, so a later match overwrites an earlier one; if
				// none matches, both limits stay 0 and medal stays empty. Example: a Gold
				// difficulty gives 5 and 20 seconds and sets both silver and gold.
				if (((AI) AI.Intellect).Difficulty.Name.Contains("Bronze")) {
					medal = TextProvider.GetFromID("Bronzemedal_Won");
					timeLimitTask1 = 12;
					timeLimitTask2 = 30;
				}
				if (((AI) AI.Intellect).Difficulty.Name.Contains("Silver")) {
					medal = TextProvider.GetFromID("Silvermedal_Won");
					silver = true;
					timeLimitTask1 = 8;
					timeLimitTask2 = 25;
				}
				if (((AI) AI.Intellect).Difficulty.Name.Contains("Gold")) {
					medal = TextProvider.GetFromID("Goldmedal_Won");
					silver = true;
					gold = true;
					timeLimitTask1 = 5;
					timeLimitTask2 = 20;
				}

				state = States.Basic01_010;
			}
			if (state == States.Basic01_010) {
				string str = TextProvider.GetFromID("01_Basic_01_Welcome");
				string headline = TextProvider.GetFromID("Welcome_Headline");
				// The button only sets the next step; OnTick picks it up on a following tick.
				Engine.UISystem.EButton.ClickDelegate buttonClick = delegate (Engine.UISystem.EButton sender)
				{
					state = States.Basic01_020;
				};
				MakeMessageBox(str, headline, buttonClick);

				// Parks the machine so the message box is not opened again on every tick.
				state = States.Idle;
			}
			if (state == States.Basic01_020) {
				string str = TextProvider.GetFromID("01_Basic_01_TaskOne_01");
				// Fills the task text with the first time limit, for example 8 on Silver.
				string message = string.Format(str, timeLimitTask1);
				string headline = TextProvider.GetFromID("Task_Headline");
				Engine.UISystem.EButton.ClickDelegate buttonClick = delegate (Engine.UISystem.EButton sender)
				{
					state = States.Basic01_023;
				};
				MakeMessageBox(message, headline, buttonClick);

				state = States.Idle;
			}
			if (state == States.Basic01_023) {
				string str = TextProvider.GetFromID("01_Basic_01_TaskOne_02");
				string headline = TextProvider.GetFromID("Task_Headline");
				// A text box has no button, so the step moves on straight away and its task starts
				// in the same tick.
				MakeTextBox(str, headline);

				state = States.Basic01_030;
			}
			// Makes every PowerPlant and ProductionBuilding object clickable and starts the first
			// timer.
			if (state == States.Basic01_030) {
				clickables.Clear();
				foreach (MapObject child in Map.Instance.Children) {
					if (child.Type.Name.StartsWith("PowerPlant")) {
						clickables.Add(child);
					}
					if (child.Type.Name.StartsWith("ProductionBuilding")) {
						clickables.Add(child);
					}
				}
				GameMap.Instance.GameWindow.MouseDown += RemoveClickedObjectFromList;

				ShowTimerGUI(timeLimitTask1);

				// The step moves on only once Timer reads above zero; until then this block runs
				// again on the next tick.
				if (Timer > 0) {
					state = States.Basic01_040;
				}
			}
			if (state == States.Basic01_040) {
				// The timeout is tested first, so if the timer ends on the tick the last object is
				// clicked, the task still fails.
				if (Timer <= 0) {
					clickables.Clear();
					GameMap.Instance.GameWindow.MouseDown -= RemoveClickedObjectFromList;
					state = States.Basic01_050;
				}
				else if (clickables.Count == 0) {
					GameMap.Instance.GameWindow.MouseDown -= RemoveClickedObjectFromList;
					state = States.Basic01_060;
				}
			}
			if (state == States.Basic01_050) {
				string str = TextProvider.GetFromID("01_Basic_01_TaskOne_03");
				string failedHeadline = TextProvider.GetFromID("Task_Failed_Headline");
				Engine.UISystem.EButton.ClickDelegate buttonClick = delegate (Engine.UISystem.EButton sender)
				{
					// Retrying goes back to Basic01_030, which rebuilds the full list and restarts
					// the timer.
					state = States.Basic01_030;
				};
				MakeMessageBox(str, failedHeadline, buttonClick);

				state = States.Idle;
			}
			if (state == States.Basic01_060) {
				string str = TextProvider.GetFromID("01_Basic_01_TaskTwo_01");
				string message = string.Format(str, timeLimitTask2);
				string headline = TextProvider.GetFromID("Task_Headline");
				Engine.UISystem.EButton.ClickDelegate buttonClick = delegate (Engine.UISystem.EButton sender)
				{
					state = States.Basic01_070;
				};
				MakeMessageBox(message, headline, buttonClick);

				state = States.Idle;
			}
			if (state == States.Basic01_070) {
				// Shows the resource towers again before each attempt; a failed attempt leads back
				// here through Basic01_100.
				foreach (MapObject tower in resourceTowers) {
					tower.Visible = true;
				}

				string str = TextProvider.GetFromID("01_Basic_01_TaskTwo_02");
				string message = string.Format(str, timeLimitTask2);
				string headline = TextProvider.GetFromID("Task_Headline");
				MakeTextBox(message, headline);

				state = States.Basic01_080;
			}
			if (state == States.Basic01_080) {
				clickables.Clear();
				foreach (MapObject child in Map.Instance.Children) {
					if (child.Type.Name == "RessourceTower") {
						clickables.Add(child);
					}
				}
				GameMap.Instance.GameWindow.MouseDown += RemoveClickedObjectFromList;

				ShowTimerGUI(timeLimitTask2);

				if (Timer > 0) {
					state = States.Basic01_090;
				}
			}
			if (state == States.Basic01_090) {
				if (Timer <= 0) {
					clickables.Clear();
					GameMap.Instance.GameWindow.MouseDown -= RemoveClickedObjectFromList;
					state = States.Basic01_100;
				}
				else if (clickables.Count == 0) {
					GameMap.Instance.GameWindow.MouseDown -= RemoveClickedObjectFromList;
					// The timer is hidden only on success here, and Basic01_110 then hides the
					// resource towers again.
					HideTimerGUI();
					state = States.Basic01_110;
				}
			}
			if (state == States.Basic01_100) {
				string str = TextProvider.GetFromID("01_Basic_01_TaskTwo_03");
				string failedHeadline = TextProvider.GetFromID("Task_Failed_Headline");
				Engine.UISystem.EButton.ClickDelegate buttonClick = delegate (Engine.UISystem.EButton sender)
				{
					state = States.Basic01_070;
				};
				MakeMessageBox(str, failedHeadline, buttonClick);

				state = States.Idle;
			}
			if (state == States.Basic01_110) {
				foreach (MapObject tower in resourceTowers) {
					tower.Visible = false;
				}

				string str = TextProvider.GetFromID("01_Basic_01_TaskThree_01");
				string headline = TextProvider.GetFromID("Task_Headline");
				Engine.UISystem.EButton.ClickDelegate buttonClick = delegate (Engine.UISystem.EButton sender)
				{
					state = States.Basic01_130;
				};
				MakeMessageBox(str, headline, buttonClick);

				state = States.Idle;
			}
			if (state == States.Basic01_130) {
				string str = TextProvider.GetFromID("01_Basic_01_TaskThree_02");
				string headline = TextProvider.GetFromID("Task_Headline");
				MakeTextBox(str, headline);

				state = States.Basic01_140;
			}
			if (state == States.Basic01_140) {
				Engine.MapSystem.Map map = Engine.MapSystem.Map.Instance;
				// The task is met when PigStand_1 is among the objects inside the middle rectangle
				// of the screen, 0.3 to 0.7 on both axes; the check repeats every tick until it
				// is.
				Engine.MathEx.Rect screenRect = new Engine.MathEx.Rect(0.3f, 0.3f, 0.7f, 0.7f);
				Engine.MapSystem.Map.GetObjectsDelegate getObjectsDelegate = delegate (Engine.MapSystem.MapObject candidateMapObject)
				{
					if (candidateMapObject == Engine.EntitySystem.Entities.Instance.GetByName("PigStand_1")) {
						PlaySound(GameMap.Instance.GetVirtualFileDirectory() + @"\Test.ogg");
						// Set inside the callback, so the Basic01_150 block below runs in this
						// same tick.
						state = States.Basic01_150;
					}
				};
				map.GetObjectsByScreenRectangle(screenRect, getObjectsDelegate);
			}
			if (state == States.Basic01_150) {
				string str = TextProvider.GetFromID("01_Basic_01_TaskThree_03");
				string headline = TextProvider.GetFromID("Task_Headline");
				Engine.UISystem.EButton.ClickDelegate buttonClick = delegate (Engine.UISystem.EButton sender)
				{
					state = States.Basic01_160;
				};
				MakeMessageBox(str, headline, buttonClick);

				state = States.Idle;
			}
			if (state == States.Basic01_160) {
				string str = TextProvider.GetFromID("01_Basic_01_TaskThree_04");
				string headline = TextProvider.GetFromID("Task_Headline");
				Engine.UISystem.EButton.ClickDelegate buttonClick = delegate (Engine.UISystem.EButton sender)
				{
					state = States.Basic01_170;
				};
				MakeMessageBox(str, headline, buttonClick);

				state = States.Idle;
			}
			if (state == States.Basic01_170) {
				string str = TextProvider.GetFromID("01_Basic_01_TaskThree_05");
				string headline = TextProvider.GetFromID("Task_Headline");
				MakeTextBox(str, headline);

				state = States.Basic01_180;
			}
			if (state == States.Basic01_180) {
				Engine.MapSystem.Map map = Engine.MapSystem.Map.Instance;
				Engine.MathEx.Rect screenRect = new Engine.MathEx.Rect(0.3f, 0.3f, 0.7f, 0.7f);
				Engine.MapSystem.Map.GetObjectsDelegate getObjectsDelegate = delegate (Engine.MapSystem.MapObject candidateMapObject)
				{
					// Same screen test as Basic01_140, now waiting for PigStand_0.
					if (candidateMapObject == Engine.EntitySystem.Entities.Instance.GetByName("PigStand_0")) {
						state = States.Basic01_190;
					}
				};
				map.GetObjectsByScreenRectangle(screenRect, getObjectsDelegate);
			}
			if (state == States.Basic01_190) {
				var aiProductionBuilding = (MagicianUnit) Engine.EntitySystem.Entities.Instance.GetByName("ProductionBuilding_1");
				// With no spawned AI units, the AI gets CutMoney with 25 and spell 0 on
				// ProductionBuilding_1; otherwise it gets 0 and that spell is switched off.
				if (AI.SpawnedUnits.Count == 0) {
					CutMoney(AI, 25);
					aiProductionBuilding.Spells[0].Exists = true;
				}
				else {
					CutMoney(AI, 0);
					aiProductionBuilding.Spells[0].Exists = false;
				}

				GameMap.Instance.GameWindow.MouseDown += RemoveClickedObjectFromList;
				// Declared as null first so the handler can unsubscribe itself by name once it has
				// caught the hunter.
				Entities.CreateDeleteEntityDelegate teleportHunter = null;
				teleportHunter = delegate (Entity createdEntity)
				{
					Entity.PostCreateDelegate moveHunterToStand = null;
					playerPigStand = ((MapObject) Engine.EntitySystem.Entities.Instance.GetByName("PigStand_0")).Position + 2f*Vec3.XAxis;
					// Every other created entity is ignored and leaves the handler subscribed.
					if (createdEntity.Type.Name == "Hunter") {
						Engine.EntitySystem.Entities.Instance.CreateEntity -= teleportHunter;
						hunter = (MapObject) createdEntity;
						if (moveHunterToStand == null) {
							// Runs after creation finishes and sets both current and previous
							// position to the stand point beside PigStand_0.
							moveHunterToStand = delegate (Entity entity, bool loaded)
							{
								hunter.Position = playerPigStand;
								hunter.OldPosition = playerPigStand;
							};
						}
						createdEntity.PostCreated += moveHunterToStand;
					}
				};

				// Only a pass that gives the AI its raid waits for a hunter; another would leave the
				// handler subscribed with no hunter to catch.
				if (AI.SpawnedUnits.Count == 0) {
					Engine.EntitySystem.Entities.Instance.CreateEntity += teleportHunter;
				}

				foreach (MapObject tower in speedTowers) {
					tower.Visible = true;
				}
				if (silver || gold) {
					foreach (MapObject tower in protectionTowers) {
						tower.Visible = true;
					}
				}
				if (gold) {
					foreach (MapObject tower in damageTowers) {
						tower.Visible = true;
					}
				}

				// Clickables match the towers just shown for the difficulty; on Bronze only the
				// speed towers count.
				clickables.Clear();
				foreach (MapObject child in Map.Instance.Children) {
					if (child.Type.Name == "SpellTowerA_Speed") {
						clickables.Add(child);
					}
					if (silver || gold) {
						if (child.Type.Name == "SpellTowerC_Protection") {
							clickables.Add(child);
						}
					}
					if (gold) {
						if (child.Type.Name == "SpellTowerD_Damage") {
							clickables.Add(child);
						}
					}
				}

				PlaySound(GameMap.Instance.GetVirtualFileDirectory() + @"\Test.ogg");
				// Moving forward lets Basic01_200 and then Basic01_210 run in this same tick.
				state = States.Basic01_200;
			}
			if (state == States.Basic01_200) {
				string str = TextProvider.GetFromID("01_Basic_01_TaskThree_06");
				string headline = TextProvider.GetFromID("Task_Headline");
				MakeTextBox(str, headline);

				state = States.Basic01_210;
			}
			if (state == States.Basic01_210) {
				foreach (Flag flag in Flag.Flags) {
					// A rise in any stand's capture count is treated as a failed task; caps is
					// updated so the same capture is not counted twice.
					if (flag.FlagStand.Caps > caps) {
						caps = flag.FlagStand.Caps;
						GameMap.Instance.GameWindow.MouseDown -= RemoveClickedObjectFromList;
						state = States.Basic01_230;
					}
				}
				// When all spell towers are used, the hunter itself becomes the last target to
				// click, once it has been created; a capture in the same tick goes on to 230.
				if (state == States.Basic01_210 && clickables.Count == 0 && hunter != null) {
					clickables.Add(hunter);
					state = States.Basic01_220;
				}
			}
			if (state == States.Basic01_220) {
				foreach (Flag flag in Flag.Flags) {
					if (flag.FlagStand.Caps > caps) {
						caps = flag.FlagStand.Caps;
						GameMap.Instance.GameWindow.MouseDown -= RemoveClickedObjectFromList;
						state = States.Basic01_230;
					}
				}
				// Checked only if no capture was counted in this tick, so a capture and a hunter
				// click on the same tick count as a failure.
				if (state == States.Basic01_220 && clickables.Count == 0) {
					GameMap.Instance.GameWindow.MouseDown -= RemoveClickedObjectFromList;
					state = States.Basic01_260;
				}
			}
			if (state == States.Basic01_230) {
				string str = TextProvider.GetFromID("01_Basic_01_TaskThree_07");
				string failedHeadline = TextProvider.GetFromID("Task_Failed_Headline");
				// Retrying goes through Basic01_240 and Basic01_250 back to Basic01_190.
				Engine.UISystem.EButton.ClickDelegate buttonClick = delegate (Engine.UISystem.EButton sender)
				{
					state = States.Basic01_240;
				};
				MakeMessageBox(str, failedHeadline, buttonClick);
				GameMap.Instance.GameWindow.MouseDown -= RemoveClickedObjectFromList;
				state = States.Idle;
			}
			if (state == States.Basic01_240) {
				// Rebuilds the tower lists from the map and shows the towers for the difficulty
				// again; clickables is left empty for Basic01_190 to refill.
				clickables.Clear();
				speedTowers.Clear();
				protectionTowers.Clear();
				damageTowers.Clear();
				foreach (MapObject child in Map.Instance.Children) {
					if (child.Type.Name == "SpellTowerA_Speed") {
						speedTowers.Add(child);
						child.Visible = true;
					}
				}
				if (silver || gold) {
					foreach (MapObject child in Map.Instance.Children) {
						if (child.Type.Name == "SpellTowerC_Protection") {
							protectionTowers.Add(child);
							child.Visible = true;
						}
					}
				}
				if (gold) {
					foreach (MapObject child in Map.Instance.Children) {
						if (child.Type.Name == "SpellTowerD_Damage") {
							damageTowers.Add(child);
							child.Visible = true;
						}
					}
				}

				state = States.Basic01_250;
			}
			if (state == States.Basic01_250) {
				// Puts the surviving hunter back at the stand before 190 re-arms the task; a capture
				// before any hunter was created leaves none to put back.
				if (hunter != null) {
					hunter.Position = playerPigStand;
					hunter.OldPosition = playerPigStand;
				}
				// Basic01_190 is tested earlier in OnTick, so it runs on the next tick.
				state = States.Basic01_190;
			}
			if (state == States.Basic01_260) {
				// Reports the mission as won with the medal text chosen in Init, then parks the
				// machine for good.
				ChallengeResultWindow.SetCurrentMissionWon(medal);
				state = States.Idle;
			}
		}
	}
}
