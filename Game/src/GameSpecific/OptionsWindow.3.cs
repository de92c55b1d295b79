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
        partial class psvTlMbT8snRModG9nh : Engine.UISystem.EButton
        {
            public void UpdateControls()
            {
                ReadOnlyCollection<Event> bindings = Array.AsReadOnly(new Event[0]);
                ReadOnlyCollection<string> strings = Input.GetBindings((string)Ua2vCXSYsI, dHCvPLmu7X, (string)c0ivTVP7ei, out bindings);

                if (ggjvqg8lQO < strings.Count && strings[ggjvqg8lQO] != "")
                    Text = strings[ggjvqg8lQO];
                else
                    Text = LanguageManager.Instance.Translate("OptionsWindow.Free", Event.CustomEventTypes.None.ToString());

                if (ggjvqg8lQO < bindings.Count)
                    MZwv7MYYWV = bindings[ggjvqg8lQO];
                else
                    MZwv7MYYWV = new Event(typeof(Event.CustomEventTypes), 0, (string)c0ivTVP7ei);

                if (blZv6jEgdp != null)
                    ZkiYGm5PJ(blZv6jEgdp, this, d8DvM64L0s());
            }

            protected override void OnAttach()
            {
                base.OnAttach();
                UpdateControls();
            }

            protected override void OnDetach()
            {
                base.OnDetach();
                if (rv == (object)this)
                    rv = null;
            }

            protected override bool OnMouseDown(EMouseButtons button)
            {
                var ret = base.OnMouseDown(button);
                AddButtonValue(new Event(typeof(Event.CustomEventTypes), (int)rz(button)));

                //begin key capture
                if (button == EMouseButtons.Left)
                {
                    Rect rectangle = PmyjsgqNS(sa(this), true);
                    if (rectangle.IsContainsPoint(ok5WoUJ9R(iqSo0NQTJ())))
                    {
                        if (rv != null)
                            p1k3hwVkj(rv, false);
                        A3OXsw9lh(this, true);
                        rv = this;
                    }
                }

                return ret;
            }

            protected override bool OnMouseWheel(int delta)
            {
                var ret = base.OnMouseWheel(delta);
                AddButtonValue(new Event(typeof(Event.CustomEventTypes), delta > 0 ? 6 : 7));
                return ret;
            }

            protected override bool OnKeyDown(KeyEvent e)
            {
                var ret = base.OnKeyDown(e) || rv == (object)this;

                AddButtonValue(new Event(typeof(EKeys), (int)e.Key));

                return ret;
            }

            void AddButtonValue(Event e)
            {
                if (rv != (object)this)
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
                    Input.GetBindings((string)Ua2vCXSYsI, dHCvPLmu7X, (string)c0ivTVP7ei, out bindings);

                    var newBindings = new List<Event>();
                    foreach (var binding in bindings)
                        newBindings.Add(binding);
                    while (ggjvqg8lQO >= newBindings.Count)
                        newBindings.Add(new Event(typeof(Event.CustomEventTypes), 0, (string)c0ivTVP7ei));

                    //equals bindings, replace it
                    for (int index = 0; index < newBindings.Count; index++)
                    {
                        if (newBindings[index].Type == e.Type && newBindings[index].Code == e.Code)
                            newBindings[index] = new Event(typeof(Event.CustomEventTypes), 0, newBindings[ggjvqg8lQO].Value);
                    }
                    newBindings[ggjvqg8lQO] = new Event(e.Type, e.Code, newBindings[ggjvqg8lQO].Value);

                    bool changed = Input.SetBindings((string)Ua2vCXSYsI, dHCvPLmu7X, newBindings.AsReadOnly());

                    bindings = Array.AsReadOnly(new Event[0]);
                    ReadOnlyCollection<string> strings = Input.GetBindings((string)Ua2vCXSYsI, dHCvPLmu7X, (string)c0ivTVP7ei, out bindings);

                    if (changed)
                    {
                        foreach (var control in Parent.Controls)
                        {
                            var eButton = control as psvTlMbT8snRModG9nh;
                            if (eButton == null || eButton == this)
                                continue;
                            if ((string)eButton.Ua2vCXSYsI != (string)Ua2vCXSYsI)
                                continue;
                            if (eButton.dHCvPLmu7X != dHCvPLmu7X)
                                continue;
                            if ((string)eButton.c0ivTVP7ei != (string)c0ivTVP7ei)
                                continue;

                            if (eButton.ggjvqg8lQO < bindings.Count)
                            {
                                var oldValue = (Event)eButton.MZwv7MYYWV;
                                var newValue = bindings[eButton.ggjvqg8lQO];
                                bool buttonChanged = oldValue.Type != newValue.Type
                                    || oldValue.Code != newValue.Code
                                    || klHtxXXSY(oldValue.Value, newValue.Value);
                                if (buttonChanged)
                                {
                                    eButton.MZwv7MYYWV = newValue;
                                    if (blZv6jEgdp != null)
                                        ZkiYGm5PJ(blZv6jEgdp, eButton, TtsBwNF0E(eButton));
                                }
                            }

                            if (eButton.ggjvqg8lQO < strings.Count)
                                eButton.Text = strings[eButton.ggjvqg8lQO];
                        }
                    }

                    if (ggjvqg8lQO < bindings.Count)
                    {
                        MZwv7MYYWV = bindings[ggjvqg8lQO];
                        if (blZv6jEgdp != null)
                            ZkiYGm5PJ(blZv6jEgdp, this, d8DvM64L0s());
                    }

                    if (ggjvqg8lQO < strings.Count)
                        Text = strings[ggjvqg8lQO];
                }

                A3OXsw9lh(this, false);
                rv = null;
            }

            public void DetachCapture()
            {
                if (rv != null)
                    p1k3hwVkj(rv, false);
                rv = this;

                AddButtonValue(new Event(typeof(Event.CustomEventTypes), 0, (string)c0ivTVP7ei));
            }

            public void CopyFromTemplate(EControl source)
            {
                QUhlx4QYJ(this, sc(source));
                UEoLFpC9s(this, NBQKrNipo(source));
                bZBMPcI7q(this, H3e898IRf(source));
                yFZUq7RDb(this, wgaSCw1xY(source));
                XOdi6LFst(this, ZmOGMsfTp(source));
                MvhQ8M8YY(this, yFJn6E23I(source));
                fHYCjYLw9(this, HEw77lOQr(source));
                se(this, sd(source));
                sf(this, e5pqlnnQf(source));
                N8E5QW9N5(this, EiVhNlWT5(source));
                b4UrV4K11(this, sg(source));
                iZNAcgbuS(this, cidmGRICj(source));
                sh(this, ZluzrodVB(source));
                si(this, TIEvvUC3yy(source));
                bHqvfR7mvg(this, dmxvJH9rMS(source));
                yLJvOVleX2(this, NdSvRl3NG2(source));
                n75v2RQuTf(this, bK4vsDCpt6(source));
                sj(this, vvfvyVuYBi(source));
                ncHv1KLFeY(this, sk(source));
                Text = sl(source);
                YCvve9ViM4(this, kmav4Y55DU(source));
                qSavYu9JSr(this, VrYv9q71B3(source));
                sm(this, K76vk9yMpC(source));
                sn(this, bnyvxBSAAZ(source));

                foreach (var child in source.Controls)
                    qABvjsVQaV(Controls, (EControl)VBbvdTDt9y(child));

                var sourceButton = source as Engine.UISystem.EButton;
                if (sourceButton == null)
                    return;

                A3OXsw9lh(this, Sm6voV72kC(sourceButton));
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
