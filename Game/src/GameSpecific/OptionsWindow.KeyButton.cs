/*
 * A button that shows and edits one slot, bindingIndex, of an input action's binding list for a
 * given owner type. A left click inside the button starts capture. The next key, mouse button or
 * wheel step is written into the slot with Input.SetBindings, unless it is one of the events that
 * end capture. The static capturingButton allows only one capturing button at a time. After a
 * change, sibling buttons for the same action are refreshed and bindingChange is raised.
 * CopyFromTemplate makes a key button look and behave like a button laid out in the GUI.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Engine;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.SoundSystem;
using Engine.UISystem;
using Engine.Utils;
using GameCommon;
using GameEntities;
using Event = GameEntities.Input.Event;

namespace GameSpecific
{
    public partial class OptionsWindow : DefaultMenuWindow
    {
        partial class KeyButton : Engine.UISystem.EButton
        {
            /// <summary>
            /// Shows the slot's display string, or the translated free text when the slot is
            /// missing or empty; for example, strings ["A", ""] with bindingIndex 1 show the free
            /// text. A slot past the end of the bindings becomes a code-0 placeholder tagged with
            /// value. Listeners are notified either way.
            /// </summary>
            public void UpdateControls()
            {
                ReadOnlyCollection<Event> bindings = Array.AsReadOnly(new Event[0]);
                ReadOnlyCollection<string> strings = Input.GetBindings((string)action, owner, (string)value, out bindings);

                if (bindingIndex < strings.Count && strings[bindingIndex] != "")
                    Text = strings[bindingIndex];
                else
                    Text = LanguageManager.Instance.Translate("OptionsWindow.Free", Event.CustomEventTypes.None.ToString());

                if (bindingIndex < bindings.Count)
                    currentBinding = bindings[bindingIndex];
                else
                    currentBinding = new Event(typeof(Event.CustomEventTypes), 0, (string)value);

                if (bindingChange != null)
                    RaiseBindingChange(bindingChange, this, GetBinding());
            }

            protected override void OnAttach()
            {
                base.OnAttach();
                UpdateControls();
            }

            /// <summary>
            /// Releases the shared capture when a capturing button is detached.
            /// </summary>
            protected override void OnDetach()
            {
                base.OnDetach();
                if (capturingButton == this)
                    capturingButton = null;
            }

            protected override bool OnMouseDown(EMouseButtons button)
            {
                var ret = base.OnMouseDown(button);
                // Every mouse-down goes to AddButtonValue, which ignores it unless this button is
                // already capturing. The click that starts capture is therefore never recorded. A
                // left click on a capturing button first ends capture, and the code below then
                // restarts it.
                AddButtonValue(new Event(typeof(Event.CustomEventTypes), (int)ToCustomEventType(button)));

                //begin key capture
                if (button == EMouseButtons.Left)
                {
                    Rect rectangle = CorrectRectangle(ScreenRectangleOf(this), true);
                    if (rectangle.IsContainsPoint(GetMousePosition(GetEngineApp())))
                    {
                        if (capturingButton != null)
                            SetCapturing(capturingButton, false);
                        SetCapturing(this, true);
                        capturingButton = this;
                    }
                }

                return ret;
            }

            protected override bool OnMouseWheel(int delta)
            {
                var ret = base.OnMouseWheel(delta);
                // A positive delta records code 6; zero or a negative delta records code 7.
                AddButtonValue(new Event(typeof(Event.CustomEventTypes), delta > 0 ? 6 : 7));
                return ret;
            }

            protected override bool OnKeyDown(KeyEvent e)
            {
                // While capturing, every key is reported as handled.
                var ret = base.OnKeyDown(e) || capturingButton == this;

                AddButtonValue(new Event(typeof(EKeys), (int)e.Key));

                return ret;
            }

            /// <summary>
            /// Does nothing unless this button is capturing. Escape, the left button or the middle
            /// button only end capture. Any other event is written into the slot. Bindings are
            /// padded with placeholders up to bindingIndex, and any slot already holding the same
            /// event is emptied. The new event then goes into this slot, keeping the slot's Value.
            /// Example: [W, Up] with bindingIndex 1 and W pressed gives [empty, W].
            /// </summary>
            void AddButtonValue(Event e)
            {
                if (capturingButton != this)
                    return;

                //end key capture
                bool endCapture = false;
                if (e.Type == typeof(EKeys))
                    endCapture = e.Code == (int)EKeys.Escape;
                else if (e.Type == typeof(Event.CustomEventTypes))
                    endCapture = e.Code == (int)Event.CustomEventTypes.LeftButton
                        || e.Code == (int)Event.CustomEventTypes.MiddleButton;

                if (!endCapture)
                {
                    //add event
                    ReadOnlyCollection<Event> bindings = null;
                    Input.GetBindings((string)action, owner, (string)value, out bindings);

                    var newBindings = new List<Event>();
                    foreach (var binding in bindings)
                        newBindings.Add(binding);
                    while (bindingIndex >= newBindings.Count)
                        newBindings.Add(new Event(typeof(Event.CustomEventTypes), 0, (string)value));

                    //equals bindings, replace it
                    for (int index = 0; index < newBindings.Count; index++)
                    {
                        if (newBindings[index].Type == e.Type && newBindings[index].Code == e.Code)
                            newBindings[index] = new Event(typeof(Event.CustomEventTypes), 0, newBindings[bindingIndex].Value);
                    }
                    newBindings[bindingIndex] = new Event(e.Type, e.Code, newBindings[bindingIndex].Value);

                    bool changed = Input.SetBindings((string)action, owner, newBindings.AsReadOnly());

                    bindings = Array.AsReadOnly(new Event[0]);
                    ReadOnlyCollection<string> strings = Input.GetBindings((string)action, owner, (string)value, out bindings);

                    // Runs only when SetBindings reports a change. Sibling buttons in the same
                    // parent with the same action, owner and value may have had a slot emptied
                    // above. Each gets the new binding, with a notification only if type, code or
                    // value differ, plus new text.
                    if (changed)
                    {
                        foreach (var control in Parent.Controls)
                        {
                            var eButton = control as KeyButton;
                            if (eButton == null || eButton == this)
                                continue;
                            if ((string)eButton.action != (string)action)
                                continue;
                            if (eButton.owner != owner)
                                continue;
                            if ((string)eButton.value != (string)value)
                                continue;

                            if (eButton.bindingIndex < bindings.Count)
                            {
                                var oldValue = (Event)eButton.currentBinding;
                                var newValue = bindings[eButton.bindingIndex];
                                bool buttonChanged = oldValue.Type != newValue.Type
                                    || oldValue.Code != newValue.Code
                                    || Differ(oldValue.Value, newValue.Value);
                                if (buttonChanged)
                                {
                                    eButton.currentBinding = newValue;
                                    if (bindingChange != null)
                                        RaiseBindingChange(bindingChange, eButton, GetBindingOf(eButton));
                                }
                            }

                            if (eButton.bindingIndex < strings.Count)
                                eButton.Text = strings[eButton.bindingIndex];
                        }
                    }

                    if (bindingIndex < bindings.Count)
                    {
                        currentBinding = bindings[bindingIndex];
                        if (bindingChange != null)
                            RaiseBindingChange(bindingChange, this, GetBinding());
                    }

                    if (bindingIndex < strings.Count)
                        Text = strings[bindingIndex];
                }

                // Capture always ends here, whether or not a binding was written.
                SetCapturing(this, false);
                capturingButton = null;
            }

            /// <summary>
            /// Takes capture and feeds the code-0 placeholder event, which does not end capture.
            /// The slot is therefore overwritten with an empty binding, and then capture ends.
            /// </summary>
            public void DetachCapture()
            {
                if (capturingButton != null)
                    SetCapturing(capturingButton, false);
                capturingButton = this;

                AddButtonValue(new Event(typeof(Event.CustomEventTypes), 0, (string)value));
            }

            /// <summary>
            /// Copies the template's appearance and settings, then clones its children in order.
            /// For an EButton source, each child the source button refers to is matched to the
            /// clone at the same index. This needs the button to have no children beforehand, or
            /// the indices shift.
            /// </summary>
            public void CopyFromTemplate(EControl source)
            {
                SetName(this, GetName(source));
                SetPosition(this, GetPosition(source));
                SetSize(this, GetSize(source));
                SetHorizontalAlign(this, GetHorizontalAlign(source));
                SetVerticalAlign(this, GetVerticalAlign(source));
                SetBackTexture(this, GetBackTexture(source));
                SetBackTextureTile(this, GetBackTextureTile(source));
                SetBackTextureCoord(this, GetBackTextureCoord(source));
                SetSizeByBackTexture(this, GetSizeByBackTexture(source));
                SetTopMost(this, GetTopMost(source));
                SetVisible(this, GetVisible(source));
                SetEnable(this, GetEnable(source));
                SetBackColor(this, GetBackColor(source));
                SetColorMultiplier(this, GetColorMultiplier(source));
                SetMouseCover(this, GetMouseCover(source));
                yLJvOVleX2(this, NdSvRl3NG2(source));
                n75v2RQuTf(this, bK4vsDCpt6(source));
                sj(this, vvfvyVuYBi(source));
                ncHv1KLFeY(this, sk(source));
                Text = GetText(source);
                YCvve9ViM4(this, kmav4Y55DU(source));
                qSavYu9JSr(this, VrYv9q71B3(source));
                sm(this, K76vk9yMpC(source));
                sn(this, bnyvxBSAAZ(source));

                foreach (var child in source.Controls)
                    AddControl(Controls, (EControl)CloneControl(child));

                var sourceButton = source as Engine.UISystem.EButton;
                if (sourceButton == null)
                    return;

                // The capture flag is set from the source's focus state.
                SetCapturing(this, IsFocused(sourceButton));
                Z2ev3E3gDA(this, JDbvWtyFLE(sourceButton));
                h3GvVLxYwN(this, so(sourceButton));

                for (int index = 0; index < source.Controls.Count; index++)
                {
                    var child = source.Controls[index];
                    if (child == sp(sourceButton))
                        mQeva8iH2a(this, Controls[index]);
                    if (child == s3rvHVSYEw(sourceButton))
                        S4PvwAITDq(this, Controls[index]);
                    if (child == hamvtf9abC(sourceButton))
                        qGovB9lVxx(this, Controls[index]);
                    if (child == X75vFp4NOi(sourceButton))
                        Urgvle8u60(this, Controls[index]);
                    if (child == LFBvKKBx6Q(sourceButton))
                        QJnvLihTl7(this, Controls[index]);
                }
            }
        }
    }
}
