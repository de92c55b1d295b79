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
			public Converter<object[], MapObject> MessageSender;
			public Converter<MapObject, FactionType> FactionConverter;
			public Converter<MapObject, ColorValue> ColorConverter;
			public Converter<MapObject, string> LabelOf;
			public Converter<MapObject, string> CarrierNameConverter;
			public List<SoundCollectionItem> SoundItems;
			public object FlagKey;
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
				Owner.lastDropPosition = GetPosition( (MapObject)sender );

				Unit unit = (Unit)sender;

				bool ownFaction = Owner.ownControlledObject != null &&
					GetUnitFaction( unit ) == GetUnitFaction( Owner.ownControlledObject );

				if( !ownFaction && WinConditions.FactionNames != null && GetUnitFaction( unit ) != null )
					ownFaction = TextEquals( GetFactionName( GetUnitFaction( unit ) ), WinConditions.FactionNames[ 0 ][ 0 ] );

				string section = TextDecoder.DecodeBase64Unicode( "RQB2AGUAbgB0AE0AZQBzAHMAYQBnAGUAcwA=" );

				if( ownFaction )
				{
					string key = TextDecoder.DecodeBase64Unicode( "RQBuAGUAbQB5AEYAbABhAGcARAByAG8AcABwAGUAZAA=" );
					string message = Translate( GetLanguageManager(), section, key );

					if( !IsTextEmpty( message ) && TextDiffers( key, message ) )
						AddOwnerMessage( Owner, FormatText( message,
							LabelOf( (MapObject)sender ),
							CarrierNameConverter( (MapObject)sender ) ),
							ColorConverter( (MapObject)sender ) );

					MessageSender( new object[] { GetPosition( (MapObject)sender ),
						GetSoundName( Owner.EnemyFlagDropped ),
						FactionConverter( (MapObject)sender ) } );

					SoundItems.RemoveAll( IsStaleEnemyFlagSound );
					SoundItems.RemoveAll( IsEnemyFlagDropSound );
					SoundItems.Add( Owner.EnemyFlagDropped );
				}
				else
				{
					string message = Translate( GetLanguageManager(), section, "OwnFlagWarning" );

					if( !IsTextEmpty( message ) && TextDiffers( "OwnFlagWarning", message ) )
						AddOwnerMessage( Owner, FormatText( message,
							LabelOf( (MapObject)sender ),
							CarrierNameConverter( (MapObject)sender ) ),
							ColorConverter( (MapObject)sender ) );

					MessageSender( new object[] { GetPosition( (MapObject)sender ),
						GetSoundName( Owner.OwnFlagDropped ),
						FactionConverter( (MapObject)sender ) } );

					SoundItems.RemoveAll( IsStaleOwnFlagSound );
					SoundItems.RemoveAll( IsOwnFlagDropSound );
					SoundItems.Add( Owner.OwnFlagDropped );
				}
			}

			public void RefreshFlagStands( object sender )
			{
				if( IsExpired( GetUpdateTime() ) )
					return;

				if( IsNotANumber( GetUpdateTime() ) )
					return;

				List<FlagStand> stands = new List<FlagStand>();

				for( int i = 0; i < Flag.Flags.Count; i++ )
					stands.Add( Flag.Flags[ i ].FlagStand );

				if( WinConditions.FactionNames != null )
				{
					for( int factionNameIndex = 0; factionNameIndex < WinConditions.FactionNames.Length; factionNameIndex++ )
					{
						for( int i = 0; i < stands.Count; i++ )
						{
							string factionName;
							if( GetStandFaction( stands[ i ] ) != null )
								factionName = GetFactionName( GetStandFaction( stands[ i ] ) );
							else
								factionName = LabelOf( (MapObject)stands[ i ] );

							if( TextDiffers( factionName, WinConditions.FactionNames[ factionNameIndex ][ 0 ] ) )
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
					EControl standControl = FindControl( GetHudControls( Owner ),
						ConcatName( TextDecoder.DecodeBase64Unicode( "XwA=" ), i ) );

					if( standControl != null )
					{
						SetControlText( standControl, stands[ i ].Caps.ToString() );

						foreach( EControl ec in (EControl.ControlCollection)GetChildControls( standControl ) )
						{
							if( AsImage( ec ) != null )
								SetControlColor( ec, GetFactionColorValue( GetStandFaction( stands[ i ] ) ) );
						}
					}
				}

				SetDisplayVisible( Owner, true );
			}

			public void HandleFlagCapture( Flag sender, Unit enemy, int factionNumber )
			{
				if( enemy != null )
				{
					ApplyFlagKey( enemy, FlagKey );

					string section = TextDecoder.DecodeBase64Unicode( "RQB2AGUAbgB0AE0AZQBzAHMAYQBnAGUAcwA=" );

					foreach( Flag f in Flag.Flags )
					{
						if( GetFlagFaction( f ) != GetUnitFaction( enemy ) )
							continue;

						bool ownStand = Owner.ownControlledObject != null &&
							GetStandFaction( sender.FlagStand ) == GetUnitFaction( Owner.ownControlledObject );

						if( !ownStand && WinConditions.FactionNames != null )
							ownStand = TextEquals( GetFactionName( GetStandFaction( sender.FlagStand ) ), WinConditions.FactionNames[ 0 ][ 0 ] );

						if( ownStand )
						{
							string message = Translate( GetLanguageManager(), section, "OwnFlagCaptured" );

							if( !IsTextEmpty( message ) && TextDiffers( "OwnFlagCaptured", message ) )
								AddOwnerMessage( Owner, FormatText( message,
									LabelOf( (MapObject)sender.FlagStand ),
									CarrierNameConverter( (MapObject)enemy ) ),
									ColorConverter( (MapObject)enemy ) );

							MessageSender( new object[] { GetPosition( f ),
								GetSoundName( Owner.OwnFlagCapped ),
								FactionConverter( (MapObject)enemy ) } );

							SoundItems.RemoveAll( IsStaleOwnCaptureSound );
							SoundItems.RemoveAll( IsOwnCaptureSound );
							SoundItems.Add( Owner.OwnFlagCapped );
						}
						else
						{
							string message = Translate( GetLanguageManager(), section, "OwnFlagAttackedByEnemy" );

							if( !IsTextEmpty( message ) && TextDiffers( "OwnFlagAttackedByEnemy", message ) )
								AddOwnerMessage( Owner, FormatText( message,
									LabelOf( (MapObject)sender.FlagStand ),
									CarrierNameConverter( (MapObject)enemy ) ),
									ColorConverter( (MapObject)enemy ) );

							MessageSender( new object[] { GetPosition( f ),
								GetSoundName( Owner.EnemyFlagCapped ),
								FactionConverter( (MapObject)enemy ) } );

							SoundItems.RemoveAll( IsStaleEnemyCaptureSound );
							SoundItems.RemoveAll( IsEnemyCaptureSound );
							SoundItems.Add( Owner.EnemyFlagCapped );
						}

						break;
					}
				}

				FinishedCallback( null );
			}
		}
	#endregion
	}
}
