/*
 * Drives the key-binding pages of the options window. KeyBindingsButton_Click subscribes the owner
 * to binding changes, builds the pages once, and plays the show animation. TabButton_Click
 * switches the shown page by the number in the tab's name. On its first visit to the mouse-buttons
 * page, it swaps that page's KeyButtons for the combo boxes and check box of a separate panel and
 * places them on the freed rows. The static handlers turn those choices into RTS bindings through
 * Input.SetBindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Engine;
using Engine.UISystem;
using Engine.Utils;
using Engine.MathEx;
using GameEntities;
using Game;

namespace GameSpecific
{
	public partial class OptionsWindow : DefaultMenuWindow
	{
		private sealed partial class KeyBindingsHandler
		{
			public void TabButton_Click(EButton e)
			{
				OptionsWindow owner = (OptionsWindow)optionsWindow;

				// Re-enables the previous tab button and hides its page before switching.
				if (GetControl(GetControls(owner.window), Concat(StringCodec.DecodeBase64Text(""), shownPage)) != null)
				{
					SetEnable(GetControl(GetControls(owner.window), Concat(StringCodec.DecodeBase64Text(""), shownPage)), true);
					SetVisible(GetControl(GetControls(owner.window), Concat(StringCodec.DecodeBase64Text(""), shownPage, StringCodec.DecodeBase64Text(""))), false);
				}

				// The tab name is a fixed prefix followed by the page number; the text after the
				// prefix is parsed, so the prefix followed by 2 gives page 2. The clicked tab is
				// then disabled to mark it as current.
				shownPage = ParseInt(Substring(GetName(e), GetLength(StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABDAG8AbgBmAGkAZwB1AHIAYQB0AGkAbwBuAFAAYQBnAGUA"))));
				SetEnable(e, false);

				if (GetControl(GetControls(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA")) != null)
				{
					Pair<string, ReadOnlyCollection<ActionGroup>> page = ((ReadOnlyCollection<Pair<string, ReadOnlyCollection<ActionGroup>>>)owner.bindingPages)[shownPage];
					// A reference comparison: a match means this page uses the very group list
					// stored for the mouse-buttons page.
					if (page.Second == ((MouseButtonsPage)mouseButtonsPage).actionGroups)
					{
						// Collects the distinct Y positions of the page's KeyButtons in first-seen
						// order and detaches the buttons. The queue hands the n-th row to the n-th
						// control placed below.
						Queue<float> rowPositions = new Queue<float>();
						foreach (EControl row in GetControls(GetControl(GetControls(owner.window), Concat(StringCodec.DecodeBase64Text(""), shownPage, StringCodec.DecodeBase64Text("")))))
						{
							if (!(row is KeyButton))
							{
								continue;
							}
							if (!rowPositions.Contains(GetPositionValue(row).Y))
							{
								rowPositions.Enqueue(GetPositionValue(row).Y);
							}
							Detach(row);
						}

						// Only the first visit finds KeyButtons, because they were detached then.
						// Later visits see an empty queue and skip the layout and handler wiring.
						if (GetCount(rowPositions) > 0)
						{
							foreach (EControl child in GetControls(GetControl(GetControls(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA"))))
							{
								if (child is EComboBox)
								{
									SetVisible(child, false);
								}
							}

							// Each non-empty action name refers to a control in the mouse-buttons
							// panel. Named combo boxes get both choice items and a cached handler,
							// and the named check box gets the skip handler. Every control found
							// takes the next queued row's Y and keeps its own X and scale type. At
							// least as many rows as controls are needed, since Dequeue throws on
							// an empty queue.
							foreach (ActionGroup binding in page.Second)
							{
								foreach (string name in (ReadOnlyCollection<string>)binding.Actions)
								{
									if (IsNullOrEmpty(name))
									{
										continue;
									}

									EControl control = GetControl(GetControls(owner.window), Concat(StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMALwA="), name));
									if (control == null)
									{
										continue;
									}
									SetVisible(control, true);

									if (AreEqual(name, StringCodec.DecodeBase64Text("")))
									{
										AddItem(GetItems((EComboBox)control), ChoiceItem.FirstChoice);
										AddItem(GetItems((EComboBox)control), ChoiceItem.SecondChoice);
										EComboBox orderComboBox = (EComboBox)control;
										if (orderComboBoxHandler == null)
										{
											orderComboBoxHandler = new EComboBox.SelectedIndexChangeDelegate(OrderButtonComboBox_SelectedIndexChange);
										}
										AddSelectedIndexChange(orderComboBox, orderComboBoxHandler);
									}

									if (AreEqual(name, StringCodec.DecodeBase64Text("")))
									{
										AddItem(GetItems((EComboBox)control), ChoiceItem.FirstChoice);
										AddItem(GetItems((EComboBox)control), ChoiceItem.SecondChoice);
										EComboBox selectComboBox = (EComboBox)control;
										if (selectComboBoxHandler == null)
										{
											selectComboBoxHandler = new EComboBox.SelectedIndexChangeDelegate(SelectButtonComboBox_SelectedIndexChange);
										}
										AddSelectedIndexChange(selectComboBox, selectComboBoxHandler);
									}

									if (AreEqual(name, StringCodec.DecodeBase64Text("UwBrAGkAcAA=")))
									{
										ECheckBox checkBox = (ECheckBox)control;
										if (skipCheckBoxHandler == null)
										{
											skipCheckBoxHandler = new ECheckBox.CheckedChangeDelegate(SkipCheckBox_CheckedChange);
										}
										AddCheckedChange(checkBox, skipCheckBoxHandler);
									}

									EControl.ScaleValue position = GetPosition(control);
									EControl.ScaleType scaleType = position.Type;
									Vec2 location = GetPositionValue(control);
									SetPosition(control, new EControl.ScaleValue(scaleType, new Vec2(location.X, rowPositions.Dequeue())));
								}
								// Clears the group's button list, since its buttons were detached
								// above.
								ClearButtons(binding.Buttons);
							}

							// Added to schemeLoaded so SchemeLoader.Load resyncs the combo boxes
							// after each scheme load. It is also called now to set their initial
							// state.
							CallbackDelegate handler = new CallbackDelegate(UpdateMouseButtonsComboBoxes);
							owner.schemeLoaded = (CallbackDelegate)CombineHandlers(owner.schemeLoaded, handler);
							Call(handler);
						}

						SetVisible(GetControl(GetControls(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA")), true);
					}
					else
					{
						SetVisible(GetControl(GetControls(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA")), false);
					}
				}

				SetVisible(GetControl(GetControls(owner.window), Concat(StringCodec.DecodeBase64Text(""), shownPage, StringCodec.DecodeBase64Text(""))), true);
				// Null arguments ask the owner to refresh its binding state for the newly shown
				// page.
				owner.KeyButton_BindingChange(null, null);
			}

			public void KeyBindingsButton_Click(EButton e)
			{
				OptionsWindow owner = (OptionsWindow)optionsWindow;

				AddBindingChange(new KeyButton.BindingChangeDelegate(owner.KeyButton_BindingChange));

				// Pages are built only while the first page's canvas does not exist yet, so
				// building happens once.
				if (GetControl(GetControls(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8AQwBvAG4AdAByAG8AbABDAG8AbgBmAGkAZwB1AHIAYQB0AGkAbwBuAFAAYQBnAGUAMABDAGEAbgB2AGEAcwA=")) == null)
				{
					for (int index = 0; index < GetPageCount(owner.bindingPages); index++)
					{
						Pair<string, ReadOnlyCollection<ActionGroup>> page = ((ReadOnlyCollection<Pair<string, ReadOnlyCollection<ActionGroup>>>)owner.bindingPages)[index];
						owner.CreatePage(index, page.Second);
					}
				}

				owner.ShowAnimation(new DefaultMenuWindow.ShowAnimationCallbackDelegate(OnShowAnimationFinished));
			}

			/// <summary>
			/// FirstChoice binds the first action to ButtonA and the second to ButtonB;
			/// SecondChoice swaps them. Any other selection leaves the bindings as they are.
			/// </summary>
			private static void OrderButtonComboBox_SelectedIndexChange(EComboBox e)
			{
				if (GetSelectedItem(e) == ChoiceItem.FirstChoice)
				{
					Input.SetBindings
					(
						StringCodec.DecodeBase64Text(""),
						typeof(RTSGameTypeHandler),
						new List<Input.Event>
						(
							new Input.Event[]
							{
								new Input.Event(typeof(Input.Event.CustomEventTypes), (int)Input.Event.CustomEventTypes.ButtonA)
							}
						).AsReadOnly()
					);
					Input.SetBindings
					(
						StringCodec.DecodeBase64Text("SQBzAHMAdQBlAEQAZQBmAGEAdQBsAHQATwByAGQAZQByAA=="),
						typeof(RTSGameTypeHandler),
						new List<Input.Event>
						(
							new Input.Event[]
							{
								new Input.Event(typeof(Input.Event.CustomEventTypes), (int)Input.Event.CustomEventTypes.ButtonB)
							}
						).AsReadOnly()
					);
				}
				if (GetSelectedItem(e) == ChoiceItem.SecondChoice)
				{
					Input.SetBindings
					(
						StringCodec.DecodeBase64Text(""),
						typeof(RTSGameTypeHandler),
						new List<Input.Event>
						(
							new Input.Event[]
							{
								new Input.Event(typeof(Input.Event.CustomEventTypes), (int)Input.Event.CustomEventTypes.ButtonB)
							}
						).AsReadOnly()
					);
					Input.SetBindings
					(
						StringCodec.DecodeBase64Text("SQBzAHMAdQBlAEQAZQBmAGEAdQBsAHQATwByAGQAZQByAA=="),
						typeof(RTSGameTypeHandler),
						new List<Input.Event>
						(
							new Input.Event[]
							{
								new Input.Event(typeof(Input.Event.CustomEventTypes), (int)Input.Event.CustomEventTypes.ButtonA)
							}
						).AsReadOnly()
					);
				}
			}

			/// <summary>
			/// Same swap of ButtonA and ButtonB as the order combo box, but the second action also
			/// keeps Escape in both choices.
			/// </summary>
			private static void SelectButtonComboBox_SelectedIndexChange(EComboBox e)
			{
				if (GetSelectedItem(e) == ChoiceItem.FirstChoice)
				{
					Input.SetBindings
					(
						StringCodec.DecodeBase64Text(""),
						typeof(RTSGameTypeHandler),
						new List<Input.Event>
						(
							new Input.Event[]
							{
								new Input.Event(typeof(Input.Event.CustomEventTypes), (int)Input.Event.CustomEventTypes.ButtonA)
							}
						).AsReadOnly()
					);
					Input.SetBindings
					(
						StringCodec.DecodeBase64Text(""),
						typeof(RTSGameTypeHandler),
						new List<Input.Event>
						(
							new Input.Event[]
							{
								new Input.Event(typeof(Input.Event.CustomEventTypes), (int)Input.Event.CustomEventTypes.ButtonB),
								new Input.Event(typeof(EKeys), (int)EKeys.Escape)
							}
						).AsReadOnly()
					);
				}
				if (GetSelectedItem(e) == ChoiceItem.SecondChoice)
				{
					Input.SetBindings
					(
						StringCodec.DecodeBase64Text(""),
						typeof(RTSGameTypeHandler),
						new List<Input.Event>
						(
							new Input.Event[]
							{
								new Input.Event(typeof(Input.Event.CustomEventTypes), (int)Input.Event.CustomEventTypes.ButtonB)
							}
						).AsReadOnly()
					);
					Input.SetBindings
					(
						StringCodec.DecodeBase64Text(""),
						typeof(RTSGameTypeHandler),
						new List<Input.Event>
						(
							new Input.Event[]
							{
								new Input.Event(typeof(Input.Event.CustomEventTypes), (int)Input.Event.CustomEventTypes.ButtonA),
								new Input.Event(typeof(EKeys), (int)EKeys.Escape)
							}
						).AsReadOnly()
					);
				}
			}

			/// <summary>
			/// Passes the check box state to SetSkip.
			/// </summary>
			private static void SkipCheckBox_CheckedChange(ECheckBox e)
			{
				SetSkip(IsChecked(e));
			}
		}
	}
}
