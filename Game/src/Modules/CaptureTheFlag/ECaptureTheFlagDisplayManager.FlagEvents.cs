/*
 * Declares the state that DisplayState shares with its event handlers and adds the flag-specific
 * handlers. These handle a dropped flag, refresh the flag-stand HUD slots, and handle a flag
 * capture. The converter fields turn a map object into a faction, colour, label or carrier name,
 * and MessageSender carries each sound message. The handlers call these delegates directly, so
 * each one must be assigned before an event fires. SoundItems is the running list of recorded
 * sound items: handlers clear the matching categories and then add the new item, and
 * HandleFlagCapture always finishes by calling FinishedCallback.
 */
using System;
using System.Collections.Generic;
using Engine;
using Engine.Renderer;
using Engine.MathEx;
using Engine.EntitySystem;
using Engine.UISystem;
using Engine.MapSystem;
using Engine.Utils;
using Engine.SoundSystem;
using GameCommon;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	public partial class ECaptureTheFlagDisplayManager : EMessageDisplay.MSender
	{
	#region CaptureTheFlagDisplayManager

		private sealed partial class DisplayState
		{
			/// <summary>
			/// Receives an array of position, sound map object and faction, in that order, for each
			/// sound message.
			/// </summary>
			public Converter<object[], MapObject> MessageSender;
			public Converter<MapObject, FactionType> FactionConverter;
			public Converter<MapObject, ColorValue> ColorConverter;
			public Converter<MapObject, string> LabelOf;
			public Converter<MapObject, string> CarrierNameConverter;
			/// <summary>
			/// Handlers remove the entries matched by their predicates before adding, so each event
			/// replaces the earlier entries of its own category.
			/// </summary>
			public List<SoundCollectionItem> SoundItems;
			public object FlagKey;
			/// <summary>
			/// Called with null at the end of every HandleFlagCapture call, including calls where
			/// enemy is null.
			/// </summary>
			public Action<object> FinishedCallback;
			public object ReturnedFlagSound;
			public object FlagCapturedSound;
			public object StandSound;
			public object ExtraSound;
			public object TimerSound;
			public object BannerSound;
			public object FlagStandOwner;
			public object FlagStandLabel;
			public object CarrierSound;
			public object ResetSound;
			public object SpawnSound;
			public object RespawnSound;
			public object DropSound;
			public object PickupSound;
			public object VictorySound;
			public object DefeatSound;
			public object AlertSound;
			public ECaptureTheFlagDisplayManager Owner;

			public void HandleUnitFlagEvents( Entity sender )
			{
				// The drop position is stored before anything else. The casts require sender to be
				// a Unit; any other entity throws here or on the next line.
				Owner.lastDropPosition = GetMapObjectPosition( (MapObject)sender );

				Unit unit = (Unit)sender;

				bool ownFaction = Owner.PlayerUnit != null &&
					GetUnitFaction( unit ) == GetUnitFaction( Owner.PlayerUnit );

				// The faction-name fallback runs only when the direct faction comparison failed
				// and the unit has a faction.
				if( !ownFaction && WinConditions.FactionNames != null && GetUnitFaction( unit ) != null )
					ownFaction = NamesEqual( GetEntityTypeName( GetUnitFaction( unit ) ), WinConditions.FactionNames[ 0 ][ 0 ] );

				string section = TextDecoder.DecodeBase64Unicode( "RQB2AGUAbgB0AE0AZQBzAHMAYQBnAGUAcwA=" );

				// An own-faction carrier dropping a flag selects the EnemyFlagDropped sound, and
				// any other carrier selects OwnFlagDropped.
				if( ownFaction )
				{
					string key = TextDecoder.DecodeBase64Unicode( "RQBuAGUAbQB5AEYAbABhAGcARAByAG8AcABwAGUAZAA=" );
					string message = (string)TranslateText( GetLanguageManager(), section, key );

					if( !IsTextEmpty( message ) && TextNotEqual( key, message ) )
						SendColoredMessage( Owner, FormatText( message,
							LabelOf( (MapObject)sender ),
							CarrierNameConverter( (MapObject)sender ) ),
							ColorConverter( (MapObject)sender ) );

					MessageSender( new object[] { GetMapObjectPosition( (MapObject)sender ),
						GetCollectionMapObject( Owner.EnemyFlagDropped ),
						FactionConverter( (MapObject)sender ) } );

					// Two predicates clear older drop-related entries before the new drop sound is
					// recorded.
					SoundItems.RemoveAll( IsStaleEnemyFlagSound );
					SoundItems.RemoveAll( IsEnemyFlagDropSound );
					SoundItems.Add( Owner.EnemyFlagDropped );
				}
				else
				{
					// The literal key is used both for the lookup and for the echo check, so a
					// missing translation shows nothing.
					string message = (string)TranslateText( GetLanguageManager(), section, "OwnFlagWarning" );

					if( !IsTextEmpty( message ) && TextNotEqual( "OwnFlagWarning", message ) )
						SendColoredMessage( Owner, FormatText( message,
							LabelOf( (MapObject)sender ),
							CarrierNameConverter( (MapObject)sender ) ),
							ColorConverter( (MapObject)sender ) );

					MessageSender( new object[] { GetMapObjectPosition( (MapObject)sender ),
						GetCollectionMapObject( Owner.OwnFlagDropped ),
						FactionConverter( (MapObject)sender ) } );

					SoundItems.RemoveAll( IsStaleOwnFlagSound );
					SoundItems.RemoveAll( IsOwnFlagDropSound );
					SoundItems.Add( Owner.OwnFlagDropped );
				}
			}

			public void RefreshFlagStands( object sender )
			{
				// Nothing refreshes while the stand-off timer has expired or is NaN.
				if( IsExpired( GetStandOffTimer() ) )
					return;

				if( IsNotANumber( GetStandOffTimer() ) )
					return;

				List<FlagStand> stands = new List<FlagStand>();

				// Flags without a stand are skipped, so stands can hold fewer entries than
				// Flag.Flags.
				for( int i = 0; i < Flag.Flags.Count; i++ )
					if( Flag.Flags[ i ].FlagStand != null )
						stands.Add( Flag.Flags[ i ].FlagStand );

				// For each faction name, every stand whose faction name differs is moved to the
				// front; moving index i to 0 leaves later indices unchanged, so each stand is
				// visited once per pass. Example with factions [A, B] and stands [a, b]: the pass
				// for A gives [b, a], and the pass for B moves a to the front, giving [a, b].
				if( WinConditions.FactionNames != null )
				{
					for( int factionNameIndex = 0; factionNameIndex < WinConditions.FactionNames.Length; factionNameIndex++ )
					{
						for( int i = 0; i < stands.Count; i++ )
						{
							string factionName;
							// A stand without a faction is matched by its label instead of a
							// faction type name.
							if( GetFaction( stands[ i ] ) != null )
								factionName = (string)GetEntityTypeName( GetFaction( stands[ i ] ) );
							else
								factionName = LabelOf( (MapObject)stands[ i ] );

							if( TextNotEqual( factionName, WinConditions.FactionNames[ factionNameIndex ][ 0 ] ) )
							{
								FlagStand tempStand = stands[ i ];
								stands.RemoveAt( i );
								stands.Insert( 0, tempStand );
							}
						}
					}
				}

				for( int i = 0; i < stands.Count; i++ )
				{
					// The control name is a fixed prefix plus the index, so the i-th stand after
					// sorting fills HUD slot i; a slot with no control is skipped.
					EControl standControl = FindControl( GetHudControls( Owner ),
						ConcatName( TextDecoder.DecodeBase64Unicode( "XwA=" ), i ) );

					if( standControl != null )
					{
						// The slot text is the stand's Caps count.
						SetControlText( standControl, stands[ i ].Caps.ToString() );

						foreach( EControl child in (EControl.ControlCollection)GetChildControls( standControl ) )
						{
							// Only image children take the faction colour; other children keep
							// their own colour.
							if( AsImage( child ) != null )
								SetControlColor( child, GetFactionColor( GetFaction( stands[ i ] ) ) );
						}
					}
				}

				// The owner is made visible even when no slot control was found.
				SetControlVisible( Owner, true );
			}

			public void HandleFlagCapture( Flag sender, Unit enemy, int factionNumber )
			{
				if( enemy != null )
				{
					// The FlagKey tick handler is attached to the capturing unit before any
					// message is chosen.
					AddTickHandler( enemy, FlagKey );

					string section = TextDecoder.DecodeBase64Unicode( "RQB2AGUAbgB0AE0AZQBzAHMAYQBnAGUAcwA=" );

					foreach( Flag flag in Flag.Flags )
					{
						// Only the first flag whose faction matches the capturer's faction is
						// used; if none matches, no message or sound is sent.
						if( GetFaction( flag ) != GetUnitFaction( enemy ) )
							continue;

						// Ownership comes from the stand of the sender flag, not the loop flag;
						// the loop flag supplies only the sound position.
						bool ownStand = Owner.PlayerUnit != null &&
							GetFaction( sender.FlagStand ) == GetUnitFaction( Owner.PlayerUnit );

						if( !ownStand && WinConditions.FactionNames != null )
							ownStand = NamesEqual( GetEntityTypeName( GetFaction( sender.FlagStand ) ), WinConditions.FactionNames[ 0 ][ 0 ] );

						if( ownStand )
						{
							string message = (string)TranslateText( GetLanguageManager(), section, "OwnFlagCaptured" );

							if( !IsTextEmpty( message ) && TextNotEqual( "OwnFlagCaptured", message ) )
								SendColoredMessage( Owner, FormatText( message,
									LabelOf( (MapObject)sender.FlagStand ),
									CarrierNameConverter( (MapObject)enemy ) ),
									ColorConverter( (MapObject)enemy ) );

							MessageSender( new object[] { GetMapObjectPosition( flag ),
								GetCollectionMapObject( Owner.OwnFlagCapped ),
								FactionConverter( (MapObject)enemy ) } );

							SoundItems.RemoveAll( IsStaleOwnCaptureSound );
							SoundItems.RemoveAll( IsOwnCaptureSound );
							SoundItems.Add( Owner.OwnFlagCapped );
						}
						else
						{
							string message = (string)TranslateText( GetLanguageManager(), section, "OwnFlagAttackedByEnemy" );

							if( !IsTextEmpty( message ) && TextNotEqual( "OwnFlagAttackedByEnemy", message ) )
								SendColoredMessage( Owner, FormatText( message,
									LabelOf( (MapObject)sender.FlagStand ),
									CarrierNameConverter( (MapObject)enemy ) ),
									ColorConverter( (MapObject)enemy ) );

							MessageSender( new object[] { GetMapObjectPosition( flag ),
								GetCollectionMapObject( Owner.EnemyFlagCapped ),
								FactionConverter( (MapObject)enemy ) } );

							SoundItems.RemoveAll( IsStaleEnemyCaptureSound );
							SoundItems.RemoveAll( IsEnemyCaptureSound );
							SoundItems.Add( Owner.EnemyFlagCapped );
						}

						// The loop stops after the first matching flag, so a capture reports at
						// most once.
						break;
					}
				}

				FinishedCallback( null );
			}
		}
	#endregion
	}
}
