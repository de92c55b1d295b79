/*
 * Runs a tutorial capture-the-flag map as a state machine advanced on every map tick. The
 * constructor hides the tower spells, moves both flags to fixed positions, deletes their stands,
 * installs a per-type building limit and has each "Builder" unit cast its first spell, then hooks
 * OnTick. OnTick waits for Player and AI, picks the medal and tower target from the AI difficulty,
 * counts the player's resource towers through build and destroy events, and walks through message
 * boxes whose callbacks set the next state. When the count reaches the target, the mission is
 * shown as won.
 */
namespace MapScript
{
	using System.Collections.Generic;
	using Engine;
	using Engine.EntitySystem;
	using Engine.MapSystem;
	using Engine.UISystem;
	using GameCommon;
	using GameEntities;
	using GameSpecific;
	using Modules.CaptureTheFlag;

	[Initializable]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
		private enum States
		{
			Init,
			Start,
			Basic06_005,
			Basic06_010,
			Basic06_020,
			Basic06_030,
			Basic06_035,
			Basic06_040,
			Basic06_050,
			Basic06_055,
			Basic06_060,
			Basic06_070,
			Idle,
		}


		private enum Towers
		{
			SpellTowerA_Speed,
			SpellTowerB_Neutralize,
			SpellTowerC_Protection,
			SpellTowerD_Damage
		}


		/// <summary>
		/// Starts at Start, not Init, so the Init block runs only after Player and AI both exist.
		/// Idle means waiting for a message box callback to set the next state.
		/// </summary>
		private States state = States.Start;

		/// <summary>
		/// Raised by the build handler and lowered by each counted tower's Destroying handler.
		/// </summary>
		private int playerResourceTowers;

		/// <summary>
		/// Stays 0 if the difficulty name contains none of Bronze, Silver or Gold. If a name
		/// contains several, the later check wins, so "Gold" gives 13.
		/// </summary>
		private int towerLimit;

		private Engine.MathEx.Vec3 playerFlagPosition = new Engine.MathEx.Vec3( 1000, 1000, 0 );
		private Engine.MathEx.Vec3 aiFlagPosition = new Engine.MathEx.Vec3( -1000, -1000, 9 );

		private string medal = "";
		private float waitingForTowersToBeBuild;
		private static CaptureTheFlagProductionBuildingAI.LimitBuildingsPerTypeDelegate limitBuildingsDelegate;

		public MapScript()
		{
			ShowNumberOfTowersGUI();
			AI.Spells[ (int)Towers.SpellTowerA_Speed ].Exists = false;
			AI.Spells[ (int)Towers.SpellTowerB_Neutralize ].Exists = false;
			AI.Spells[ (int)Towers.SpellTowerC_Protection ].Exists = false;
			AI.Spells[ (int)Towers.SpellTowerD_Damage ].Exists = false;
			// Indices 4 to 6 have no Towers name but are hidden the same way.
			AI.Spells[ 4 ].Exists = false;
			AI.Spells[ 5 ].Exists = false;
			AI.Spells[ 6 ].Exists = false;

			Player.Spells[ (int)Towers.SpellTowerA_Speed ].Exists = false;
			Player.Spells[ (int)Towers.SpellTowerB_Neutralize ].Exists = false;
			Player.Spells[ (int)Towers.SpellTowerC_Protection ].Exists = false;
			Player.Spells[ (int)Towers.SpellTowerD_Damage ].Exists = false;
			Player.Spells[ 4 ].Exists = false;
			Player.Spells[ 5 ].Exists = false;
			Player.Spells[ 6 ].Exists = false;
			PlayerFlag.Position = playerFlagPosition;
			AIFlag.Position = aiFlagPosition;
			PlayerFlag.FlagStand.SetShouldDelete();
			AIFlag.FlagStand.SetShouldDelete();

			CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = limitBuildingsDelegate ?? ( limitBuildingsDelegate = LimitTowerBuildings );

			// Builders are gathered first, so the spell casts below do not run while Children is
			// being enumerated.
			List<MagicianUnit> builders = new List<MagicianUnit>();
			foreach( Entity entity in GameMap.Instance.Children )
			{
				if( entity.Type.Name == "Builder" )
				{
					builders.Add( (MagicianUnit)entity );
				}
			}
			foreach( MagicianUnit builder in builders )
			{
				// The target is 1.4 grid fields ahead of the builder. With a field size of 2, it
				// lands 2.8 units along its facing direction.
				builder.Spells[ 0 ].SetTarget( builder.Position + 1.4f * RTSGridPathFindSystem.Instance.Type.FieldSize * builder.Rotation.GetForward() );
				builder.Spells[ 0 ].Perform();
			}
			GameMap.Instance.Tick += OnTick;
		}

		private void OnTick( Entity tickingGameMap )
		{
			if( state == States.Start && Player != null && AI != null )
			{
				state = States.Init;
			}

			if( state == States.Init )
			{
				
									if (AI.Intellect.Difficulty.Name.Contains("Bronze"))
				{
					medal = GameEntities.TextProvider.GetFromID("Bronzemedal_Won");
					towerLimit = 9;
				}

				if (AI.Intellect.Difficulty.Name.Contains("Silver"))
				{
					medal = GameEntities.TextProvider.GetFromID("Silvermedal_Won");
					towerLimit = 11;
				}

				if (AI.Intellect.Difficulty.Name.Contains("Gold"))
				{
					medal = GameEntities.TextProvider.GetFromID("Goldmedal_Won");
					towerLimit = 13;
				}
				MakeTextBox( TextProvider.GetFromID( "01_Basic_06_Initializing" ), TextProvider.GetFromID( "Initializing_Headline" ) );

					Entity.DestroyingDelegate PlayerResourceTowerDestroyed = ( entity ) =>
					{
						playerResourceTowers--;
					};
					SpellConstructBuilding.BuildingConstructedDelegate PlayerResourceTowerBuilt = (MapObject building, Unit builder ) =>
					{
						if( building is IFactioned && building.Type.Name == "RessourceTower" && ( (IFactioned)building ).Faction == Player.Faction )
						{
							playerResourceTowers++;
							if( playerResourceTowers == towerLimit )
							{
								state = States.Basic06_070;
							}
							// Each counted tower gets its own decrement handler, so destroying it
							// lowers the count.
							building.Destroying += PlayerResourceTowerDestroyed;
						}
					};
					SpellConstructBuilding.BuildingConstructed += PlayerResourceTowerBuilt;

					// BuildingConstructed is static, so the handler is removed when the map is
					// destroyed and does not outlive it.
					GameMap.Instance.Destroying += delegate ( Entity entity )
					{
						SpellConstructBuilding.BuildingConstructed -= PlayerResourceTowerBuilt;
					};

					// Towers that already exist are counted by running the handler on every child.
					// No builder is passed.
					foreach( Entity child in Map.Instance.Children )
					{
						PlayerResourceTowerBuilt( child as MapObject, null );
					}
				// Gives a nine-second delay before the first message.
				waitingForTowersToBeBuild = Simulation.TickTime + 9;
				
				state = States.Basic06_005;
			}

			if( state == States.Basic06_005 && waitingForTowersToBeBuild <= Simulation.TickTime )
			{
				state = States.Basic06_010;	
			}

			// Each block shows a box and parks the state at Idle. The box's callback then sets the
			// following state, giving 010, then 030, 040 and 055.
			if( state == States.Basic06_010 )
				{
					MakeMessageBoxNoPause( TextProvider.GetFromID( "01_Basic_06_Welcome" ), TextProvider.GetFromID( "Welcome_Headline" ), ( sender ) =>
					{
						state = States.Basic06_030;
					} );
					state = States.Idle;
				}
				if( state == States.Basic06_030 )
				{
					string message = string.Format( TextProvider.GetFromID( "01_Basic_06_TaskOne_02"), towerLimit);
					MakeMessageBox( message, TextProvider.GetFromID( "Task_Headline" ), ( sender ) =>
					 {
						 state = States.Basic06_040;
					 } );
					state = States.Idle;
				}
				if( state == States.Basic06_040 )
				{
					MakeMessageBox( TextProvider.GetFromID( "01_Basic_06_TaskOne_03" ), TextProvider.GetFromID( "Task_Headline" ), ( sender ) =>
					 {
						 state = States.Basic06_055;
					 } );
					state = States.Idle;
				}
				// The AI gets all four tower spells plus index 6. The player gets only
				// SpellTowerD_Damage and index 6.
				if( state == States.Basic06_055 )
				{
					AI.Spells[ (int)Towers.SpellTowerA_Speed ].Exists = true;
					AI.Spells[ (int)Towers.SpellTowerB_Neutralize ].Exists = true;
					AI.Spells[ (int)Towers.SpellTowerC_Protection ].Exists = true;
					AI.Spells[ (int)Towers.SpellTowerD_Damage ].Exists = true;
					AI.Spells[ 4 ].Exists = false;
					AI.Spells[ 5 ].Exists = false;
					AI.Spells[ 6 ].Exists = true;

					Player.Spells[ (int)Towers.SpellTowerA_Speed ].Exists = false;
					Player.Spells[ (int)Towers.SpellTowerB_Neutralize ].Exists = false;
					Player.Spells[ (int)Towers.SpellTowerC_Protection ].Exists = false;
					Player.Spells[ (int)Towers.SpellTowerD_Damage ].Exists = true;
					Player.Spells[ 4 ].Exists = false;
					Player.Spells[ 5 ].Exists = false;
					Player.Spells[ 6 ].Exists = true;
					

					state = States.Basic06_060;
				}
				// After this text the state stays Idle until the build handler sets Basic06_070.
				if( state == States.Basic06_060 )
				{
					string message = string.Format( TextProvider.GetFromID( "01_Basic_06_TaskOne_05" ), towerLimit );
					MakeTextBox( message, TextProvider.GetFromID( "Task_Headline" ) );
					state = States.Idle;
				}
				if( state == States.Basic06_070 )
				{
					ChallengeResultWindow.ShowStatistics( (ChallengeResultWindow.ShowStatisticsMode)int.MaxValue );
					ChallengeResultWindow.SetCurrentMissionWon( medal );
					state = States.Idle;
				}
				
		}

		/// <summary>
		/// Installed as CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType. Every path sets
		/// limit to 0 for either side and any tower index, and the early returns change nothing.
		/// </summary>
		private static void LimitTowerBuildings( int tower, bool player, ref int limit )
		{
			if( player )
			{
				if( tower == (int)Towers.SpellTowerA_Speed )
				{
					limit = 0;
					return;
				}
				limit = 0;
			}
			else
			{
				if( tower == (int)Towers.SpellTowerB_Neutralize )
				{
					limit = 0;
					return;
				}
				limit = 0;
			}
		}
}
}
