/*
 * Runs a capture-the-flag tutorial map as a state machine stepped on every game tick. The
 * constructor caps spell-tower building for both sides, starts both sides with no money and no
 * spells, and subscribes OnTick to the map's Tick event. OnTick reads the AI difficulty and then
 * shows a welcome box and two task boxes in turn. It then grants money and spells and watches flag
 * captures until one side has three. Each message box parks the machine in Idle, and its button
 * callback moves it to the next state.
 */
namespace MapScript
{
	using System;
	using Engine.EntitySystem;
	using Engine.MathEx;
	using Engine.MapSystem;
	using Engine.UISystem;
	using GameCommon;
	using GameEntities;
	using MapSciptFunctions;
	using Modules.CaptureTheFlag;
	using GameSpecific;


	#region Map enums

	/// <summary>
	/// Enumeration of all map states.
	/// </summary>
	enum States
	{
		Start,
		Init,
		Basic08_010,
		Basic08_020,
		Basic08_030,
		Basic08_040,
		Basic08_050,
		Basic08_060,
		Basic08_070,
		Idle,
	}

	enum Towers
	{
		SpellTowerA_Speed,
		SpellTowerB_Neutralize,
		SpellTowerC_Protection,
		SpellTowerD_Damage,
	}

	#endregion

	/// <summary>
	/// Map script of the map.
	/// </summary>
	[Initializable]
	class MapScript :
		MapSciptFunctions
	{
		/// <summary>
		/// The checks in OnTick are separate ifs with no else, so one tick can pass through several
		/// states, such as Start to Init, or Basic08_030 through Basic08_050.
		/// </summary>
		States state = States.Start;
		string medal = "";
		string taskDescription = "";

		/// <summary>
		/// Filled in by the Init state from the difficulty name. If no name matches, they keep
		/// their defaults and the AI gets no towers, no money for units and no spell 6.
		/// </summary>
		int aiNumberOfTowers;
		int aiMoneyForUnits;
		bool aiUnitAllowed;

		#region Initialization

		/// <summary>
		/// Constructor.
		/// </summary>
		public MapScript()
		{
			// The tower index is compared with the Towers enum. Damage towers are limited to 0 for
			// both sides, the player may build 1 of each other type, and the AI may build
			// aiNumberOfTowers, which is 1 only on Gold.
			CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = delegate( int tower, bool player, ref int limit )
			{
				if( player )
				{
					if( tower == (int)Towers.SpellTowerD_Damage )
						limit = 0;
					else
						limit = 1;
				}
				else
				{
					if( tower == (int)Towers.SpellTowerD_Damage )
						limit = 0;
					else
						limit = aiNumberOfTowers;
				}
			};

			// start map without money
			CutMoney( Player, 0 );
			// Spells stay disabled until Basic08_040 turns them back on, after the intro boxes are
			// closed.
			Player.Spells[ 0 ].Exists = false;
			Player.Spells[ 1 ].Exists = false;
			Player.Spells[ 2 ].Exists = false;
			Player.Spells[ 3 ].Exists = false;
			Player.Spells[ 4 ].Exists = false;
			Player.Spells[ 5 ].Exists = false;
			Player.Spells[ 6 ].Exists = false;

			CutMoney( AI, 0 );
			AI.Spells[ 0 ].Exists = false;
			AI.Spells[ 1 ].Exists = false;
			AI.Spells[ 2 ].Exists = false;
			AI.Spells[ 3 ].Exists = false;
			AI.Spells[ 4 ].Exists = false;
			AI.Spells[ 5 ].Exists = false;
			AI.Spells[ 6 ].Exists = false;

			// OnTick runs from this point on every tick.
			GameMap.Instance.Tick += OnTick;
		}

		#endregion

		#region Map script ticking

		/// <summary>
		/// This function is called every game tick.
		/// </summary>
		/// <param name="tickingGameMap">MapScript entity.</param>
		void OnTick( Entity tickingGameMap )
		{
			if( state == States.Start )
			{
				// Init waits until both sides exist, because it reads the AI's intellect and the
				// later states use Player and AI.
				if( Player != null && AI != null )
				{
					state = States.Init;
				}
			}
            
			if( state == States.Init )
			{
				AI ai = AI.Intellect as AI;

				// The difficulty checks are independent, so a name containing more than one of the
				// words takes the settings of the last match.
				if( ai.Difficulty.Name.Contains( "Bronze" ) )
				{
					medal = TextProvider.GetFromID( "Bronzemedal_Won" );
					taskDescription = TextProvider.GetFromID( "01_Basic_08_Task_01" );

					aiNumberOfTowers = 0;
					aiMoneyForUnits = 250;
					aiUnitAllowed = false;
				}
				if( ai.Difficulty.Name.Contains( "Silver" ) )
				{
					medal = TextProvider.GetFromID( "Silvermedal_Won" );
					taskDescription = TextProvider.GetFromID( "01_Basic_08_Task_01b" );

					aiNumberOfTowers = 0;
					aiMoneyForUnits = 350;
					aiUnitAllowed = true;
				}
				if( ai.Difficulty.Name.Contains( "Gold" ) )
				{
					medal = TextProvider.GetFromID( "Goldmedal_Won" );
					taskDescription = TextProvider.GetFromID( "01_Basic_08_Task_01c" );

					aiNumberOfTowers = 1;
					aiMoneyForUnits = 450;
					aiUnitAllowed = true;
				}

				MakeMessageBoxNoPause( TextProvider.GetFromID( "01_Basic_08_Welcome" ), TextProvider.GetFromID( "Welcome_Headline" ),
					delegate( EButton sender ) { state = States.Basic08_010; } );
				state = States.Idle;
			}
			if( state == States.Basic08_010 )
			{
				MakeMessageBoxNoPause( taskDescription, TextProvider.GetFromID( "Task_Headline" ),
					delegate( EButton sender ) { state = States.Basic08_020; } );
				state = States.Idle;
			}
			if( state == States.Basic08_020 )
			{
				MakeMessageBoxNoPause( TextProvider.GetFromID( "01_Basic_08_Task_02" ), TextProvider.GetFromID( "Task_Headline" ),
					delegate( EButton sender ) { state = States.Basic08_030; } );
				state = States.Idle;
			}

			if( state == States.Basic08_030 )
			{
				// This text box needs no button, so the machine moves on in the same tick.
				MakeTextBox( TextProvider.GetFromID( "01_Basic_08_Task_03" ), TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Basic08_040;
			}

			if( state == States.Basic08_040 )
			{
				ChallengeResultWindow.ShowStatistics( ChallengeResultWindow.ShowStatisticsMode.DontShow );

				CutMoney( Player, 450 );
				Player.Spells[ 0 ].Exists = true;
				Player.Spells[ 1 ].Exists = true;
				Player.Spells[ 2 ].Exists = true;
				Player.Spells[ 3 ].Exists = true;
				Player.Spells[ 4 ].Exists = true;
				Player.Spells[ 5 ].Exists = true;
				Player.Spells[ 6 ].Exists = true;

				// The AI's starting amount depends on difficulty: 250 on Bronze, 350 on Silver,
				// 450 on Gold.
				CutMoney( AI, aiMoneyForUnits );
				AI.Spells[ 0 ].Exists = true;
				AI.Spells[ 1 ].Exists = true;
				AI.Spells[ 2 ].Exists = true;
				AI.Spells[ 3 ].Exists = true;
				AI.Spells[ 4 ].Exists = true;
				AI.Spells[ 5 ].Exists = true;
				// Spell slot 6 is enabled for the AI only on Silver and Gold.
				AI.Spells[ 6 ].Exists = aiUnitAllowed;

				state = States.Basic08_050;
			}
			if( state == States.Basic08_050 )
			{
				//wait for events + checks
				if( PlayerFlag.FlagStand.Caps == 3 )
				{
					state = States.Basic08_070;
				}
				// This check runs after the player's, so if both sides reach three captures in the
				// same tick, the AI's result wins.
				if( AIFlag.FlagStand.Caps == 3 )
				{
					state = States.Basic08_060;
				}
			}

			if( state == States.Basic08_060 )
			{
				// Losing leaves the map without recording a medal.
				GameWorld.Instance.ExitMap();
				state = States.Idle;
			}

			if( state == States.Basic08_070 )
			{
				// Winning records the medal text chosen in Init.
				ChallengeResultWindow.SetCurrentMissionWon( medal );
				state = States.Idle;
			}
		}

		#endregion
	}
}
