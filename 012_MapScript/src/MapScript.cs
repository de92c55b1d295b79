/*
 * Runs a timed challenge map as a state machine driven by the game map's tick. The constructor
 * switches off spells 0 to 6 of both sides and hooks OnTick. Each tick, OnTick moves the States
 * value through a welcome box, a spell unlock and an advice box into a loop that marks both sides'
 * Hunter units for deletion each time the timer runs out. The loop ends when a flag stand reaches
 * three caps: the AIFlag stand exits the map, and the PlayerFlag stand reports the win with the
 * medal chosen from the AI difficulty.
 */
namespace MapScript
{
	using System;
	using Engine;
	using Engine.EntitySystem;
	using GameCommon;
	using GameEntities;
	using GameSpecific;
	using Engine.UISystem;
	using MapSciptFunctions;

	[GameCommon.Initializable]
	//Classname schould always be "MapScript"
	class MapScript : global::MapSciptFunctions.MapSciptFunctions
	{
		/// <summary>
		/// Starts at Start, the enum default, and is changed only by OnTick and the welcome
		/// button's delegate.
		/// </summary>
		States state;

		int capsToWinMission = 0;
		/// <summary>
		/// Seconds handed to ShowTimerGUI for every countdown; Init sets it to 90.
		/// </summary>
		float timeToDeleteSomething = 0;

		enum States
		{
			Start,
			Init,
			Delete01_010,
			Delete01_020,
			Delete01_030,
			Delete01_040,
			Delete01_050,
			Delete01_060,
			Delete01_070,
			Delete01_080,
			Delete01_090,
			Idle,
		}
		/// <summary>
		/// Stays empty if the difficulty name contains none of the three words checked in Init.
		/// </summary>
		string medal = "";

		/// <summary>
		/// The spells stay off until the welcome box is dismissed, when Delete01_020 turns the same
		/// indices back on.
		/// </summary>
		public MapScript()
		{
			AI.Spells[ 0 ].Exists = false;
			AI.Spells[ 1 ].Exists = false;
			AI.Spells[ 2 ].Exists = false;
			AI.Spells[ 3 ].Exists = false;
			AI.Spells[ 4 ].Exists = false;
			AI.Spells[ 5 ].Exists = false;
			AI.Spells[ 6 ].Exists = false;
			Player.Spells[ 0 ].Exists = false;
			Player.Spells[ 1 ].Exists = false;
			Player.Spells[ 2 ].Exists = false;
			Player.Spells[ 3 ].Exists = false;
			Player.Spells[ 4 ].Exists = false;
			Player.Spells[ 5 ].Exists = false;
			Player.Spells[ 6 ].Exists = false;
			GameMap.Instance.Tick += new Entity.TickDelegate( OnTick );
		}

		/// <summary>
		/// These are separate ifs, not else-ifs, so one tick can run several steps. For example,
		/// the first tick with Player and AI set goes Start, Init, Delete01_010 and then rests in
		/// Idle.
		/// </summary>
		private void OnTick( Entity tickingGameMap )
		{
			if( state == States.Start && Player != null && AI != null )
			{
				state = States.Init;
			}
			if( state == States.Init )
			{
				ChallengeResultWindow.ShowStatistics( ChallengeResultWindow.ShowStatisticsMode.All );

				timeToDeleteSomething = 90;
				capsToWinMission = 3;
				ShowTimerGUI( timeToDeleteSomething );

				// Assign a medal depending on the difficulty of the AI
				if( ( (AI)AI.Intellect ).Difficulty.Name.Contains( "Bronze" ) )
				{
					medal = TextProvider.GetFromID( "Bronzemedal_Won" );
				}
				// Later checks override earlier ones, so a name containing both Silver and Gold
				// gets the gold text.
				if( ( (AI)AI.Intellect ).Difficulty.Name.Contains( "Silver" ) )
				{
					medal = TextProvider.GetFromID( "Silvermedal_Won" );
				}
				if( ( (AI)AI.Intellect ).Difficulty.Name.Contains( "Gold" ) )
				{
					medal = TextProvider.GetFromID( "Goldmedal_Won" );
				}

				state = States.Delete01_010;
			}
			if( state == States.Delete01_010 )
			{
				string myText = TextProvider.GetFromID( "09_DeleteMode_Welcome" );
				string headline = TextProvider.GetFromID( "Welcome_Headline" );
				// Only this click leaves Idle, so no cap or timer checks run while the box is
				// open.
				EButton.ClickDelegate buttonProcessing = delegate ( EButton sender )
				{
					state = States.Delete01_020;
				};
				MakeMessageBox( myText, headline, buttonProcessing );
				state = States.Idle;
			}
			if( state == States.Delete01_020 )
			{
				AI.Spells[ 0 ].Exists = true;
				AI.Spells[ 1 ].Exists = true;
				AI.Spells[ 2 ].Exists = true;
				AI.Spells[ 3 ].Exists = true;
				AI.Spells[ 4 ].Exists = true;
				AI.Spells[ 5 ].Exists = true;
				AI.Spells[ 6 ].Exists = true;
				Player.Spells[ 0 ].Exists = true;
				Player.Spells[ 1 ].Exists = true;
				Player.Spells[ 2 ].Exists = true;
				Player.Spells[ 3 ].Exists = true;
				Player.Spells[ 4 ].Exists = true;
				Player.Spells[ 5 ].Exists = true;
				Player.Spells[ 6 ].Exists = true;

				state = States.Delete01_030;
			}
			if( state == States.Delete01_030 )
			{
				MakeTextBox( TextProvider.GetFromID( "09_DeleteMode_01_Info" ), TextProvider.GetFromID( "Advice_Headline" ) );
				state = States.Delete01_040;
			}
			if( state == States.Delete01_040 )
			{
				// If both stands reach 3 in the same tick, the PlayerFlag check assigns last and
				// wins.
				if( AIFlag.FlagStand.Caps == capsToWinMission )
				{
					state = States.Delete01_080;
				}
				if( PlayerFlag.FlagStand.Caps == capsToWinMission )
				{
					state = States.Delete01_090;
				}

				// This check also runs after a cap match, so an expired timer in that tick sends
				// the state to Delete01_050 instead. The cap is seen again once the state is back
				// in Delete01_040.
				if( Timer <= 0 )
				{
					ShowTimerGUI( timeToDeleteSomething );
					state = States.Delete01_050;
				}
			}
			if( state == States.Delete01_050 )
			{
				//delete Hunter
				string[] deleteClasses = { "Hunter" };

				// Matching units are only flagged with SetShouldDelete, and the state then returns
				// to Delete01_040 to wait for the next countdown.
				foreach( string typeName in deleteClasses )
				{
					for( int i = 0; i < Player.SpawnedUnits.Count; i++ )
					{
						if( Player.SpawnedUnits[ i ].Type.Name == typeName )
						{
							Player.SpawnedUnits[ i ].SetShouldDelete();
						}
					}
					for( int i = 0; i < AI.SpawnedUnits.Count; i++ )
					{
						if( AI.SpawnedUnits[ i ].Type.Name == typeName )
						{
							AI.SpawnedUnits[ i ].SetShouldDelete();
						}
					}
				}

				state = States.Delete01_040;
			}
			if( state == States.Delete01_080 )
			{
				GameWorld.Instance.ExitMap();
				state = States.Idle;
			}
			if( state == States.Delete01_090 )
			{
				ChallengeResultWindow.SetCurrentMissionWon( medal );
				state = States.Idle;
			}
		}
	}
}
