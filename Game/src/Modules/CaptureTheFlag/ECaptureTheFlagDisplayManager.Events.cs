/*
 * Turns capture-the-flag game events into feedback for the player: power plants being rebuilt, a
 * unit trying to return a flag, and stand-off timer coefficients or resets. Each handler first
 * decides whether the event belongs to the player's side. It then posts a translated, coloured
 * chat line through ShowEventMessage and sends a positional sound through SendSoundMessage.
 * Finally it records the played sound item in the shared SoundItems list. Every handler reads the
 * converter delegates and sound items held on DisplayState, so the owner must fill those fields
 * before any event arrives.
 */
namespace Modules.CaptureTheFlag
{
	#region Using directives

	using System;
	using System.Collections.Generic;

	using Engine;
	using Engine.EntitySystem;
	using Engine.MapSystem;
	using Engine.UISystem;
	using Engine.MathEx;
	using Engine.Utils;

	using GameEntities;

	using ResourceType = GameEntities.ResourceType;
	#endregion

	public partial class ECaptureTheFlagDisplayManager : EMessageDisplay.MSender
	{
		private sealed partial class DisplayState
		{
			public void HandlePowerPlantRebuilt(MapObject mapObject)
			{
				ECaptureTheFlagDisplayManager owner = (ECaptureTheFlagDisplayManager)Owner;
				List<SoundCollectionItem> items = (List<SoundCollectionItem>)SoundItems;

				Unit unit = mapObject as Unit;

				// A rebuilt plant counts as the player's own when its faction matches the player
				// unit's faction. Otherwise it counts as own when its faction type name equals the
				// first entry of WinConditions.FactionNames[0]. If mapObject is not a Unit, unit
				// is null, both tests fail, and the enemy branch runs.
				bool isOwn = false;
				if (owner.PlayerUnit != null && unit != null && GetFaction(unit) == GetFaction(owner.PlayerUnit))
					isOwn = true;
				else if (Modules.WinConditions.FactionNames != null && unit != null && GetFaction(unit) != null &&
					NamesEqual(GetEntityTypeName(GetFaction(unit)), Modules.WinConditions.FactionNames[0][0]))
					isOwn = true;

				if (isOwn)
				{
					ShowEventMessage(mapObject, TextDecoder.DecodeBase64Unicode("TwB3AG4AUABvAHcAZQByAFAAbABhAG4AdABSAGUAYgB1AGkAbAB0AA=="));
					// The same map object is passed as both target and faction source, so the
					// sound plays at the plant's position and is tagged with the plant's faction.
					SendSoundMessage(mapObject, mapObject, owner.OwnPowerPlantRebuilt);
					// Nothing is removed from the list before this Add, so each rebuild appends
					// another entry and repeated rebuilds leave several copies of the same item.
					items.Add(owner.OwnPowerPlantRebuilt);
				}
				else
				{
					ShowEventMessage(mapObject, TextDecoder.DecodeBase64Unicode("RQBuAGUAbQB5AFAAbwB3AGUAcgBQAGwAYQBuAHQAUgBlAGIAdQBpAGwAdAA="));
					SendSoundMessage(mapObject, mapObject, owner.EnemyPowerPlantRebuilt);
					items.Add(owner.EnemyPowerPlantRebuilt);
				}
			}

			/// <summary>
			/// Only Unit entities get OnUnitDestroying attached; any other entity is ignored, even
			/// though the handler object is built first.
			/// </summary>
			public void WatchEntityDestroying(Entity entity)
			{
				Entity.DestroyingDelegate handler = new Entity.DestroyingDelegate(OnUnitDestroying);

				if (entity is Unit)
					AddDestroyingHandler(entity, handler);
			}

			public void HandleUnitTriesToReturn(Unit unit)
			{
				ECaptureTheFlagDisplayManager owner = (ECaptureTheFlagDisplayManager)Owner;
				List<SoundCollectionItem> items = (List<SoundCollectionItem>)SoundItems;

				// The unit's position is stored on the owner before any message goes out, so code
				// reading ReturningFlagPosition sees the latest attempt.
				owner.ReturningFlagPosition = GetMapObjectPosition(unit);

				bool isOwn = false;
				// This uses the same own-or-enemy rule as the power-plant handler, but unit is
				// dereferenced directly, so the caller must pass a non-null unit.
				if (owner.PlayerUnit != null && GetFaction(unit) == GetFaction(owner.PlayerUnit))
					isOwn = true;
				else if (Modules.WinConditions.FactionNames != null &&
					NamesEqual(GetEntityTypeName(GetFaction(unit)), Modules.WinConditions.FactionNames[0][0]))
					isOwn = true;

				if (isOwn)
				{
					ShowEventMessage(unit, TextDecoder.DecodeBase64Unicode("TwB3AG4AVAByAGkAZQBzAFQAbwBSAGUAdAB1AHIAbgA="));
					SendSoundMessage(unit, unit, owner.OwnTriesToReturn);
					items.Add(owner.OwnTriesToReturn);
				}
				else
				{
					ShowEventMessage(unit, TextDecoder.DecodeBase64Unicode("RQBuAGUAbQB5AFQAcgBpAGUAcwBUAG8AUgBlAHQAdQByAG4A"));
					SendSoundMessage(unit, unit, owner.EnemyTriesToReturn);
					items.Add(owner.EnemyTriesToReturn);
				}
			}

			/// <summary>
			/// Each call builds a new tick state. That state is attached to the magician's tick
			/// event, while the unit and a zero index are held for HandleEntityTick, so registering
			/// the same magician twice attaches two independent handlers.
			/// </summary>
			public void RegisterUnitTick(Unit unit, float time, ResourceType resourceType, MagicianUnit magician)
			{
				MapObjectTickHandler tickState = new MapObjectTickHandler();
				tickState.outerContext = this;
				tickState.unit = unit;
				tickState.entity = magician;
				tickState.index = 0;
				tickState.tickHandler = new Entity.TickDelegate(tickState.HandleEntityTick);

				AddTickHandler(tickState.entity, tickState.tickHandler);
			}

			public void RefreshCoefficientSounds()
			{
				ECaptureTheFlagDisplayManager owner = (ECaptureTheFlagDisplayManager)Owner;
				List<SoundCollectionItem> items = (List<SoundCollectionItem>)SoundItems;

				string key = TextDecoder.DecodeBase64Unicode("");
				var text = TranslateText(GetLanguageManager(), TextDecoder.DecodeBase64Unicode("RQB2AGUAbgB0AE0AZQBzAHMAYQBnAGUAcwA="), key);
				// A translation counts as present only when it is non-empty and differs from the
				// key, because a lookup that echoes the key back is treated as missing.
				if (!IsTextEmpty(text) && TextNotEqual(key, text))
					SendMessageText(Owner, text);

				// All four coefficient-sound categories are cleared first, so after the loop the
				// list holds only the coefficient items that are currently active.
				items.RemoveAll(IsFirstCoefficientSound);
				items.RemoveAll(IsSecondCoefficientSound);
				items.RemoveAll(IsThirdCoefficientSound);
				items.RemoveAll(IsFourthCoefficientSound);

				foreach (SoundMapObjectCoefficientCollectionItem standOffTimerElapsedCoefficientItem in owner.StandOffTimerElapsedCoefficient)
				{
					// This is an exact float comparison: an item at 0.5 or 0.999 is skipped, and
					// only a value of exactly 1 plays and is re-added.
					if (GetCoefficientValue(standOffTimerElapsedCoefficientItem) == 1f)
					{
						foreach (Flag flagElem in Flag.Flags)
						{
							// Each flag gets two sound messages, one at the flag and one at its
							// stand, and both carry the flag's faction.
							SendSoundMessage(flagElem, flagElem, standOffTimerElapsedCoefficientItem);
							SendSoundMessage(flagElem.FlagStand, flagElem, standOffTimerElapsedCoefficientItem);
						}
						items.Add(standOffTimerElapsedCoefficientItem);
					}
				}
			}

			public void ResetStandOffTimers()
			{
				ECaptureTheFlagDisplayManager owner = (ECaptureTheFlagDisplayManager)Owner;
				List<SoundCollectionItem> items = (List<SoundCollectionItem>)SoundItems;

				string key = TextDecoder.DecodeBase64Unicode("UwB0AGEAbgBkAE8AZgBmAFQAaQBtAGUAcgBSAGUAcwBlAHQA");
				var text = TranslateText(GetLanguageManager(), TextDecoder.DecodeBase64Unicode("RQB2AGUAbgB0AE0AZQBzAHMAYQBnAGUAcwA="), key);
				if (!IsTextEmpty(text) && TextNotEqual(key, text))
					SendMessageText(Owner, text);

				// With no flags, no sound is sent, but the reset item is still added to the list
				// below.
				foreach (Flag flagElem in Flag.Flags)
				{
					SendSoundMessage(flagElem, flagElem, owner.StandOffTimerReset);
					SendSoundMessage(flagElem.FlagStand, flagElem, owner.StandOffTimerReset);
				}

				// The reset item is added once per call, however many flags there are.
				items.Add(owner.StandOffTimerReset);
			}

			// Выводит переведённое сообщение, если перевод для ключа существует
			void ShowEventMessage(MapObject source, string key)
			{
				var text = TranslateText(GetLanguageManager(), TextDecoder.DecodeBase64Unicode("RQB2AGUAbgB0AE0AZQBzAHMAYQBnAGUAcwA="), key);
				if (IsTextEmpty(text) || !TextNotEqual(key, text))
					return;

				// The converters are read from DisplayState fields at call time, so a replaced
				// delegate takes effect on the next message.
				Converter<MapObject, string> labelOf = (Converter<MapObject, string>)LabelOf;
				Converter<MapObject, string> carrierNameOf = (Converter<MapObject, string>)CarrierNameConverter;
				Converter<MapObject, ColorValue> colorOf = (Converter<MapObject, ColorValue>)ColorConverter;

				// The translated text is filled with the source's label and carrier name, and the
				// line is coloured by the source.
				SendColoredMessage(Owner, FormatText(text, labelOf(source), carrierNameOf(source)), colorOf(source));
			}

			void SendSoundMessage(MapObject target, MapObject factionSource, SoundCollectionItem item)
			{
				// Every sound message here is a three-element array holding position, sound map
				// object and faction, the same layout the flag handlers pass to MessageSender.
				Converter<object[], MapObject> sender = (Converter<object[], MapObject>)MessageSender;
				Converter<MapObject, FactionType> factionOf = (Converter<MapObject, FactionType>)FactionConverter;

				sender(new object[] { GetMapObjectPosition(target), GetCollectionMapObject(item), factionOf(factionSource) });
			}
		}
	}
}
