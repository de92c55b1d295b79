/*
 * Runs a timed capture-the-flag tutorial as a state machine that advances on each map tick. The
 * constructor sets starting money, switches off the AI's spell slots 0 to 6 and the player's slots
 * 0 to 5, installs tower build limits, gathers fence objects by their TextUserData and then
 * subscribes OnTick. OnTick reads the AI difficulty to choose a capture target, a time limit and a
 * medal text. It then shows tutorial texts while waiting for the player's units to spawn and to
 * die, lowers the moving fences and starts a timer. The run ends either by marking the mission won
 * or by leaving the map.
 */
using System;
using System.Collections.Generic;
using Engine;
using Engine.MapSystem;
using Engine.UISystem;
using MapSciptFunctions;
using GameEntities;
using Modules.CaptureTheFlag;
using GameCommon;
using Engine.MathEx;
using GameSpecific;

namespace MapScript
{
	[Initializable]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
        /// <summary>
        /// OnTick tests these stages with separate if blocks rather than else-if, so one tick can
        /// pass through several of them; Init, for example, moves on to Basic02_010 and that block
        /// runs in the same tick.
        /// </summary>
        private enum States
		{
            Start = 0,
            Init,
            Basic02_010,
            Basic02_020,
            Basic02_030,
            Basic02_040,
            Basic02_050,
            Basic02_055,
            Basic02_060,
            Basic02_065,
            Basic02_070,
            Basic02_080,
            Basic02_090,
            Basic02_100,
            Basic02_110,
            Idle,
		}

        /// <summary>
        /// Gives names to the int tower index that LimitBuildingsPerType hands to its delegate; the
        /// index is cast straight to this enum.
        /// </summary>
        private enum Towers
        {
            SpellTowerA_Speed = 0,
            SpellTowerB_Neutralize,
            SpellTowerC_Protection,
            SpellTowerD_Damage,
        }
        
        public MapScript()
		{
            medal = "";

			CutMoney( AI, 0 );

            AI.Spells[0].Exists = false;
            AI.Spells[1].Exists = false;
            AI.Spells[2].Exists = false;
            AI.Spells[3].Exists = false;
            AI.Spells[4].Exists = false;
            AI.Spells[5].Exists = false;
            AI.Spells[6].Exists = false;

            CutMoney( Player, 45);

            Player.Spells[0].Exists = false;
            Player.Spells[1].Exists = false;
            Player.Spells[2].Exists = false;
            Player.Spells[3].Exists = false;
            Player.Spells[4].Exists = false;
            Player.Spells[5].Exists = false;
            Player.Spells[6].Exists = true;

            // This first limit allows one tower of each type for the player and none for the AI;
            // in each branch both switch arms set the same value. States Basic02_010 and
            // Basic02_030 replace this delegate.
            CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = delegate
            (int tower, bool player, ref int limit)
            {
                if ( player ) switch ( ( Towers )tower )
                    {
                        case Towers.SpellTowerB_Neutralize: limit = 1; break;
                        default: limit = 1; break;
                    }
                else switch ( ( Towers )tower )
                    {
                        case Towers.SpellTowerB_Neutralize: limit = 0; break;
                        default: limit = 0; break;
                    }
            };

            // Objects whose TextUserData contains "Moving" are the ones later lowered in
            // Basic02_060; an object whose text holds both "Moving" and "Fences" ends up in both
            // lists.
            fences = GetObjects( delegate( MapObject fence )
            {
                return ( fence.TextUserData != null && fence.TextUserData.Contains( "Moving" ) );
            } );

            staticFences = GetObjects( delegate( MapObject staticFence )
            {
                return ( staticFence.TextUserData != null && staticFence.TextUserData.Contains( "Fences" ) );
            } );

            // Both lists start visible, with particles hidden and SetPhysicsModel called with
            // true.
            foreach ( MapObject fence in fences )
            {
                fence.Visible = true;
                SetParticlesVisibility( fence, false );
                SetPhysicsModel( fence, true );
            }

            foreach ( MapObject fence in staticFences )
            {
                fence.Visible = true;
                SetParticlesVisibility( fence, false );
                SetPhysicsModel( fence, true );
            }

            // The handler is attached only after both lists are filled, because OnTick's fence
            // stage iterates them.
            GameMap.Instance.Tick += OnTick;
        }

        List<MapObject> fences;
        List<MapObject> staticFences;
        States state = States.Start;
        /// <summary>
        /// Makes sure only the first fence to finish moving advances the state; completions from
        /// the other fences change nothing.
        /// </summary>
        bool beenHere = false;
        int timeForTask = 0;
        int capsToWin = 0;
        string medal = "";
        string timeForTextInMinutes = "";

        void OnTick(Engine.EntitySystem.Entity tickingGameMap)
		{
			// The script does nothing until both Player and AI are available.
			if ( state == States.Start && Player != null && AI != null )
				state = States.Init;

            if ( state == States.Init )
            {
                // The three checks are independent; if no name contains Bronze, Silver or Gold,
                // capsToWin and timeForTask stay 0 and medal stays empty.
                if ( ( ( GameEntities.AI )AI.Intellect ).Difficulty.Name.Contains( "Bronze" ) )
                {
                    medal = TextProvider.GetFromID( "Bronzemedal_Won" );
                    capsToWin = 3;
                    timeForTask = 240;
                }

                if ( ( ( GameEntities.AI )AI.Intellect ).Difficulty.Name.Contains( "Silver" ) )
                {
                    medal = TextProvider.GetFromID( "Silvermedal_Won" );
                    capsToWin = 4;
                    timeForTask = 250;
                }

                if ( ( ( GameEntities.AI )AI.Intellect ).Difficulty.Name.Contains( "Gold" ) )
                {
                    medal = TextProvider.GetFromID( "Goldmedal_Won" );
                    capsToWin = 5;
                    timeForTask = 265;
                }

                // timeForTask / 60 is integer division done before the float cast. For 250 this
                // gives min 4 and sec 250 - 240 = 10, so "4:10"; 240 gives sec 0, which is padded
                // to "4:00".
                float min = ( float )( timeForTask / 60 );
                float sec = timeForTask - min * 60;
                timeForTextInMinutes = ( ( int )min ) + ":" + ( ( int )sec < 10 ? "0" : "" ) + ( ( int )sec ).ToString();

                MakeTextBox( TextProvider.GetFromID("01_Basic_02_Welcome" ), TextProvider.GetFromID( "Welcome_Headline" ));
                state = States.Basic02_010;
            }

			if ( state == States.Basic02_010 )
			{
                // This replacement runs on every tick while the state waits here. It lets the
                // player build only the neutralize tower; when player is false it leaves limit at
                // whatever value the caller passed in.
                CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = delegate
                ( int tower, bool player, ref int limit )
                {
                    if( player ) switch ( (Towers)tower )
                        {
                            case Towers.SpellTowerB_Neutralize : limit = 1; break;
                            default : limit = 0; break;
                        }
                };

                // Once the first unit appears, spell slot 0 of that unit is switched off. The cast
                // assumes the unit is a MagicianUnit.
                if ( Player.SpawnedUnits.Count > 0 )
				{
                    ((MagicianUnit)Player.SpawnedUnits[0]).Spells[0].Exists = false;
                    state = States.Basic02_020;
                }
            }

			// Only shows the next text, and falls through to Basic02_030 in the same tick.
			if ( state == States.Basic02_020 )
			{
                MakeTextBox( TextProvider.GetFromID("01_Basic_02_TaskOne_01" ), TextProvider.GetFromID( "Task_Headline") );
                state = States.Basic02_030;
			}

            // Waits until none of the player's spawned units are left, then allows only the
            // protection tower.
            if (state == States.Basic02_030 && Player.SpawnedUnits.Count == 0)
			{
                CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = delegate
                ( int tower, bool player, ref int limit )
                {
                    if( player ) switch ( (Towers)tower )
                        {
                            case Towers.SpellTowerC_Protection : limit = 1; break;
                            default : limit = 0; break;
                        }
                };
				MakeTextBox( TextProvider.GetFromID("01_Basic_02_TaskOne_02"), TextProvider.GetFromID( "Task_Headline" ) );
				state = States.Basic02_040;
			}

            // The same spell-slot removal is applied to the unit from the second tower.
            if (state == States.Basic02_040 && Player.SpawnedUnits.Count > 0 )
			{
                ((MagicianUnit)Player.SpawnedUnits[0]).Spells[0].Exists = false;
                MakeTextBox( TextProvider.GetFromID("01_Basic_02_TaskOne_03" ), TextProvider.GetFromID( "Task_Headline") );
				state = States.Basic02_050;
			}

            // Once that unit is gone too, the player loses money and spell slot 6, which had been
            // the only spell left from the constructor.
            if (state == States.Basic02_050 && Player.SpawnedUnits.Count == 0 )
            {
                MakeTextBox( TextProvider.GetFromID("01_Basic_02_TaskOne_03b" ), TextProvider.GetFromID( "Task_Headline") );
                CutMoney( Player, 50 );
                Player.Spells[6].Exists = false;
                state = States.Basic02_060;
            }

            // Starts every fence move in one pass and sets Idle straight away so the loop is not
            // run again; the Move callback later sets Basic02_070.
            if (state == States.Basic02_060 )
            {
                // The fences list was already filtered on "Moving", so the inner check repeats
                // that filter.
                foreach ( MapObject fence in fences )
                {
                    if ( fence.TextUserData != null && fence.TextUserData.Contains( "Moving" ) )
                    {
                        SetParticlesVisibility( fence, true );

                        // Each fence has physics off and particles on while it moves down by the
                        // offset, and the completion callback hides its particles again.
                        SetPhysicsModel( fence, false );

                        this.Move( fence, new Vec3( 0.0f, 0.0f, -0.05f ), delegate( MapObject movedFence )
                        {
                            SetParticlesVisibility( movedFence, false );

                            if ( !beenHere )
                            {
                                beenHere = true;
                                state = States.Basic02_070;
                            }
                        } );
                    }
                }

                state = States.Idle;
            }

            if ( state == States.Basic02_070 )
            {

                string text = String.Format( TextProvider.GetFromID( "01_Basic_02_TaskOne_04" ), timeForTextInMinutes, capsToWin );
                // The state stays Idle until the button callback sets Basic02_080.
                MakeMessageBox( text, TextProvider.GetFromID( "Task_Headline" ), delegate( EButton sender ) { state = States.Basic02_080; } );
                state = States.Idle;

            }

            // If Timer is not yet above zero, the state stays here and this whole block, including
            // the text box and timer display, runs again on the next tick.
            if ( state == States.Basic02_080 )
            {
                ChallengeResultWindow.ShowStatistics( ChallengeResultWindow.ShowStatisticsMode.Info );
                Player.Spells[0].Exists = true;

                string text = String.Format( TextProvider.GetFromID( "01_Basic_02_TaskOne_05" ), capsToWin );
                MakeTextBox( text, TextProvider.GetFromID( "Task_Headline" ) );
                ShowTimerGUI( timeForTask );

                if ( Timer > 0 )
                {
                    state = States.Basic02_090;
                }

            }


            if ( state == States.Basic02_090 )
            {
               
                foreach ( Flag flag in Flag.Flags )
                {
                    // A win is reached when any one flag stand's capture count equals capsToWin
                    // exactly, not when it goes above it.
                    if ( flag.FlagStand.Caps == capsToWin )
                    {
                        HideTimerGUI();
                        state = States.Basic02_110;
                    }
                }

                // The capture check runs first, so if the target is reached on the same tick the
                // timer runs out, the win state stays.
                if ( Timer <= 0 && state != States.Basic02_110 )
                {
                    HideTimerGUI();
                    state = States.Basic02_100;
                }

            }

            // Time ran out before the target was reached, so the map is left at once.
            if ( state == States.Basic02_100 )
            {
                GameWorld.Instance.ExitMap();
                state = States.Idle;
            }

            // Marks the mission won with the medal text chosen at Init. That text stays empty when
            // the difficulty name contains none of the three medal words.
            if ( state == States.Basic02_110 )
            {
                ChallengeResultWindow.SetCurrentMissionWon( medal );
                state = States.Idle;
            }

		}
	}
}
