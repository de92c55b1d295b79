using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.SoundSystem;
using Engine.UISystem;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	/// <summary>
	/// The core of the display: while attached it listens to the flags, the production buildings and
	/// the spawn spells, shows their event messages, creates the events' map objects, keeps the caps
	/// display and plays the queued event sounds one after another in its channel group.
	/// </summary>
	public partial class ECaptureTheFlagDisplayManager
	{
		internal static ChannelGroup channelGroup;

		SoundMapObjectCollectionItem ownFlagDropped = new SoundMapObjectCollectionItem();
		SoundMapObjectCollectionItem enemyFlagDropped = new SoundMapObjectCollectionItem();
		SoundMapObjectCollectionItem ownFlagCapped = new SoundMapObjectCollectionItem();
		SoundMapObjectCollectionItem enemyFlagCapped = new SoundMapObjectCollectionItem();
		SoundMapObjectCollectionItem ownPowerPlantRebuilt = new SoundMapObjectCollectionItem();
		SoundMapObjectCollectionItem enemyPowerPlantRebuilt = new SoundMapObjectCollectionItem();
		SoundMapObjectCollectionItem ownTriesToReturn = new SoundMapObjectCollectionItem();
		SoundMapObjectCollectionItem enemyTriesToReturn = new SoundMapObjectCollectionItem();
		SoundMapObjectCollectionItem ownUnitBuilt = new SoundMapObjectCollectionItem();
		SoundMapObjectCollectionItem standOffTimerReset = new SoundMapObjectCollectionItem();
		SoundCollectionItem ownWon = new SoundCollectionItem();
		SoundCollectionItem enemyWon = new SoundCollectionItem();
		SoundCollection<SoundMapObjectCoefficientCollectionItem> ownPowerPlantLifeCoefficient = new SoundCollection<SoundMapObjectCoefficientCollectionItem>();
		SoundCollection<SoundMapObjectCoefficientCollectionItem> standOffTimerElapsedCoefficient = new SoundCollection<SoundMapObjectCoefficientCollectionItem>();

		/// <summary>The event sounds waiting to be played, the first next.</summary>
		internal readonly List<SoundCollectionItem> soundItems = new List<SoundCollectionItem>();
		VirtualChannel channel;
		DisplayState state;
		CoefficientApplier coefficientApplier;
		Flag.FlagGrabbedDelegate flagGrabbed;

		/// <summary>Where the last flag was dropped.</summary>
		internal Vec3 lastDropPosition;

		/// <summary>Where the last unit that tries to return a flag was.</summary>
		public Vec3 ReturningFlagPosition { get; set; }

		/// <summary>The unit the player plays: its faction is the own one.</summary>
		public Unit PlayerUnit { get { return (Unit)GetPlayerAvatarObject(); } }

		[EControl.Serialize]
		public SoundMapObjectCollectionItem OwnFlagDropped { get { return ownFlagDropped; } }

		[EControl.Serialize]
		public SoundMapObjectCollectionItem EnemyFlagDropped { get { return enemyFlagDropped; } }

		[EControl.Serialize]
		public SoundMapObjectCollectionItem OwnFlagCapped { get { return ownFlagCapped; } }

		[EControl.Serialize]
		public SoundMapObjectCollectionItem EnemyFlagCapped { get { return enemyFlagCapped; } }

		[EControl.Serialize]
		public SoundMapObjectCollectionItem OwnPowerPlantRebuilt { get { return ownPowerPlantRebuilt; } }

		[EControl.Serialize]
		public SoundMapObjectCollectionItem EnemyPowerPlantRebuilt { get { return enemyPowerPlantRebuilt; } }

		[EControl.Serialize]
		public SoundMapObjectCollectionItem OwnTriesToReturn { get { return ownTriesToReturn; } }

		[EControl.Serialize]
		public SoundMapObjectCollectionItem EnemyTriesToReturn { get { return enemyTriesToReturn; } }

		[EControl.Serialize]
		public SoundMapObjectCollectionItem OwnUnitBuilt { get { return ownUnitBuilt; } }

		[EControl.Serialize]
		public SoundMapObjectCollectionItem StandOffTimerReset { get { return standOffTimerReset; } }

		[EControl.Serialize]
		public SoundCollectionItem OwnWon { get { return ownWon; } }

		[EControl.Serialize]
		public SoundCollectionItem EnemyWon { get { return enemyWon; } }

		/// <summary>The sounds of the own power plant's life, each at its share of the life.</summary>
		[EControl.Serialize]
		public SoundCollection<SoundMapObjectCoefficientCollectionItem> OwnPowerPlantLifeCoefficient { get { return ownPowerPlantLifeCoefficient; } }

		/// <summary>The sounds of the stand-off time, each at its share of the time.</summary>
		[EControl.Serialize]
		public SoundCollection<SoundMapObjectCoefficientCollectionItem> StandOffTimerElapsedCoefficient { get { return standOffTimerElapsedCoefficient; } }

		protected override void OnAttach()
		{
			base.OnAttach();

			state = new DisplayState();
			state.Owner = this;
			state.SoundItems = soundItems;
			state.LabelOf = delegate( MapObject obj )
			{
				object faction = obj is IFactioned ? GetFaction( obj ) : null;
				return (string)GetEntityTypeName( faction != null ? faction : GetMapObjectType( obj ) );
			};
			state.CarrierNameConverter = delegate( MapObject obj ) { return (string)GetEntityTypeName( GetMapObjectType( obj ) ); };
			state.FactionConverter = delegate( MapObject obj ) { return obj is IFactioned ? (FactionType)GetFaction( obj ) : null; };
			state.ColorConverter = delegate( MapObject obj )
			{
				FactionType faction = state.FactionConverter( obj );
				return faction != null ? GetFactionColor( faction ) : new ColorValue( 1, 1, 1 );
			};
			state.MessageSender = state.CreateEventObject;
			state.FinishedCallback = state.RefreshFlagStands;
			coefficientApplier = new CoefficientApplier();
			coefficientApplier.outerContext = state;
			flagGrabbed = state.OnFlagGrabbed;

			SubscribeFlagCapped( new Flag.FlagCappedDelegate( state.HandleFlagCapture ) );
			SubscribeFlagGrabbed( flagGrabbed );
			SubscribePowerPlantDestroyed( new CaptureTheFlagProductionBuildingAI.PowerPlantDestroyedDelegate( coefficientApplier.ApplyCoefficientsToMapObject ) );
			SubscribePowerPlantRebuilt( new CaptureTheFlagProductionBuildingAI.PowerPlantRebuiltDelegate( state.HandlePowerPlantRebuilt ) );
			SubscribeTriesToReturn( new CaptureTheFlagProductionBuildingAI.TriesToReturnDelegate( state.HandleUnitTriesToReturn ) );
			SubscribeCreateUnit( new SpellSpawn.CreateUnitDelegate( state.RegisterUnitTick ) );
			SubscribeStandOffTimerElapsed( new Flag.StandOffTimerElapsedDelegate( state.RefreshCoefficientSounds ) );
			SubscribeStandOffTimerReset( new Flag.StandOffTimerResetDelegate( state.ResetStandOffTimers ) );
		}

		protected override void OnDetach()
		{
			if( state != null )
			{
				Flag.FlagCapped -= state.HandleFlagCapture;
				Flag.FlagGrabbed -= flagGrabbed;
				CaptureTheFlagProductionBuildingAI.PowerPlantDestroyed -= coefficientApplier.ApplyCoefficientsToMapObject;
				CaptureTheFlagProductionBuildingAI.PowerPlantRebuilt -= state.HandlePowerPlantRebuilt;
				CaptureTheFlagProductionBuildingAI.TriesToReturn -= state.HandleUnitTriesToReturn;
				SpellSpawn.Global.CreateUnit -= state.RegisterUnitTick;
				Flag.StandOffTimerElapsed -= state.RefreshCoefficientSounds;
				Flag.StandOffTimerReset -= state.ResetStandOffTimers;
				state = null;
			}
			base.OnDetach();
		}

		/// <summary>Plays the next queued sound once the one playing has stopped, or has no more time
		/// left than the next one's Enqueue seconds.</summary>
		protected override void OnTick( float delta )
		{
			base.OnTick( delta );
			if( DisplayState.GetSoundListCount( soundItems ) == 0 )
				return;
			SoundCollectionItem next = soundItems[ 0 ];
			if( channel != null && !DisplayState.IsChannelStopped( channel ) &&
				DisplayState.GetChannelTime( channel ) < DisplayState.GetSoundLength( DisplayState.GetChannelSound( channel ) ) - DisplayState.GetSoundItemEnqueue( next ) )
				return;
			soundItems.RemoveAt( 0 );
			channel = SoundWorld.Instance.SoundPlay( SoundWorld.Instance.SoundCreate( (string)DisplayState.GetItemSound( next ) ?? "", 0 ), channelGroup, next.Priority, true );
			if( channel == null )
				return;
			channel.Volume = next.Volume;
			channel.Pitch = next.Pitch;
			channel.Pause = false;
		}

		private sealed partial class DisplayState
		{
			/// <summary>The unit that took each flag last.</summary>
			readonly Dictionary<Flag, Unit> bearers = new Dictionary<Flag, Unit>();

			/// <summary>Creates the map object of an event (position, type, faction) where it happened.</summary>
			public MapObject CreateEventObject( object[] message )
			{
				if( message[ 1 ] == null )
					return null;
				MapObject obj = (MapObject)CreateEntityOfType( GetEntitiesInstance(), message[ 1 ], GetMapInstance() );
				Unit unit = obj as Unit;
				if( unit != null )
					unit.Faction = (FactionType)message[ 2 ];
				SetMapObjectPosition( obj, (Vec3)message[ 0 ] );
				SetMapObjectOldPosition( obj, (Vec3)message[ 0 ] );
				PostCreateEntity( obj );
				return obj;
			}

			/// <summary>A unit took a flag: it is watched (once), so that its end tells the flag is dropped.</summary>
			public void OnFlagGrabbed( MapObject selfFlag, MapObject enemyFlag )
			{
				Unit bearer = ( (Flag)enemyFlag ).Bearer;
				if( !bearers.ContainsValue( bearer ) )
					WatchEntityDestroying( bearer );
				bearers[ (Flag)enemyFlag ] = bearer;
			}

			/// <summary>A watched unit ends: when it still had the flag it took last (the flag is neither
			/// home nor taken by another unit), it dropped it.</summary>
			void OnUnitDestroying( Entity entity )
			{
				if( Map.Instance == null || Map.Instance.IsSetDeleted )
					return;
				foreach( KeyValuePair<Flag, Unit> bearer in bearers )
				{
					Flag flag = bearer.Key;
					if( bearer.Value == entity && !IsEntityDeleted( flag ) && !flag.FlagStand.IsFlagPresent && ( flag.Bearer == null || flag.Bearer == entity ) )
					{
						HandleUnitFlagEvents( entity );
						return;
					}
				}
			}

			static void AddDestroyingHandler( object entity, object handler )
			{
				( (Entity)entity ).Destroying += (Entity.DestroyingDelegate)handler;
			}

			static object FormatText( object format, object arg0, object arg1 )
			{
				return string.Format( (string)format, arg0, arg1 );
			}

			/// <summary>A time below zero is over.</summary>
			static bool IsExpired( float time )
			{
				return time < 0;
			}

			static object GetHudControls( object control )
			{
				return ( (EControl)control ).Controls;
			}

			static EControl FindControl( object controls, object name )
			{
				return ( (EControl.ControlCollection)controls )[ (string)name ];
			}

			static object ConcatName( object name, object index )
			{
				return string.Concat( name, index );
			}

			static void SetControlText( object control, object text )
			{
				( (EControl)control ).Text = (string)text;
			}

			static object GetChildControls( object control )
			{
				return ( (EControl)control ).Controls;
			}

			static object AsImage( object control )
			{
				return ( (EControl)control ).BackTexture;
			}

			static void SetControlColor( object control, ColorValue color )
			{
				( (EControl)control ).ColorMultiplier = color;
			}

			// A newer message of an event replaces the queued sounds of the same event, of either side.

			bool IsStaleEnemyFlagSound( SoundCollectionItem item ) { return item == Owner.OwnFlagDropped; }
			bool IsEnemyFlagDropSound( SoundCollectionItem item ) { return item == Owner.EnemyFlagDropped; }
			bool IsStaleOwnFlagSound( SoundCollectionItem item ) { return item == Owner.EnemyFlagDropped; }
			bool IsOwnFlagDropSound( SoundCollectionItem item ) { return item == Owner.OwnFlagDropped; }
			bool IsStaleOwnCaptureSound( SoundCollectionItem item ) { return item == Owner.EnemyFlagCapped; }
			bool IsOwnCaptureSound( SoundCollectionItem item ) { return item == Owner.OwnFlagCapped; }
			bool IsStaleEnemyCaptureSound( SoundCollectionItem item ) { return item == Owner.OwnFlagCapped; }
			bool IsEnemyCaptureSound( SoundCollectionItem item ) { return item == Owner.EnemyFlagCapped; }

			// When the stand-off time is over every flag is home: the queued stand-off sounds and the
			// news of dropped flags are out of date.

			bool IsFirstCoefficientSound( SoundCollectionItem item ) { return Owner.StandOffTimerElapsedCoefficient.Contains( item as SoundMapObjectCoefficientCollectionItem ); }
			bool IsSecondCoefficientSound( SoundCollectionItem item ) { return item == Owner.StandOffTimerReset; }
			bool IsThirdCoefficientSound( SoundCollectionItem item ) { return item == Owner.OwnFlagDropped; }
			bool IsFourthCoefficientSound( SoundCollectionItem item ) { return item == Owner.EnemyFlagDropped; }
		}

		private sealed partial class EntityInitializer
		{
			internal sealed partial class PostCreateState
			{
				/// <summary>The influence is created: its handler is no longer needed.</summary>
				public void OnInfluencePostCreated( Entity entity, bool loaded )
				{
					UnsubscribePostCreated( entity, HandlerState );
				}
			}
		}
	}
}
