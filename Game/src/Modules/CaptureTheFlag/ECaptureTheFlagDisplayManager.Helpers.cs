/*
 * These are thin static adapters. Each takes loosely typed object arguments, casts them to a
 * concrete engine, game or system type, and forwards exactly one call, property access or event
 * subscription. The outer class covers camera placement, vector arithmetic, string tests,
 * translation, entity creation, and hooking the static flag, power plant, construction, stand-off
 * and spawn events. EntityInitializer reacts to Influence entities by building a PostCreateState
 * that owns the post-create handler for that entity. The deeper nested classes hold object-typed
 * state for later handlers and repeat the same kinds of adapters. A wrong argument type fails with
 * InvalidCastException at the cast, and a null reference argument usually fails at the member
 * access that follows.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Engine;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.MapSystem;
using Engine.Utils;
using Engine.UISystem;
using Engine.Renderer;
using GameCommon;
using GameEntities;
using Game;

#endregion

namespace Modules.CaptureTheFlag
{
	public partial class ECaptureTheFlagDisplayManager : EMessageDisplay.MSender
	{
		/// <summary>
		/// Returns whatever the collection's parameterless Serialize produces. The argument must be
		/// a SoundCollection of SoundMapObjectCoefficientCollectionItem, or the cast throws.
		/// </summary>
		internal static object SerializeCoefficientCollection( object collection )
		{
			return ( (SoundCollection<SoundMapObjectCoefficientCollectionItem>)collection ).Serialize();
		}

		/// <summary>
		/// Hands the text to the collection's Serialize overload that takes a string. A null text
		/// survives the string cast and is passed on as null.
		/// </summary>
		internal static void SaveCoefficientCollection( object collection, object text )
		{
			( (SoundCollection<SoundMapObjectCoefficientCollectionItem>)collection ).Serialize( (string)text );
		}

		/// <summary>
		/// Runs the manager's own OnAttach hook. DetachControl is the counterpart and runs OnDetach
		/// on the same type.
		/// </summary>
		internal static void AttachControl( object control )
		{
			( (ECaptureTheFlagDisplayManager)control ).OnAttach();
		}

		/// <summary>
		/// Reads the static Map.Instance at call time, so the result reflects the current map
		/// rather than a cached one.
		/// </summary>
		internal static object GetMapInstance()
		{
			return Map.Instance;
		}

		/// <summary>
		/// The cast is to EControl, so any EControl-derived control can be shown or hidden here,
		/// not only this manager.
		/// </summary>
		internal static void SetControlVisible( object control, bool visible )
		{
			( (EControl)control ).Visible = visible;
		}

		internal static object GetPlayerAvatarObject()
		{
			return PlayerAvatar.AssociatedObject;
		}

		/// <summary>
		/// Returns the shared handler as object. SetCameraPosition, GetCameraPosition,
		/// SetCameraDirection and CenterCameraOn each cast it back to FreeCameraTypeHandler, so
		/// only that handler may be passed to them.
		/// </summary>
		internal static object GetFreeCameraInstance()
		{
			return FreeCameraTypeHandler.Instance;
		}

		internal static Vec3 GetMapObjectPosition( object mapObject )
		{
			return ( (MapObject)mapObject ).Position;
		}

		internal static Vec3 NegateVector( Vec3 vector )
		{
			return -vector;
		}

		internal static Quat QuatFromDirection( Vec3 direction )
		{
			return Quat.FromDirectionZAxisUp( direction );
		}

		/// <summary>
		/// The operand order is vector then rotation, matching the engine's Vec3 * Quat operator.
		/// </summary>
		internal static Vec3 RotateVector( Vec3 vector, Quat rotation )
		{
			return vector * rotation;
		}

		internal static Vec3 AddVectors( Vec3 left, Vec3 right )
		{
			return left + right;
		}

		internal static void SetCameraPosition( object camera, Vec3 position )
		{
			( (FreeCameraTypeHandler)camera ).Position = position;
		}

		internal static Vec3 GetCameraPosition( object camera )
		{
			return ( (FreeCameraTypeHandler)camera ).Position;
		}

		/// <summary>
		/// The order of the operands decides the direction. For example, (5,0,0) minus (2,0,0)
		/// gives (3,0,0), the vector pointing from right to left.
		/// </summary>
		internal static Vec3 SubtractVectors( Vec3 left, Vec3 right )
		{
			return left - right;
		}

		internal static void SetCameraDirection( object camera, Vec3 direction )
		{
			( (FreeCameraTypeHandler)camera ).Direction = direction;
		}

		/// <summary>
		/// Both null and "" give true, while a string of spaces gives false.
		/// </summary>
		internal static bool IsEmptyString( object text )
		{
			return string.IsNullOrEmpty( (string)text );
		}

		internal static bool AreStringsEqual( object left, object right )
		{
			// String == compares values ordinally and is case-sensitive. Two nulls compare equal,
			// but null and "" do not.
			return (string)left == (string)right;
		}

		internal static object CombineDelegates( object left, object right )
		{
			// If one side is null, Delegate.Combine returns the other, and if both are null it
			// returns null. Delegates of different types throw ArgumentException.
			return Delegate.Combine( (Delegate)left, (Delegate)right );
		}

		internal static bool MoveEnumeratorNext( object enumerator )
		{
			// Returns false once the sequence is exhausted. Current is only meaningful after a
			// call that returned true.
			return ( (System.Collections.IEnumerator)enumerator ).MoveNext();
		}

		internal static void DisposeObject( object disposable )
		{
			( (IDisposable)disposable ).Dispose();
		}

		/// <summary>
		/// Each call adds another subscription, so adding the same handler twice makes it run twice
		/// per tick.
		/// </summary>
		internal static void AddTickHandler( object entity, object handler )
		{
			( (Entity)entity ).Tick += (Entity.TickDelegate)handler;
		}

		internal static void SubscribeFlagCapped( object handler )
		{
			// FlagCapped is a static event, so this subscription belongs to no particular manager
			// instance. The stand-off and other Flag subscriptions below behave the same way.
			Flag.FlagCapped += (Flag.FlagCappedDelegate)handler;
		}

		internal static void SubscribeFlagGrabbed( object handler )
		{
			Flag.FlagGrabbed += (Flag.FlagGrabbedDelegate)handler;
		}

		internal static void SubscribeFlagReturned( object handler )
		{
			Flag.FlagReturned += (Flag.FlagReturnedDelegate)handler;
		}

		internal static object GetEntitiesInstance()
		{
			return Entities.Instance;
		}

		internal static void SubscribeCreateEntity( object entities, object handler )
		{
			( (Entities)entities ).CreateEntity += (Entities.CreateDeleteEntityDelegate)handler;
		}

		internal static void SubscribePowerPlantDestroyed( object handler )
		{
			CaptureTheFlagProductionBuildingAI.PowerPlantDestroyed += (CaptureTheFlagProductionBuildingAI.PowerPlantDestroyedDelegate)handler;
		}

		internal static void SubscribePowerPlantNoMoreInvulnerable( object handler )
		{
			CaptureTheFlagProductionBuildingAI.PowerPlantNoMoreInvulnerable += (CaptureTheFlagProductionBuildingAI.PowerPlantNoMoreInvulnerableDelegate)handler;
		}

		internal static void SubscribePowerPlantRebuilt( object handler )
		{
			CaptureTheFlagProductionBuildingAI.PowerPlantRebuilt += (CaptureTheFlagProductionBuildingAI.PowerPlantRebuiltDelegate)handler;
		}

		internal static void SubscribeTargetChange( object handler )
		{
			// Unlike the static events above, this one hangs off the AttackAI.Global instance.
			// SubscribeCreateUnit does the same with SpellSpawn.Global.
			AttackAI.Global.TargetChange += (AttackAI.TargetChangeDelegate)handler;
		}

		internal static void SubscribeBuildingConstructed( object handler )
		{
			SpellConstructBuilding.BuildingConstructed += (SpellConstructBuilding.BuildingConstructedDelegate)handler;
		}

		internal static void SubscribeConstructionSiteConstructed( object handler )
		{
			SpellConstructBuilding.ConstructionSiteConstructed += (SpellConstructBuilding.ConstructionSiteConstructedDelegate)handler;
		}

		internal static void SubscribeTriesToReturn( object handler )
		{
			CaptureTheFlagProductionBuildingAI.TriesToReturn += (CaptureTheFlagProductionBuildingAI.TriesToReturnDelegate)handler;
		}

		internal static void SubscribeCreateUnit( object handler )
		{
			SpellSpawn.Global.CreateUnit += (SpellSpawn.CreateUnitDelegate)handler;
		}

		internal static void SubscribeStandOffTimerElapsed( object handler )
		{
			Flag.StandOffTimerElapsed += (Flag.StandOffTimerElapsedDelegate)handler;
		}

		internal static void SubscribeStandOffTimerReset( object handler )
		{
			Flag.StandOffTimerReset += (Flag.StandOffTimerResetDelegate)handler;
		}

		internal static void SubscribeStandOffTimerStarted( object handler )
		{
			Flag.StandOffTimerStarted += (Flag.StandOffTimerStartedDelegate)handler;
		}

		internal static void DetachControl( object control )
		{
			( (ECaptureTheFlagDisplayManager)control ).OnDetach();
		}

		internal static bool IsNotANumber( float value )
		{
			// Only NaN gives true; positive and negative infinity give false.
			return float.IsNaN( value );
		}

		internal static void CenterCameraOn( object camera, Vec3 position )
		{
			( (FreeCameraTypeHandler)camera ).CenterOn( position );
		}

		internal static object CreateEntityOfType( object entities, object type, object parent )
		{
			// This helper does not call PostCreate itself. PostCreateEntity is a separate step,
			// which leaves room for SetMapObjectPosition and SetMapObjectOldPosition in between.
			return ( (Entities)entities ).Create( (EntityType)type, (Entity)parent );
		}

		internal static void SetMapObjectPosition( object mapObject, Vec3 position )
		{
			( (MapObject)mapObject ).Position = position;
		}

		internal static void SetMapObjectOldPosition( object mapObject, Vec3 position )
		{
			( (MapObject)mapObject ).OldPosition = position;
		}

		internal static void PostCreateEntity( object entity )
		{
			( (Entity)entity ).PostCreate();
		}

		internal static object GetFaction( object factioned )
		{
			// Any IFactioned value is accepted. GetFactionColor then casts the result to
			// FactionType, so that step needs a FactionType.
			return ( (IFactioned)factioned ).Faction;
		}

		internal static ColorValue GetFactionColor( object faction )
		{
			return ( (FactionType)faction ).Color;
		}

		internal static object GetEntityTypeName( object type )
		{
			return ( (EntityType)type ).Name;
		}

		internal static int GetCollectionCount( object collection )
		{
			// Only a ReadOnlyCollection of ReadOnlyCollection<string> is accepted; any other
			// collection type throws InvalidCastException.
			return ( (ReadOnlyCollection<ReadOnlyCollection<string>>)collection ).Count;
		}

		internal static object GetMapObjectType( object mapObject )
		{
			return ( (MapObject)mapObject ).Type;
		}

		internal static object GetLanguageManagerInstance()
		{
			return LanguageManager.Instance;
		}

		internal static object TranslateText( object languageManager, object group, object text )
		{
			// The translation is returned as object, so it can go straight into ReplaceText or
			// FormatText.
			return ( (LanguageManager)languageManager ).Translate( (string)group, (string)text );
		}

		internal static object ReplaceText( object text, object oldValue, object newValue )
		{
			// string.Replace throws ArgumentNullException when oldValue is null and
			// ArgumentException when it is empty. A null newValue removes every match.
			return ( (string)text ).Replace( (string)oldValue, (string)newValue );
		}

		private sealed partial class EntityInitializer
		{
			/// <summary>
			/// Copied into every PostCreateState as its InfluenceState.
			/// </summary>
			public object InfluenceCountDelegate;
			public object CachedMessage;
			public object SerializeDelegate;

			/// <summary>
			/// Only Influence entities are handled; any other entity returns with no effect.
			/// </summary>
			public void Initialize( Entity entity )
			{
				if( entity is Influence )
				{
					// Each Influence gets its own state object, so its handler works on data
					// belonging to that entity alone.
					PostCreateState state = new PostCreateState();
					state.OwnerState = this;
					state.InfluenceState = InfluenceCountDelegate;
					// The delegate instance is kept in HandlerState so the same delegate can later
					// be given to UnsubscribePostCreated. Removing a handler with -= only works
					// with a delegate equal to the one that was added.
					state.HandlerState = new Entity.PostCreateDelegate( state.OnInfluencePostCreated );
					// Subscribing first and then checking IsPostCreated also covers an entity
					// whose post-creation has already happened. In that case the handler is called
					// at once with loaded set to true.
					SubscribePostCreated( entity, state.HandlerState );
					if( IsEntityPostCreated( entity ) )
						InvokePostCreate( state.HandlerState, entity, true );
				}
			}

			internal static object GetExtendedMapObjectType( object mapObject )
			{
				return ( (MapObjectExtended)mapObject ).Type;
			}

			internal static object GetPropertyId( object item )
			{
				return ( (SoundMapObjectPropertyIDCollectionItem)item ).PropertyID;
			}

			internal static void SubscribePostCreated( object entity, object handler )
			{
				( (Entity)entity ).PostCreated += (Entity.PostCreateDelegate)handler;
			}

			internal static bool IsEntityPostCreated( object entity )
			{
				return ( (Entity)entity ).IsPostCreated;
			}

			internal static void InvokePostCreate( object handler, object entity, bool loaded )
			{
				( (Entity.PostCreateDelegate)handler ).Invoke( (Entity)entity, loaded );
			}

			internal sealed partial class PostCreateState
			{
				/// <summary>
				/// Points back to the EntityInitializer that built this state.
				/// </summary>
				public object OwnerState;
				public object InfluenceState;
				public object HandlerState;

				/// <summary>
				/// This is the counterpart of SubscribePostCreated and expects the delegate stored
				/// in HandlerState.
				/// </summary>
				internal static void UnsubscribePostCreated( object entity, object handler )
				{
					( (Entity)entity ).PostCreated -= (Entity.PostCreateDelegate)handler;
				}

				internal static object GetEntityParent( object entity )
				{
					return ( (Entity)entity ).Parent;
				}

				internal static object GetFactionFromFactioned( object factioned )
				{
					return ( (IFactioned)factioned ).Faction;
				}

				internal static object GetUnitFaction( object unit )
				{
					// Unlike GetFactionFromFactioned, this requires a Unit rather than any
					// IFactioned.
					return ( (Unit)unit ).Faction;
				}

				internal static object GetEntityTypeNameOf( object type )
				{
					return ( (EntityType)type ).Name;
				}

				internal static bool AreNamesEqual( object left, object right )
				{
					return (string)left == (string)right;
				}

				internal static object GetInfluence( object item )
				{
					return ( (SoundMapObjectInfluenceCollectionItem)item ).Influence;
				}

				internal static object GetEntityType( object entity )
				{
					return ( (Entity)entity ).Type;
				}

				internal static int GetInfluenceCount( object influences )
				{
					// The argument must be a List<Influence>; other lists fail the cast.
					return ( (List<Influence>)influences ).Count;
				}

				internal static object GetInfluenceMessage( object item )
				{
					return ( (SoundMapObjectInfluenceCollectionItem)item ).Message;
				}

				internal static bool IsEmptyText( object text )
				{
					return string.IsNullOrEmpty( (string)text );
				}

				internal static object GetLanguageManager()
				{
					return LanguageManager.Instance;
				}

				internal static object TranslateWithLanguage( object languageManager, object group, object text )
				{
					return ( (LanguageManager)languageManager ).Translate( (string)group, (string)text );
				}

				internal static object FormatText( object format, object argument )
				{
					// Only one argument is supplied, so the format may refer to {0} alone, and a
					// {1} throws FormatException. For example, "Count: {0}" with 3 gives "Count:
					// 3".
					return string.Format( (string)format, argument );
				}

				internal static ColorValue GetFactionColor( object faction )
				{
					return ( (FactionType)faction ).Color;
				}

				internal static void SendDisplayMessage( object sender, object message, ColorValue color )
				{
					( (EMessageDisplay.MSender)sender ).SendMessage( (string)message, color );
				}

				internal static object GetPropertyIdOf( object item )
				{
					return ( (SoundMapObjectPropertyIDCollectionItem)item ).PropertyID;
				}

				internal static object GetMapObjectOf( object item )
				{
					// Returns the item's MapObject as object, ready for GetMapObjectPosition.
					return ( (SoundMapObjectCollectionItem)item ).MapObject;
				}

				internal static Vec3 GetMapObjectPosition( object mapObject )
				{
					return ( (MapObject)mapObject ).Position;
				}

				internal static void SubscribeDestroying( object entity, object handler )
				{
					( (Entity)entity ).Destroying += (Entity.DestroyingDelegate)handler;
				}

				internal static object GetEntitiesInstance()
				{
					return Entities.Instance;
				}

				internal static void SubscribeCreateEntity( object entities, object handler )
				{
					( (Entities)entities ).CreateEntity += (Entities.CreateDeleteEntityDelegate)handler;
				}

				private sealed partial class FactionState
				{
					public object OwnerEntity;
					public object TargetObject;
					public object FirstValue;
					public object OwnerFaction;
					public object SecondValue;
					public object SourceObject;
					public object ContextObject;

					internal static object GetExtendedMapObjectType( object mapObject )
					{
						return ( (MapObjectExtended)mapObject ).Type;
					}

					internal static void SubscribePostCreated( object entity, object handler )
					{
						( (Entity)entity ).PostCreated += (Entity.PostCreateDelegate)handler;
					}

					internal static bool IsEntityPostCreated( object entity )
					{
						return ( (Entity)entity ).IsPostCreated;
					}

					internal static void InvokePostCreate( object handler, object entity, bool loaded )
					{
						( (Entity.PostCreateDelegate)handler ).Invoke( (Entity)entity, loaded );
					}

					private sealed partial class DestroyState
					{
						public object PostCreateOwner;
						public object DestroyOwner;
						public object DestroyFaction;
						public object DestroyHandler;
						public object DestroySource;
						public object DestroyContext;
						public object DestroyTag;
						public object DestroyMarker;

						internal static void UnsubscribePostCreated( object entity, object handler )
						{
							( (Entity)entity ).PostCreated -= (Entity.PostCreateDelegate)handler;
						}

						internal static object GetFactionFromFactioned( object factioned )
						{
							return ( (IFactioned)factioned ).Faction;
						}

						internal static Vec3 GetMapObjectPosition( object mapObject )
						{
							return ( (MapObject)mapObject ).Position;
						}

						internal static void SubscribeDestroying( object entity, object handler )
						{
							( (Entity)entity ).Destroying += (Entity.DestroyingDelegate)handler;
						}

						/// <summary>
						/// This is the counterpart of PositionAccessor.UnsubscribeTick and expects
						/// the same Entity.TickDelegate instance for removal.
						/// </summary>
						internal static void SubscribeTick( object entity, object handler )
						{
							( (Entity)entity ).Tick += (Entity.TickDelegate)handler;
						}

						/// <summary>
						/// Wraps the map object in a shared reference. OnTickSubscribe reads
						/// MapObject when it runs, so a value placed in the holder before that tick
						/// is the one used.
						/// </summary>
						internal sealed class MapObjectHolder
						{
							public object MapObject;
						}

						internal sealed partial class PositionAccessor
						{
							/// <summary>
							/// Must hold a MapObjectHolder whose MapObject is a MapObject, or
							/// OnTickSubscribe throws on its casts.
							/// </summary>
							public object TickTargetObject;
							public object TickEntityHandle;
							public object TickOwnerFaction;
							public object TickCallback;
							public object TickSource;
							public object TickContext;
							public object TickTag;
							public object TickMarker;
							public object TickSender;
							public object TickEntity;
							public object TickHandler;

							/// <summary>
							/// The entity argument is ignored, and the stored TickEntity is the one
							/// marked with SetShouldDelete instead.
							/// </summary>
							public void SetShouldDeleteHandler( Entity entity )
							{
								MarkForDeletion( TickEntity );
							}

							public void OnTickSubscribe( Entity entity )
							{
								// TickHandler is removed before the position is copied. If
								// TickHandler is the delegate for this method, the copy therefore
								// happens on a single tick.
								UnsubscribeTick( TickEntity, TickHandler );
								// Copies the holder's current map object position onto TickEntity.
								// GetMapObjectPosition resolves to DestroyState's helper and
								// SetMapObjectPosition to the outer class's helper.
								SetMapObjectPosition( TickEntity, GetMapObjectPosition( (MapObject)( (MapObjectHolder)TickTargetObject ).MapObject ) );
							}

							internal static void MarkForDeletion( object entity )
							{
								( (Entity)entity ).SetShouldDelete();
							}

							/// <summary>
							/// Removal needs a delegate equal to the one added to Tick, so
							/// TickHandler must be the instance that was subscribed.
							/// </summary>
							internal static void UnsubscribeTick( object entity, object handler )
							{
								( (Entity)entity ).Tick -= (Entity.TickDelegate)handler;
							}
						}
					}
				}
			}
		}
	}
}
