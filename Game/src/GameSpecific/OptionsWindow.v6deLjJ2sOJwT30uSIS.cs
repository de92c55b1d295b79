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

				if (kXLImn8ID(qv(owner.window), DAwy9DDL3(StringCodec.DecodeBase64Text(""), shownPage)) != null)
				{
					qw(kXLImn8ID(qv(owner.window), DAwy9DDL3(StringCodec.DecodeBase64Text(""), shownPage)), true);
					GTWpPT1sJ(kXLImn8ID(qv(owner.window), qx(StringCodec.DecodeBase64Text(""), shownPage, StringCodec.DecodeBase64Text(""))), false);
				}

				shownPage = ZkiYGm5PJ(Z5M9GJkDF(axw4oGZFV(e), YCIesiAia(StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABDAG8AbgBmAGkAZwB1AHIAYQB0AGkAbwBuAFAAYQBnAGUA"))));
				qw(e, false);

				if (kXLImn8ID(qv(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA")) != null)
				{
					Pair<string, ReadOnlyCollection<ActionGroup>> page = ((ReadOnlyCollection<Pair<string, ReadOnlyCollection<ActionGroup>>>)owner.bindingPages)[shownPage];
					if ((object)page.Second == ((MouseButtonsPage)mouseButtonsPage).actionGroups)
					{
						Queue<float> rowPositions = new Queue<float>();
						foreach (EControl row in (EControl.ControlCollection)qv(kXLImn8ID(qv(owner.window), qx(StringCodec.DecodeBase64Text(""), shownPage, StringCodec.DecodeBase64Text("")))))
						{
							if (!(row is KeyButton))
							{
								continue;
							}
							if (!rowPositions.Contains(jYckXQxxF(row).Y))
							{
								rowPositions.Enqueue(jYckXQxxF(row).Y);
							}
							ZoNZi9fs4(row);
						}

						if (qy(rowPositions) > 0)
						{
							foreach (EControl child in (EControl.ControlCollection)qv(kXLImn8ID(qv(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA"))))
							{
								if (child is EComboBox)
								{
									GTWpPT1sJ(child, false);
								}
							}

							foreach (ActionGroup binding in page.Second)
							{
								foreach (string name in (ReadOnlyCollection<string>)binding.Actions)
								{
									if (qz(name))
									{
										continue;
									}

									EControl control = kXLImn8ID(qv(owner.window), PmyjsgqNS(StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMALwA="), name));
									if (control == null)
									{
										continue;
									}
									GTWpPT1sJ(control, true);

									if (iqSo0NQTJ(name, StringCodec.DecodeBase64Text("")))
									{
										p1k3hwVkj(ok5WoUJ9R((EComboBox)control), ChoiceItem.FirstChoice);
										p1k3hwVkj(ok5WoUJ9R((EComboBox)control), ChoiceItem.SecondChoice);
										EComboBox orderComboBox = (EComboBox)control;
										if (orderComboBoxHandler == null)
										{
											orderComboBoxHandler = new EComboBox.SelectedIndexChangeDelegate(OrderButtonComboBox_SelectedIndexChange);
										}
										A3OXsw9lh(orderComboBox, orderComboBoxHandler);
									}

									if (iqSo0NQTJ(name, StringCodec.DecodeBase64Text("")))
									{
										p1k3hwVkj(ok5WoUJ9R((EComboBox)control), ChoiceItem.FirstChoice);
										p1k3hwVkj(ok5WoUJ9R((EComboBox)control), ChoiceItem.SecondChoice);
										EComboBox selectComboBox = (EComboBox)control;
										if (selectComboBoxHandler == null)
										{
											selectComboBoxHandler = new EComboBox.SelectedIndexChangeDelegate(SelectButtonComboBox_SelectedIndexChange);
										}
										A3OXsw9lh(selectComboBox, selectComboBoxHandler);
									}

									if (iqSo0NQTJ(name, StringCodec.DecodeBase64Text("UwBrAGkAcAA=")))
									{
										ECheckBox checkBox = (ECheckBox)control;
										if (skipCheckBoxHandler == null)
										{
											skipCheckBoxHandler = new ECheckBox.CheckedChangeDelegate(SkipCheckBox_CheckedChange);
										}
										ra(checkBox, skipCheckBoxHandler);
									}

									EControl.ScaleValue position = Y5rctObcs(control);
									EControl.ScaleType scaleType = position.Type;
									Vec2 location = jYckXQxxF(control);
									hEPDSgfKX(control, new EControl.ScaleValue(scaleType, new Vec2(location.X, rowPositions.Dequeue())));
								}
								gibaQsj49(binding.Buttons);
							}

							CallbackDelegate handler = new CallbackDelegate(UpdateMouseButtonsComboBoxes);
							owner.schemeLoaded = (CallbackDelegate)K32HKWQAh(owner.schemeLoaded, handler);
							QtTwyQUyj(handler);
						}

						GTWpPT1sJ(kXLImn8ID(qv(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA")), true);
					}
					else
					{
						GTWpPT1sJ(kXLImn8ID(qv(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA")), false);
					}
				}

				GTWpPT1sJ(kXLImn8ID(qv(owner.window), qx(StringCodec.DecodeBase64Text(""), shownPage, StringCodec.DecodeBase64Text(""))), true);
				owner.KeyButton_BindingChange(null, null);
			}

			public void KeyBindingsButton_Click(EButton e)
			{
				OptionsWindow owner = (OptionsWindow)optionsWindow;

				rb(new KeyButton.BindingChangeDelegate(owner.KeyButton_BindingChange));

				if (kXLImn8ID(qv(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8AQwBvAG4AdAByAG8AbABDAG8AbgBmAGkAZwB1AHIAYQB0AGkAbwBuAFAAYQBnAGUAMABDAGEAbgB2AGEAcwA=")) == null)
				{
					for (int index = 0; index < QUhlx4QYJ(owner.bindingPages); index++)
					{
						Pair<string, ReadOnlyCollection<ActionGroup>> page = ((ReadOnlyCollection<Pair<string, ReadOnlyCollection<ActionGroup>>>)owner.bindingPages)[index];
						owner.CreatePage(index, page.Second);
					}
				}

				owner.ShowAnimation(new DefaultMenuWindow.ShowAnimationCallbackDelegate(OnShowAnimationFinished));
			}

			private static void OrderButtonComboBox_SelectedIndexChange(EComboBox e)
			{
				if (NBQKrNipo(e) == ChoiceItem.FirstChoice)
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
				if (NBQKrNipo(e) == ChoiceItem.SecondChoice)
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

			private static void SelectButtonComboBox_SelectedIndexChange(EComboBox e)
			{
				if (NBQKrNipo(e) == ChoiceItem.FirstChoice)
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
				if (NBQKrNipo(e) == ChoiceItem.SecondChoice)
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

			private static void SkipCheckBox_CheckedChange(ECheckBox e)
			{
				bZBMPcI7q(H3e898IRf(e));
			}
		}
	}
}
