/*
 * Holds the captured state and callback bodies that the capture-the-flag display manager hands to
 * engine events. When an influence entity goes away, its influence list is updated; once that list
 * empties, the finish message is shown, the tracked map objects are deleted, the creation hook is
 * removed and a finish sound is queued. Other holders mark an entity for deletion or drop a
 * destroyed map object from a list. A volume holder serializes both win sounds at a scaled volume.
 */
using System;
using System.Collections.Generic;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.UISystem;
using Engine.Utils;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	public partial class ECaptureTheFlagDisplayManager : EMessageDisplay.MSender
	{
		private sealed partial class EntityInitializer
		{
			internal sealed partial class PostCreateState
			{
				/// <summary>
				/// Its object's parent supplies the label and colour of the finish message.
				/// </summary>
				private sealed class SelectedMapObjectHolder
				{
					public Entity selectedMapObject;
				}

				private sealed class DeleteEntityScope
				{
					public object deleteSource;
					public object deleteTarget;
					public object deleteCallbackA;
					public object deleteCallbackB;
					public object deleteCallbackC;
					public object deleteContext;
					public object deleteFaction;
					public Entity entity;

					/// <summary>
					/// The sender is ignored. The entity captured in this scope is marked for
					/// deletion instead.
					/// </summary>
					public void DeleteEntity(Entity sender)
					{
						entity.SetShouldDelete();
					}
				}

				private sealed class InfluenceUpdateScope
				{
					public SelectedMapObjectHolder soundHolder;
					public object influenceSource;
					public object influenceTarget;
					public DisplayState state;
					public Pair<List<Influence>, List<MapObject>> influenceLists;
					public Entities.CreateDeleteEntityDelegate onCreated;
					public SoundMapObjectInfluenceCollectionItem influenceItem;

					/// <summary>
					/// The entity must be an Influence, or the cast throws. Each call removes one
					/// entry. The finish steps run only on the call that leaves the list empty.
					/// </summary>
					public void UpdateInfluences(Entity entity)
					{
						// removing an existing influence.
						influenceLists.First.Remove((Influence)entity);

						// With two influences, the first removal leaves a count of 1 and nothing
						// more happens. The second removal brings the count to 0 and runs the
						// finish steps.
						if (influenceLists.First.Count == 0)
						{
							string category = TextDecoder.DecodeBase64Unicode("RQB2AGUAbgB0AE0AZQBzAHMAYQBnAGUAcwA=");
							// A message is sent only when FinishedMessage is set and its
							// translation is non-empty. The translation is a format string that
							// takes the parent's label, and the colour converter gives the message
							// colour.
							if (!string.IsNullOrEmpty(influenceItem.FinishedMessage) &&
								!string.IsNullOrEmpty(LanguageManager.Instance.Translate(category, influenceItem.FinishedMessage)))
							{
								MapObject parent = (MapObject)soundHolder.selectedMapObject.Parent;
								((EMessageDisplay.MSender)state.Owner).SendMessage(
									string.Format(LanguageManager.Instance.Translate(category, influenceItem.FinishedMessage), ((Converter<MapObject, string>)state.LabelOf)(parent)),
									((Converter<MapObject, ColorValue>)state.ColorConverter)(parent));
							}

							// Objects already marked for deletion are skipped, so each is marked
							// once.
							foreach (MapObject mapObject in influenceLists.Second)
							{
								// delete offscreen objects
								if (mapObject.IsSetDeleted)
									continue;
								mapObject.SetShouldDelete();
							}
							// Clearing the list means a later empty-list pass has nothing left to
							// delete.
							influenceLists.Second.Clear();

							// Unsubscribing stops the creation handler from adding objects after
							// the finish.
							if (onCreated != null)
								Entities.Instance.CreateEntity -= onCreated;

							// The finish sound takes its settings from the item's Finished fields,
							// and its Enqueue flag from the item. It is appended to the state's
							// sound list.
							SoundCollectionItem sound = new SoundCollectionItem();
							sound.Enqueue = influenceItem.Enqueue;
							sound.Pitch = influenceItem.FinishedPitch;
							sound.Priority = influenceItem.FinishedPriority;
							sound.Sound = influenceItem.FinishedSound;
							sound.Volume = influenceItem.FinishedVolume;
							((List<SoundCollectionItem>)state.SoundItems).Add(sound);
						}
					}
				}

				private sealed class InfluenceCountScope
				{
					public object source;
					public object influenceCount;
				}
			}

			private sealed class MapObjectCache
			{
				public object mapObjectCache;
			}

			private sealed class EventHookScope
			{
				public object onDestroyingTarget;
				public object onDestroyingList;
				public object postCreatedHandler;
				public object factionHandler;

				private sealed class DestroyHandlerScope
				{
					public object destroyingTarget;
					public object destroyingHandler;
					public object destroyingFaction;
					public object destroyingList;
					public List<MapObject> destroyingOwner;

					/// <summary>
					/// Removing the destroyed object keeps the list free of destroyed entries. The
					/// cast throws if the entity is not a MapObject.
					/// </summary>
					public void OnDestroying(Entity entity)
					{
						destroyingOwner.Remove((MapObject)entity);
					}
				}
			}
		}

		private sealed class UnitScope
		{
			public object unitField;
			public object unitCache;
			public object unitTarget;
		}

		private sealed class SoundScope
		{
			public object soundCache;
		}

		private sealed class VolumeFadeScope
		{
			public DisplayState owner;
			public object[] volumeArray;

			/// <summary>
			/// Both volumes are saved, scaled, serialized and then restored, so repeated calls
			/// don't compound the scaling. For example, a volume of 0.8 with a group volume of 0.5
			/// is serialized as 0.4 and then reset to 0.8.
			/// </summary>
			public void FadeVolumes(object sender)
			{
				ECaptureTheFlagDisplayManager manager = (ECaptureTheFlagDisplayManager)owner.Owner;

				float enemyWonVolume = manager.EnemyWon.Volume;
				float ownWonVolume = manager.OwnWon.Volume;

				manager.EnemyWon.Volume = manager.EnemyWon.Volume * channelGroup.Volume;
				manager.OwnWon.Volume = manager.OwnWon.Volume * channelGroup.Volume;

				// Index 1 requires the array to hold at least two elements.
				volumeArray[1] = manager.EnemyWon.Serialize() + TextDecoder.DecodeBase64Unicode("KgA=") + manager.OwnWon.Serialize();

				manager.EnemyWon.Volume = enemyWonVolume;
				manager.OwnWon.Volume = ownWonVolume;
			}
		}
	}
}
