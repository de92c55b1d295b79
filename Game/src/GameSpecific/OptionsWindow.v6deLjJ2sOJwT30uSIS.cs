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
		private sealed partial class v
		{
			public void pVQvRoxEw(EButton e)
			{
				OptionsWindow owner = (OptionsWindow)e5pqlnnQf;

				if (kXLImn8ID(qv(owner.window), DAwy9DDL3(StringCodec.DecodeBase64Text(""), qs)) != null)
				{
					qw(kXLImn8ID(qv(owner.window), DAwy9DDL3(StringCodec.DecodeBase64Text(""), qs)), true);
					GTWpPT1sJ(kXLImn8ID(qv(owner.window), qx(StringCodec.DecodeBase64Text(""), qs, StringCodec.DecodeBase64Text(""))), false);
				}

				qs = ZkiYGm5PJ(Z5M9GJkDF(axw4oGZFV(e), YCIesiAia(StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABDAG8AbgBmAGkAZwB1AHIAYQB0AGkAbwBuAFAAYQBnAGUA"))));
				qw(e, false);

				if (kXLImn8ID(qv(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA")) != null)
				{
					Pair<string, ReadOnlyCollection<lQVnekbU0B4PVoMRb0Q>> page = ((ReadOnlyCollection<Pair<string, ReadOnlyCollection<lQVnekbU0B4PVoMRb0Q>>>)owner.T33bTcGbZL)[qs];
					if ((object)page.Second == ((mnkvX3bgEes8pY4hZQi)fHYCjYLw9).pVQvRoxEw)
					{
						Queue<float> rowPositions = new Queue<float>();
						foreach (EControl row in (EControl.ControlCollection)qv(kXLImn8ID(qv(owner.window), qx(StringCodec.DecodeBase64Text(""), qs, StringCodec.DecodeBase64Text("")))))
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

							foreach (lQVnekbU0B4PVoMRb0Q binding in page.Second)
							{
								foreach (string name in (ReadOnlyCollection<string>)binding.wdmfRae3m)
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
										if (qu == null)
										{
											qu = new EComboBox.SelectedIndexChangeDelegate(OrderButtonComboBox_SelectedIndexChange);
										}
										A3OXsw9lh(orderComboBox, qu);
									}

									if (iqSo0NQTJ(name, StringCodec.DecodeBase64Text("")))
									{
										p1k3hwVkj(ok5WoUJ9R((EComboBox)control), ChoiceItem.FirstChoice);
										p1k3hwVkj(ok5WoUJ9R((EComboBox)control), ChoiceItem.SecondChoice);
										EComboBox selectComboBox = (EComboBox)control;
										if (EiVhNlWT5 == null)
										{
											EiVhNlWT5 = new EComboBox.SelectedIndexChangeDelegate(SelectButtonComboBox_SelectedIndexChange);
										}
										A3OXsw9lh(selectComboBox, EiVhNlWT5);
									}

									if (iqSo0NQTJ(name, StringCodec.DecodeBase64Text("UwBrAGkAcAA=")))
									{
										ECheckBox checkBox = (ECheckBox)control;
										if (N8E5QW9N5 == null)
										{
											N8E5QW9N5 = new ECheckBox.CheckedChangeDelegate(SkipCheckBox_CheckedChange);
										}
										ra(checkBox, N8E5QW9N5);
									}

									EControl.ScaleValue position = Y5rctObcs(control);
									EControl.ScaleType scaleType = position.Type;
									Vec2 location = jYckXQxxF(control);
									hEPDSgfKX(control, new EControl.ScaleValue(scaleType, new Vec2(location.X, rowPositions.Dequeue())));
								}
								gibaQsj49(binding.OuxOy6S1b);
							}

							dH9SOVJbGniS91Z3v9R handler = new dH9SOVJbGniS91Z3v9R(OuxOy6S1b);
							owner.Ws3bPw6UFA = (dH9SOVJbGniS91Z3v9R)K32HKWQAh(owner.Ws3bPw6UFA, handler);
							QtTwyQUyj(handler);
						}

						GTWpPT1sJ(kXLImn8ID(qv(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA")), true);
					}
					else
					{
						GTWpPT1sJ(kXLImn8ID(qv(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA")), false);
					}
				}

				GTWpPT1sJ(kXLImn8ID(qv(owner.window), qx(StringCodec.DecodeBase64Text(""), qs, StringCodec.DecodeBase64Text(""))), true);
				owner.pt(null, null);
			}

			public void irxb7XBkk(EButton e)
			{
				OptionsWindow owner = (OptionsWindow)e5pqlnnQf;

				rb(new KeyButton.BindingChangeDelegate(owner.pt));

				if (kXLImn8ID(qv(owner.window), StringCodec.DecodeBase64Text("QwBvAG4AdAByAG8AbABzAC8AQwBvAG4AdAByAG8AbABDAG8AbgBmAGkAZwB1AHIAYQB0AGkAbwBuAFAAYQBnAGUAMABDAGEAbgB2AGEAcwA=")) == null)
				{
					for (int index = 0; index < QUhlx4QYJ(owner.T33bTcGbZL); index++)
					{
						Pair<string, ReadOnlyCollection<lQVnekbU0B4PVoMRb0Q>> page = ((ReadOnlyCollection<Pair<string, ReadOnlyCollection<lQVnekbU0B4PVoMRb0Q>>>)owner.T33bTcGbZL)[index];
						owner.aaVJSsRwQ(index, page.Second);
					}
				}

				owner.ShowAnimation(new DefaultMenuWindow.ShowAnimationCallbackDelegate(Tw8sRLpgT));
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
