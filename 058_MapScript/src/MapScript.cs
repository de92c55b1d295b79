/*
 * Runs a step-by-step spells tutorial on a capture-the-flag map by advancing a state machine from
 * the map's Tick event. The constructor strips both sides of all seven spells, sets starting money
 * and installs a building-limit callback. It then collects the tagged fences and arrow markers and
 * hooks OnTick. Each tick, OnTick checks the state in enum order. Message boxes park the script in
 * Idle until their callback picks the next state, and plain task boxes let it fall through to
 * waiting states that poll unit counts, a region, the flag bearer or flag captures. The limit
 * callback is swapped as towers are unlocked.
 */
using System;
using System.Collections.Generic;

using Engine.EntitySystem;
using Engine.Renderer;
using Engine.PhysicsSystem;
using Engine.MathEx;
using Engine.MapSystem;
using Engine.UISystem;
using Engine.SoundSystem;
using Engine.FileSystem;
using GameEntities;
using GameCommon;
using MapSciptFunctions;
using GameSpecific;
using Modules.CaptureTheFlag;

namespace MapScript
{
	[GameCommon.Initializable]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		/// <summary>
		/// Declaration order matters: OnTick tests states in this order, so a state set earlier in
		/// a tick can be handled later in that same tick. Idle is the waiting state that no block
		/// handles.
		/// </summary>
		enum States
		{
			Start,
			Init,

			Tutorial03_010,
			Tutorial03_020,
			Tutorial03_025,
			Tutorial03_027,
			Tutorial03_030,
			Tutorial03_035,
			Tutorial03_040,
			Tutorial03_045,
			Tutorial03_050,
			Tutorial03_055,
			Tutorial03_057,
			Tutorial03_059,
			Tutorial03_060,
			Tutorial03_063,
			Tutorial03_065,
			Tutorial03_070,
			Tutorial03_075,
			Tutorial03_077,
			Tutorial03_080,
			Tutorial03_085,
			Tutorial03_087,
			Tutorial03_090,
			Tutorial03_100,
			Tutorial03_105,
			Tutorial03_110,
			Tutorial03_120,
			Tutorial03_125,
			Tutorial03_127,
			Tutorial03_128,
			Tutorial03_129,
			Tutorial03_130,
			Tutorial03_135,
			Tutorial03_140,
			Tutorial03_150,
			Tutorial03_155,
			Tutorial03_160,

			Idle,
		}

		/// <summary>
		/// The int tower index passed to the limit callbacks is cast to this enum, so index 1 means
		/// SpellTowerB_Neutralize and index 2 means SpellTowerC_Protection.
		/// </summary>
		enum Towers
		{
			SpellTowerA_Speed,
			SpellTowerB_Neutralize,
			SpellTowerC_Protection,
			SpellTowerD_Damage,
		}

		States state = States.Start;
		/// <summary>
		/// Holds the Simulation.TickTime captured in Tutorial03_075, read only by the delay check
		/// in Tutorial03_077.
		/// </summary>
		float timer = 0;

		List<MapObject> Fences;
		List<MapObject> StaticFences;
		List<MapObject> Arrows;

		public MapScript()
		{
			// Spell slots 0 to 6 are switched off for both sides. The tutorial later re-enables
			// slot 6 for single spawns and slot 0 from Tutorial03_070.
			CutMoney( AI, 0 );
			AI.Spells[ 0 ].Exists = false;
			AI.Spells[ 1 ].Exists = false;
			AI.Spells[ 2 ].Exists = false;
			AI.Spells[ 3 ].Exists = false;
			AI.Spells[ 4 ].Exists = false;
			AI.Spells[ 5 ].Exists = false;
			AI.Spells[ 6 ].Exists = false;

			CutMoney( Player, 45 );
			Player.Spells[ 0 ].Exists = false;
			Player.Spells[ 1 ].Exists = false;
			Player.Spells[ 2 ].Exists = false;
			Player.Spells[ 3 ].Exists = false;
			Player.Spells[ 4 ].Exists = false;
			Player.Spells[ 5 ].Exists = false;
			Player.Spells[ 6 ].Exists = false;
			

			// The first limit callback sets every tower limit to 0 for both sides. Tutorial03_040
			// and Tutorial03_063 replace it.
			CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = LimitBuildingsPerTower;

			// Objects are chosen by substring of TextUserData, with null text excluded. The Arrows
			// list therefore also holds objects tagged "Arrows1" and "Arrows2", and an object
			// whose text has two tags lands in two lists.
			Fences = GetObjects( fence => fence.TextUserData != null && fence.TextUserData.Contains( "Moving" ) );
			StaticFences = GetObjects( staticfence => staticfence.TextUserData != null && staticfence.TextUserData.Contains( "Fences" ) );
			Arrows = GetObjects( arrow => arrow.TextUserData != null && arrow.TextUserData.Contains( "Arrows" ) );

			foreach( var fence in Fences )
			{
				fence.Visible = true;
				SetParticlesVisibility( fence, false );
				SetPhysicsModel( fence, true );
			}
			foreach( var staticfence in StaticFences )
			{
				staticfence.Visible = true;
				SetParticlesVisibility( staticfence, false );
				SetPhysicsModel( staticfence, true );
			}
			// Arrow markers start hidden and are shown group by group as the tasks progress.
			foreach( var arrow in Arrows )
			{
				arrow.Visible = false;
			}
			// Hooking Tick last means OnTick only ever sees the lists already filled.
			GameMap.Instance.Tick += OnTick;
		}

		/// <summary>
		/// The blocks are separate ifs, not else-ifs, so one tick can pass through several states.
		/// For example, the first tick with both Player and AI set goes Start, Init and
		/// Tutorial03_010 in a row.
		/// </summary>
		private void OnTick( Entity tickingGameMap )
		{
			if( state == States.Start && Player != null && AI != null )
			{
				state = States.Init;
			}


			if( state == States.Init )
			{
				ChallengeResultWindow.SetCurrentMissionWon( null );
				state = States.Tutorial03_010;
			}

			if( state == States.Tutorial03_010 )
			{
				string text = TextProvider.GetFromID( "00_T_03_Spells_Welcome" );
				string headline = TextProvider.GetFromID( "Welcome_Headline" );
				// The callback sets the next state once the box is closed. Until then, Idle keeps
				// every block from running.
				MakeMessageBox( text, headline, sender => state = States.Tutorial03_020 );
				state = States.Idle;
			}


			if( state == States.Tutorial03_020 )
			{
				Player.Spells[ 6 ].Exists = true;
				MakeTextBox( TextProvider.GetFromID( "00_T_03_Spells_TaskOne_01" ),
					TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Tutorial03_025;
			}
			// Takes the first spawned unit as a MagicianUnit and disables its first spell. Turning
			// slot 6 off again limits the task to one spawn.
			if( state == States.Tutorial03_025 && Player.SpawnedUnits.Count > 0 )
			{
				( (MagicianUnit)Player.SpawnedUnits[ 0 ] ).Spells[ 0 ].Exists = false;
				Player.Spells[ 6 ].Exists = false;
				state = States.Tutorial03_030;
			}
			if( state == States.Tutorial03_030 )
			{
				string text = TextProvider.GetFromID( "00_T_03_Spells_TaskOne_02" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				MakeMessageBoxNoPause( text, headline, sender => state = States.Tutorial03_035 );
				state = States.Idle;
			}
			if( state == States.Tutorial03_035 )
			{
				string text = TextProvider.GetFromID( "00_T_03_Spells_TaskOne_03" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				MakeMessageBoxNoPause( text, headline, sender => state = States.Tutorial03_040 );
				state = States.Idle;
			}
			if( state == States.Tutorial03_040 )
			{
				CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = LimitBuildingsToNeutralizeTower;
				MakeTextBox( TextProvider.GetFromID( "00_T_03_Spells_TaskOne_04" ),
					TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Tutorial03_045;
			}
			// Waits until the player has no spawned units left before moving on.
			if( state == States.Tutorial03_045 && Player.SpawnedUnits.Count == 0 )
			{
				state = States.Tutorial03_050;
			}
			if( state == States.Tutorial03_050 )
			{
				string text = TextProvider.GetFromID( "00_T_03_Spells_TaskOne_05" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				MakeMessageBoxNoPause( text, headline, sender => state = States.Tutorial03_055 );
				state = States.Idle;
			}
			if( state == States.Tutorial03_055 )
			{
				ChallengeResultWindow.ShowStatistics( ChallengeResultWindow.ShowStatisticsMode.ST01_One );
				Player.Spells[ 6 ].Exists = true;
				MakeTextBox( TextProvider.GetFromID( "00_T_03_Spells_TaskTwo_01" ),
					TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Tutorial03_057;
			}
			if( state == States.Tutorial03_057 && Player.SpawnedUnits.Count > 0 )
			{
				( (MagicianUnit)Player.SpawnedUnits[ 0 ] ).Spells[ 0 ].Exists = false;
				Player.Spells[ 6 ].Exists = false;
				state = States.Tutorial03_060;
			}
			if( state == States.Tutorial03_060 )
			{
				string text = TextProvider.GetFromID( "00_T_03_Spells_TaskTwo_02" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				MakeMessageBox( text, headline, sender => state = States.Tutorial03_063 );
				state = States.Idle;
			}
			if( state == States.Tutorial03_063 )
			{
				CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = LimitBuildingsToNeutralizeAndProtectionTower;
				MakeTextBox( TextProvider.GetFromID( "00_T_03_Spells_TaskTwo_03" ),
					TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Tutorial03_065;
			}

			if( state == States.Tutorial03_065 && Player.SpawnedUnits.Count == 0 )
			{
				// Each moving fence gets its particles shown and its physics model turned off. It
				// then moves by -0.05 on Z, and its particles are hidden again when the move
				// finishes.
				foreach( var fence in Fences )
				{
					if( fence.TextUserData != null && fence.TextUserData.Contains( "Moving" ) )
					{
						SetParticlesVisibility( fence, true );
						SetPhysicsModel( fence, false );
						Move( fence, -0.05f * Vec3.ZAxis, movedFence => SetParticlesVisibility( movedFence, false ) );
					}
				}
				// Money is set to 0 here and then to 35 by Tutorial03_070 in the same tick,
				// because that block follows directly.
				CutMoney( Player, 0 );
				state = States.Tutorial03_070;
			}

			if( state == States.Tutorial03_070 )
			{
				CutMoney( Player, 35 );
				Player.Spells[ 0 ].Exists = true;
				MakeTextBox( TextProvider.GetFromID( "00_T_03_Spells_TaskTwo_04" ),
					TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Tutorial03_075;
			}
			if( state == States.Tutorial03_075 && Player.SpawnedUnits.Count > 0 )
			{
				// Starts the delay. For example, with timer at 10.0, Tutorial03_077 advances on
				// the first tick whose TickTime is above 11.9.
				timer = GameEntities.Simulation.TickTime;
				state = States.Tutorial03_077;
			}
			if( state == States.Tutorial03_077 && timer + 1.9 < Simulation.TickTime )
			{
				state = States.Tutorial03_080;
			}

			if( state == States.Tutorial03_080 )
			{
				foreach( var arrow in Arrows )
				{
					// TextUserData needs no null check here, because the Arrows list only holds
					// objects with non-null text.
					if( arrow.TextUserData.Contains( "Arrows1" ) )
					{
						arrow.Visible = true;
					}
				}
				string text = TextProvider.GetFromID( "00_T_03_Spells_TaskThree_01" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				MakeMessageBox( text, headline, sender => state = States.Tutorial03_085 );
				state = States.Idle;
			}
			if( state == States.Tutorial03_085 )
			{
				string text = TextProvider.GetFromID( "00_T_03_Spells_TaskThree_02" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				MakeMessageBox( text, headline, sender => state = States.Tutorial03_087 );
				state = States.Idle;
			}
			if( state == States.Tutorial03_087 )
			{
				string text = TextProvider.GetFromID( "00_T_03_Spells_TaskThree_03" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				// This callback goes straight to Tutorial03_100.
				MakeMessageBox( text, headline, sender => state = States.Tutorial03_100 );
				state = States.Idle;
			}

			if( state == States.Tutorial03_100 )
			{
				MakeTextBox( TextProvider.GetFromID( "00_T_03_Spells_TaskThree_05" ),
					TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Tutorial03_105;
			}
			if( state == States.Tutorial03_105 )
			{
				// Polled every tick. It advances as soon as Region_1 holds a Unit of the player's
				// faction whose type name starts with "Hunter".
				foreach( MapObject regionObject in ( (Region)Entities.Instance.GetByName( "Region_1" ) ).ObjectsInRegion )
				{
					if( regionObject is Unit && regionObject.Type.Name.StartsWith( "Hunter" ) && ( (IFactioned)regionObject ).Faction == Player.Faction )
					{
						state = States.Tutorial03_110;
						break;
					}
				}
			}
			if(state == States.Tutorial03_110)
			{
				string text = TextProvider.GetFromID( "00_T_03_Spells_TaskThree_06" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				MakeMessageBox( text, headline, sender =>  state = States.Tutorial03_120 );
				state = States.Idle;
			}
			if( state == States.Tutorial03_120 )
			{
				MakeTextBox( TextProvider.GetFromID( "00_T_03_Spells_TaskThree_07" ),
					TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Tutorial03_125;
			}

			// The two checks are not exclusive: once the AI flag has a bearer the arrows switch
			// from group 1 to group 2, and a player with no units gets the retry message instead.
			// When both hold in one tick, both message boxes are created.
			if( state == States.Tutorial03_125 )
			{
				if( AIFlag.Bearer != null )
				{
					foreach( var arrow in Arrows )
					{
						if( arrow.TextUserData.Contains( "Arrows1" ) )
						{
							arrow.Visible = false;
						}
						if( arrow.TextUserData.Contains( "Arrows2" ) )
						{
							arrow.Visible = true;
						}
					}
					string text = TextProvider.GetFromID( "00_T_03_Spells_TaskThree_08" );
					string headline = TextProvider.GetFromID( "Task_Headline" );
					MakeMessageBox( text, headline, sender => state = States.Tutorial03_130 );
					state = States.Idle;
				}
				if( Player.SpawnedUnits.Count == 0 )
				{
					string text = TextProvider.GetFromID( "00_T_03_Spells_TaskThree_09" );
					string headline = TextProvider.GetFromID( "Task_Headline" );
					MakeMessageBox( text, headline, sender => state = States.Tutorial03_127 );
					state = States.Idle;
				}
			}

			// Retry path: shows the task text again and waits for a new unit before rejoining
			// Tutorial03_130.
			if( state == States.Tutorial03_127 )
			{
				MakeTextBox( TextProvider.GetFromID( "00_T_03_Spells_TaskThree_09" ),
					TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Tutorial03_128;
			}
			if(state == States.Tutorial03_128 && Player.SpawnedUnits.Count > 0)
			{
				state = States.Tutorial03_130;
			}
			if( state == States.Tutorial03_130 )
			{
				MakeTextBox( TextProvider.GetFromID( "00_T_03_Spells_TaskThree_10" ),
					TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Tutorial03_135;
			}

			// Having no units sends the script back to Tutorial03_127. However, the flag loop
			// still runs in the same tick, so a capture found then takes precedence and the state
			// becomes Tutorial03_140.
			if( state == States.Tutorial03_135 )
			{
				if( Player.SpawnedUnits.Count < 1 )
				{
					state = States.Tutorial03_127;
				}
				foreach( Flag flag in Flag.Flags )
				{
					// Progress counts once any flag of the player's faction has a stand with at
					// least one capture. Group 2 arrows are then hidden.
					if(flag.Faction == Player.Faction && flag.FlagStand.Caps > 0)
					{
						foreach( var arrow in Arrows )
						{
							if( arrow.TextUserData.Contains( "Arrows2" ) )
							{
								arrow.Visible = false;
							}
						}
						state = States.Tutorial03_140;
						break;
					}
				}

			}
			if( state == States.Tutorial03_140 )
			{
				string text = TextProvider.GetFromID( "00_T_03_Spells_TaskThree_11" );
				string headline = TextProvider.GetFromID( "Task_Headline" );
				MakeMessageBox( text, headline, sender => state = States.Tutorial03_150 );
				state = States.Idle;
			}

			if( state == States.Tutorial03_150 )
			{
				MakeTextBox( TextProvider.GetFromID( "00_T_03_Spells_TaskThree_12" ),
					TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Tutorial03_155;
			}
			// Requires exactly three captures on the player's flag stand. Any other count, higher
			// or lower, keeps waiting.
			if( state == States.Tutorial03_155 && PlayerFlag.FlagStand.Caps == 3 )
			{
				state = States.Tutorial03_160;
			}
			// Final state: plays the win sound, marks the mission won and stays in Idle for the
			// rest of the map. Init called the same window method with null.
			if( state == States.Tutorial03_160 )
			{
				PlaySound( "Sounds\\MissionWon\\MissionWon.ogg" );
				ChallengeResultWindow.SetCurrentMissionWon();
				state = States.Idle;
			}
		}

		/// <summary>
		/// Every branch writes 0, so no tower can be built by either side while this callback is
		/// installed.
		/// </summary>
		static void LimitBuildingsPerTower( int tower, bool player, ref int limit )
		{
			if( player )
			{
				if( (Towers)tower == Towers.SpellTowerB_Neutralize )
				{
					limit = 0;
				}
				else
				{
					limit = 0;
				}
			}
			else
			{
				if( (Towers)tower == Towers.SpellTowerB_Neutralize )
				{
					limit = 0;
				}
				else
				{
					limit = 0;
				}
			}
		}

		/// <summary>
		/// Installed at Tutorial03_040. The player may build one Neutralize tower and no other
		/// type. For AI calls, limit is left as the caller passed it.
		/// </summary>
		static void LimitBuildingsToNeutralizeTower( int tower, bool player, ref int limit )
		{
			if( player )
			{
				if( (Towers)tower == Towers.SpellTowerB_Neutralize )
				{
					limit = 1;
				}
				else
				{
					limit = 0;
				}
			}
		}

		/// <summary>
		/// Installed at Tutorial03_063. The player may build one Neutralize and one Protection
		/// tower, and tower indexes 0 and 3 get 0. AI calls leave limit unchanged.
		/// </summary>
		static void LimitBuildingsToNeutralizeAndProtectionTower( int tower, bool player, ref int limit )
		{
			if( player )
			{
				if( (Towers)tower == Towers.SpellTowerB_Neutralize || (Towers)tower == Towers.SpellTowerC_Protection )
				{
					limit = 1;
				}
				else
				{
					limit = 0;
				}
			}
		}
	}
}
