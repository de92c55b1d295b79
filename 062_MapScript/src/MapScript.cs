/*
 * Runs a test-center map as a state machine driven by the map's Tick event, after the constructor
 * hides the player's seven spells. Once Player and AI exist, the mission is marked won and a
 * welcome message box is shown. The machine then waits in Idle until the box's button moves it on.
 * Then the spells return and a GUI is loaded whose buttons make a named building cast spells or
 * clear units and towers.
 */
using System;
using System.Collections.Generic;
using GameCommon;
using GameEntities;
using Engine;
using Engine.MapSystem;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.UISystem;
using Engine.Utils;
using Engine.Renderer;
using Engine.FileSystem;
using MapSciptFunctions;

namespace MapScript
{
	[GameCommon.Initializable]
	class MapScript : MapSciptFunctions.MapSciptFunctions
	{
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

			GameMap.Instance.Tick += OnTick;
		}

		enum States
		{
			Start,
			Init,
			TestCenter_010,
			TestCenter_015,
			TestCenter_017,
			TestCenter_020,
			TestCenter_030,
			TestCenter_040,
			TestCenter_050,
			Idle,
		}

		/// <summary>
		/// The state only moves forward, and once in Idle it changes only through the message box
		/// callback.
		/// </summary>
		States state = States.Start;

		void OnTick( Entity tickingGameMap )
		{
			if( state == States.Start && Player != null && AI != null )
				state = States.Init;


			// These checks are separate ifs, not else-ifs, so Init and TestCenter_015 run in the
			// same tick, as do TestCenter_017 and TestCenter_020.
			if( state == States.Init )
			{
				GameSpecific.ChallengeResultWindow.SetCurrentMissionWon( null );

				state = States.TestCenter_015;
			}


			if( state == States.TestCenter_015 )
			{
				string text = GameEntities.TextProvider.GetFromID( "TestCenter_Welcome" );
				string heading = GameEntities.TextProvider.GetFromID( "Description_Headline" );
				this.MakeMessageBox( text, heading, delegate( EButton sender )
				{
					state = States.TestCenter_017;
				} );
				// This is set right away so later ticks don't open the box again while it waits
				// for a click.
				state = States.Idle;
			}



			if( state == States.TestCenter_017 )
			{
				CutMoney( AI, 450 );

				Player.Spells[0].Exists = true;
				Player.Spells[1].Exists = true;
				Player.Spells[2].Exists = true;
				Player.Spells[3].Exists = true;
				Player.Spells[4].Exists = true;
				Player.Spells[5].Exists = true;
				Player.Spells[6].Exists = true;

				state = States.TestCenter_020;
			}

			if( state == States.TestCenter_020 )
			{
				EControl control = ControlDeclarationManager.Instance.CreateControl( Map.Instance.GetVirtualFileDirectory() + @"\EnemyTestCenter.gui" );
				ScreenControlManager.Instance.Controls.Add( control );

				for( int j = 0; j <= 6; j++ )
				{
					// This is a per-iteration copy, since the handlers would otherwise share j and
					// all see 7 after the loop.
					int spellIndex = j;
					( control.Controls[spellIndex] as EButton ).Click += delegate( EButton Taster )
					{
						// A cast is allowed while 10 or fewer units are spawned, so with exactly
						// 10 units one more click still casts.
						if( AI.SpawnedUnits.Count <= 10 )
						{
							CutMoney( AI, 450 );
							( Entities.Instance.GetByName( "ProductionBuilding_1" ) as GameEntities.MagicianUnit ).Spells[spellIndex].Perform();
						}
					};
				}

				( control.Controls[7] as EButton ).Click += delegate( EButton Taster )
				{
					// Matches are gathered first and marked afterwards, which keeps the marking
					// out of the Children enumeration.
					List<Entity> list = new List<Entity>();
					foreach( Entity entity in Map.Instance.Children )
					{
						if( entity is GameEntities.Unit && ( entity as GameEntities.Unit ).Intellect is GameEntities.OrderableAI )
						{
							list.Add( entity );
						}
					}
					foreach( Entity entity in list )
					{
						{
							entity.SetShouldDelete();
						}
					}
				};
				( control.Controls[8] as EButton ).Click += delegate( EButton Taster )
				{
					List<Entity> list = new List<Entity>();
					foreach( Entity entity in Map.Instance.Children )
					{
						if( entity is GameEntities.MagicianUnit && entity.Type.Name.Contains( "Tower" ) )
						{
							list.Add( entity );
						}
					}
					foreach( Entity entity in list )
					{
						{
							entity.SetShouldDelete();
						}
					}
				};

				state = States.Idle;
			}


		}



	}





}
