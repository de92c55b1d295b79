/*
 * Casting helpers for DisplayState take and return plain objects and cast them to the engine types
 * they read: units, map objects, sound items, virtual channels, the language manager and message
 * senders. A value of the wrong type makes the cast throw InvalidCastException.
 * MapObjectTickHandler and CoefficientApplier follow the same path. They filter by faction, look
 * up a translated event message, send it only if a translation exists, and then pass position, map
 * object and faction to outerContext.MessageSender. Last, they add a sound item to
 * outerContext.SoundItems.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Engine;
using Engine.MathEx;
using Engine.SoundSystem;
using Engine.EntitySystem;
using Engine.UISystem;
using Engine.MapSystem;
using GameEntities;

#endregion

namespace Modules.CaptureTheFlag
{
	public partial class ECaptureTheFlagDisplayManager
	{
		private sealed partial class DisplayState
		{
			internal static void RemoveInputListener(object listener)
			{
				// The cast requires an EControl, matching AddInputListener, so a listener added
				// there can be removed here.
				GameEntities.Input.RemoveListener((EControl)listener);
			}

			internal static object GetItemSound(object item)
			{
				return ((SoundCollectionItem)item).Sound;
			}

			internal static object GetUnitIntellect(object unit)
			{
				return ((Unit)unit).Intellect;
			}

			internal static object GetMapObjectType(object mapObject)
			{
				return ((MapObjectExtended)mapObject).Type;
			}

			internal static object GetPropertyId(object item)
			{
				return ((SoundMapObjectPropertyIDCollectionItem)item).PropertyID;
			}

			/////////////////////////////////////////

			private sealed class MapObjectTickHandler
			{
				/// <summary>
				/// These fields are set by the code that creates the handler, before the handler is
				/// attached to entity.Tick.
				/// </summary>
				public DisplayState outerContext;
				public int index;
				public Entity.TickDelegate tickHandler;
				public Unit unit;
				public Entity entity;

				/// <summary>
				/// Runs on each Tick of entity and does its work once, on the second call. The
				/// entity must be a MagicianUnit, because it is cast to one further down.
				/// </summary>
				public void HandleEntityTick(Entity sender)
				{
					// With index starting at 0, the first tick compares 0, returns and leaves
					// index at 1. The second tick compares 1 and goes on.
					if (index++ != 1)
						return;

					// tickHandler must be the same delegate that was subscribed, or this removal
					// does nothing and the handler stays attached.
					entity.Tick -= tickHandler;

					ECaptureTheFlagDisplayManager owner = outerContext.Owner;

					// A unit in the local player's faction always passes. Any other unit passes
					// only if its faction name equals FactionNames[0][0], and returns early if
					// FactionNames or the faction is null.
					bool isLocalPlayerUnit = owner.PlayerUnit != null && unit.Faction == owner.PlayerUnit.Faction;
					if (!isLocalPlayerUnit)
					{
						if (Modules.WinConditions.FactionNames == null)
							return;
						if (unit.Faction == null)
							return;
						if (unit.Faction.Name != Modules.WinConditions.FactionNames[0][0])
							return;
					}

					if (!(unit.Intellect is OrderableAI))
						return;
					// The cast throws if entity is not a MagicianUnit. A unit with an active spell
					// gets no message and no sound.
					if (((MagicianUnit)entity).ActiveSpell != null)
						return;

					string messageKey = TextDecoder.DecodeBase64Unicode("TwB3AG4AVQBuAGkAdABCAHUAaQBsAHQA");
					string text = LanguageManager.Instance.Translate(TextDecoder.DecodeBase64Unicode("RQB2AGUAbgB0AE0AZQBzAHMAYQBnAGUAcwA="), messageKey);

					// Translate returning the key itself is treated as no translation, so the
					// message is skipped. The MessageSender call and the sound queueing below
					// still run.
					if (!string.IsNullOrEmpty(text) && messageKey != text)
						owner.SendMessage(string.Format(text, outerContext.LabelOf(unit), outerContext.CarrierNameConverter(unit)), outerContext.ColorConverter(unit));

					// The array order is position, map object of OwnUnitBuilt, faction;
					// MessageSender reads it in that order.
					outerContext.MessageSender(new object[] { unit.Position, owner.OwnUnitBuilt.MapObject, outerContext.FactionConverter(unit) });
					outerContext.SoundItems.Add(owner.OwnUnitBuilt);
				}
			}
		}

		/////////////////////////////////////////

		private sealed class CoefficientApplier
		{
			public DisplayState outerContext;
			public float currentCoefficient;

			/// <summary>
			/// If no player unit matches, a map object that is not a Unit reaches the FactionNames
			/// check through FactionConverter.
			/// </summary>
			public void ApplyCoefficientsToMapObject(MapObject mapObject)
			{
				ECaptureTheFlagDisplayManager owner = outerContext.Owner;

				// This is the same faction rule as in MapObjectTickHandler, applied to any map
				// object; one that is not factioned has no faction.
				bool isLocalPlayerUnit = owner.PlayerUnit != null && mapObject is Unit && ((Unit)mapObject).Faction == owner.PlayerUnit.Faction;
				if (!isLocalPlayerUnit)
				{
					if (Modules.WinConditions.FactionNames == null)
						return;
					FactionType faction = outerContext.FactionConverter(mapObject);
					if (faction == null)
						return;
					if (faction.Name != Modules.WinConditions.FactionNames[0][0])
						return;
				}

				currentCoefficient = 1f;

				string messageKey = TextDecoder.DecodeBase64Unicode("TwB3AG4AUABvAHcAZQByAFAAbABhAG4AdABEAGUAcwB0AHIAbwB5AGUAZAA=");

				// Only items whose Coefficient is exactly 0f are handled. Each such item sends its
				// own message and queues itself, so two zero items produce two messages and two
				// sounds.
				foreach (SoundMapObjectCoefficientCollectionItem item in owner.OwnPowerPlantLifeCoefficient)
				{
					if (item.Coefficient != 0f)
						continue;

					string text = LanguageManager.Instance.Translate(TextDecoder.DecodeBase64Unicode("RQB2AGUAbgB0AE0AZQBzAHMAYQBnAGUAcwA="), messageKey);

					if (!string.IsNullOrEmpty(text) && messageKey != text)
						owner.SendMessage(string.Format(text, outerContext.LabelOf(mapObject), outerContext.CarrierNameConverter(mapObject)), outerContext.ColorConverter(mapObject));

					outerContext.MessageSender(new object[] { mapObject.Position, item.MapObject, outerContext.FactionConverter(mapObject) });
					outerContext.SoundItems.Add(item);
				}
			}
		}

		/////////////////////////////////////////

		private sealed partial class DisplayState
		{
			public object sourceObject;
			public object state;
			public bool isFinished;
			public float elapsedTime;
			public object pendingSound;

			internal static void AddInputListener(object listener)
			{
				GameEntities.Input.AddListener((EControl)listener);
			}

			internal static bool IsEntityDeleted(object entity)
			{
				return ((Entity)entity).IsSetDeleted;
			}

			internal static object GetUnitFaction(object unit)
			{
				return ((Unit)unit).Faction;
			}

			internal static object GetEntityTypeName(object type)
			{
				return ((EntityType)type).Name;
			}

			/// <summary>
			/// Uses string equality, which compares values. Two nulls count as equal.
			/// </summary>
			internal static bool NamesEqual(object first, object second)
			{
				return (string)first == (string)second;
			}

			internal static float GetDynamicLife(object dynamic)
			{
				return ((Dynamic)dynamic).Life;
			}

			internal static object GetDynamicType(object dynamic)
			{
				return ((Dynamic)dynamic).Type;
			}

			internal static float GetDynamicTypeLifeMax(object type)
			{
				return ((DynamicType)type).LifeMax;
			}

			internal static float GetCoefficientValue(object item)
			{
				return ((SoundMapObjectCoefficientCollectionItem)item).Coefficient;
			}

			internal static object GetLanguageManager()
			{
				return LanguageManager.Instance;
			}

			/// <summary>
			/// group and text must be strings. TranslateText, IsTextEmpty and TextNotEqual together
			/// form the same "translation found" test used by the handlers above.
			/// </summary>
			internal static object TranslateText(object languageManager, object group, object text)
			{
				return ((LanguageManager)languageManager).Translate((string)group, (string)text);
			}

			internal static bool IsTextEmpty(object text)
			{
				return string.IsNullOrEmpty((string)text);
			}

			internal static bool TextNotEqual(object first, object second)
			{
				return (string)first != (string)second;
			}

			internal static object FormatText4Args(object format, object arg0, object arg1, object arg2)
			{
				// Takes a format plus three arguments, filling {0} to {2}.
				return string.Format((string)format, arg0, arg1, arg2);
			}

			internal static void SendColoredMessage(object sender, object text, ColorValue color)
			{
				((Engine.UISystem.EMessageDisplay.MSender)sender).SendMessage((string)text, color);
			}

			internal static Vec3 GetMapObjectPosition(object mapObject)
			{
				return ((MapObject)mapObject).Position;
			}

			internal static object GetCollectionMapObject(object item)
			{
				return ((SoundMapObjectCollectionItem)item).MapObject;
			}

			/// <summary>
			/// Works on the non-generic IEnumerator. DisposeEnumerator must be given the same
			/// object as an IDisposable once the loop ends.
			/// </summary>
			internal static bool MoveNextEnumerator(object enumerator)
			{
				return ((System.Collections.IEnumerator)enumerator).MoveNext();
			}

			internal static void DisposeEnumerator(object disposable)
			{
				((IDisposable)disposable).Dispose();
			}

			internal static float GetStandOffTimer()
			{
				return Flag.StandOffTimer;
			}

			internal static object ConcatText(object parts)
			{
				// parts must be an object[]. Null elements are joined as empty text.
				return string.Concat((object[])parts);
			}

			internal static object FormatTextWithArg(object format, object arg0)
			{
				return string.Format((string)format, arg0);
			}

			internal static void SendMessageText(object sender, object text)
			{
				((Engine.UISystem.EMessageDisplay.MSender)sender).SendMessage((string)text);
			}

			internal static int GetSoundListCount(object list)
			{
				// The cast needs exactly a List<SoundCollectionItem>, not any other collection of
				// items.
				return ((List<SoundCollectionItem>)list).Count;
			}

			internal static float GetSoundItemEnqueue(object item)
			{
				return ((SoundCollectionItem)item).Enqueue;
			}

			internal static bool IsChannelStopped(object channel)
			{
				// IsChannelStopped, GetChannelTime, GetChannelSound and GetSoundLength all read a
				// VirtualChannel or its current Sound. Together they let a caller compare the
				// channel's playback time with the sound's length.
				return ((VirtualChannel)channel).IsStopped();
			}

			internal static float GetChannelTime(object channel)
			{
				return ((VirtualChannel)channel).Time;
			}

			internal static object GetChannelSound(object channel)
			{
				return ((VirtualChannel)channel).CurrentSound;
			}

			internal static float GetSoundLength(object sound)
			{
				return ((Sound)sound).Length;
			}

		}
	}
}
