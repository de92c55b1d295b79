/*
 * Map-script helpers that mirror game actions to peers. A public method writes its arguments into
 * an EventSerializer.OutgoingPacket bound to the static handler of the same name, sends it, then
 * applies the change through a Local method. On arrival, the static handler reads the values back
 * in the same order and calls the same Local method, usually on Instance. State is kept on the
 * most recently constructed script: the timer and tower-count boxes, the current text box window,
 * the cached player and AI magicians, and the AI faction unit list. Several features hook Map or
 * entity Tick and Destroying events and unhook themselves once done.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.PhysicsSystem;
using Engine.UISystem;
using Engine.Renderer;
using Engine.FileSystem;
using Engine.SoundSystem;
using GameEntities;
using GameSpecific;
using Modules.CaptureTheFlag;
using EventSerialization;

namespace MapSciptFunctions
{
    /// <summary>
    /// MapScript class for some script functions.
    /// </summary>
    public partial class MapSciptFunctions
    {
        #region Fields

        /// <summary>
        /// Assigned by every constructor call; the static packet handlers reach script state only
        /// through Instance, which reads this field.
        /// </summary>
        static MapSciptFunctions instance;
        //GUI fields
        EControl GUIcontrol;
        ETextBox timerControl;
        ETextBox PlayerControl;
        ETextBox AIControl;
        /// <summary>
        /// Added to Simulation.TickTime to give the moment a newly created message or text box
        /// becomes visible.
        /// </summary>
        float showTimeMessageBoxTime;
        /// <summary>
        /// Simulation time at which the countdown reaches zero; UpdateTimer subtracts the current
        /// tick time from it on every map tick.
        /// </summary>
        float timerEndTime;
        /// <summary>
        /// Seconds remaining, recomputed by UpdateTimer on each tick while the timer is subscribed.
        /// </summary>
        protected float Timer = 0;
        /// <summary>
        /// Counters raised by BuildingScope when a faction's building is constructed and lowered by
        /// the tower Destroying handlers; the display shows their ToString.
        /// </summary>
        protected int PlayerTowers = 0;
        protected int AiTowers = 0;
        /// <summary>
        /// The single text box window this script keeps on screen; each new box is expected to
        /// replace it after RemoveCurrentTextBoxWindow has detached the old one.
        /// </summary>
        EControl textBoxWindow;
        /// <summary>
        /// Cached by FindPlayerAndAI, which skips its search only when both player and ai are
        /// already set.
        /// </summary>
        GameEntities.MagicianUnit player;
        GameEntities.MagicianUnit ai;
        /// <summary>
        /// Built on the first read of AIFactionObjects and kept current by Destroying and
        /// CreateEntity handlers.
        /// </summary>
        List<GameEntities.Unit> aiFactionObjects;
        /// <summary>
        /// Read by BlockSpellsTick on every game map tick to decide between blocking and restoring
        /// spells.
        /// </summary>
        bool blockingSpellsActive;

        #endregion

        #region Instance
        /// <summary>
        /// The script constructed last is the one that incoming packets act on.
        /// </summary>
        public MapSciptFunctions()
        {
            instance = this;
        }

        static MapSciptFunctions Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // When no script exists yet, a new one is built; its constructor stores itself in
                // instance, so later calls reuse that object.
                return instance ?? new MapSciptFunctions();
            }
        }
        #endregion

        #region ShowStatisticsModeChanged
        /// <summary>
        /// handles changed statistics mode
        /// </summary>
        /// <param name="incomingPacket"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowStatisticsModeChanged(EventSerializer.IncomingPacket incomingPacket)
        {
            long mode = 0;
            // The mode arrives as a long because SendShowStatisticsMode widens the enum through
            // int, and it is narrowed back the same way here.
            incomingPacket.Read(ref mode);
            ChallengeResultWindow.ShowStatistics((ChallengeResultWindow.ShowStatisticsMode)(int)mode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SendShowStatisticsMode(ChallengeResultWindow.ShowStatisticsMode mode)
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(ShowStatisticsModeChanged);
            packet.Write((long)(int)mode);
            packet.Send();
        }
        #endregion

        #region VoidTest
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VoidTest()
        {
            
        }
        #endregion

        #region HideFlag
        /// <summary>
        /// moves the flag to the given position and deletes its flag stand
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HideFlag(Modules.CaptureTheFlag.Flag flag, Vec3 position)
        {
            // The packet is bound to the IncomingPacket overload of HideFlag, which reads flag and
            // then position, so the write order here must stay the same.
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(HideFlag);

            packet.Write(flag);
            packet.Write(position);
            packet.Send();
            // Applied locally after sending, so the sender and its peers end in the same state.
            HideFlagLocal(flag, position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HideFlag(EventSerializer.IncomingPacket incomingPacket)
        {
            Entity flag = null;
            Vec3 position = Vec3.Zero;
            incomingPacket.Read(ref flag);
            incomingPacket.Read(ref position);
            // The entity is read as Entity and cast back to Flag; an entity of any other type
            // makes this cast throw InvalidCastException.
            HideFlagLocal((Modules.CaptureTheFlag.Flag)flag, position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void HideFlagLocal(Modules.CaptureTheFlag.Flag flag, Vec3 position)
        {
            flag.Position = position;
            // The flag stand is only marked through SetShouldDelete, not removed at once.
            flag.FlagStand.SetShouldDelete();
        }
        #endregion

        #region ShowTimerGUI
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowTimerGUI(float time)
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(ShowTimerGUI);

            packet.Write(time);
            packet.Send();
            // Runs locally after the packet goes out; peers reach ShowTimerGUILocal through the
            // static handler with the same time.
            ShowTimerGUILocal(time);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShowTimerGUILocal(float time)
        {
            EControl displayManager = null;
            EControl.DefaultEventDelegate findDisplayManager = null;

            if (this.GUIcontrol == null)
            {
                // The panel is created once and reused, so the timer and the tower display share
                // one GUIcontrol.
                this.GUIcontrol = ControlDeclarationManager.Instance.CreateControl("");
            }
            // Finds the timer text box on the shared panel by child name and makes it visible.
            this.timerControl = (ETextBox)this.GUIcontrol.Controls[""];
            this.timerControl.Visible = true;

            // Depth-first search from the screen root for the first ECaptureTheFlagDisplayManager.
            // The local is declared first so the anonymous method can call itself. Once a match is
            // stored, every later call returns before descending further.
            findDisplayManager = delegate(EControl control)
            {
                if (control is ECaptureTheFlagDisplayManager)
                {
                    displayManager = control;
                }
                if (displayManager != null)
                {
                    return;
                }
                foreach (EControl child in control.Controls)
                {
                    findDisplayManager(child);
                }
            };
            findDisplayManager(ScreenControlManager.Instance);

            // The panel is attached only while it has no control manager yet, meaning it is not on
            // screen. It is added to the display manager's grandparent. If the search found no
            // display manager, displayManager is still null here and this dereference throws
            // NullReferenceException.
            if (this.GUIcontrol.GetControlManager == null)
            {
                displayManager.Parent.Parent.Controls.Add(this.GUIcontrol);
            }
            // For example, at tick time 120 with time 90, the countdown ends at 210.
            this.timerEndTime = Simulation.TickTime + time;
            // Removing before adding leaves exactly one UpdateTimer subscription even when the
            // timer is shown again.
            Map.Instance.Tick -= UpdateTimer;
            Map.Instance.Tick += UpdateTimer;
            // A further child of the panel is shown only while
            // SkirmishExtendedWindow.TowerModeActive is set.
            this.GUIcontrol.Controls[TextDecoder.DecodeBase64Unicode("QwBhAHAAQQBuAGMAaABvAHIALwBOAHUAbQBiAGUAcgBPAGYAVABvAHcAZQByAHMA")].Visible = SkirmishExtendedWindow.TowerModeActive;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowTimerGUI(EventSerializer.IncomingPacket incomingPacket)
        {
            float time = 0;
            incomingPacket.Read(ref time);
            // The handler is static, so it applies the change to Instance.
            Instance.ShowTimerGUILocal(time);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void UpdateTimer(Entity entity)
        {
            this.Timer = this.timerEndTime - Simulation.TickTime;
            // For example, 125.7 seconds left gives 2 minutes and 5 seconds. Because 5 is below
            // 10, the decoded padding string is placed before the seconds.
            int minutes = (int)(this.Timer / 60f);
            int seconds = (int)(this.Timer - minutes * 60f);
            string text = minutes + TextDecoder.DecodeBase64Unicode("OgA=") + (seconds < 10 ? TextDecoder.DecodeBase64Unicode("MAA=") : "") + seconds;
            // Text is assigned only when it changes, so ticks within the same displayed second
            // leave the control untouched.
            if (this.timerControl.Text != text)
            {
                this.timerControl.Text = text;
            }
        }
        #endregion

        #region HideTimerGUI
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void HideTimerGUI()
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(HideTimerGUI);

            packet.Send();
            HideTimerGUILocal();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HideTimerGUILocal()
        {
            // Hides the box and unsubscribes UpdateTimer. timerControl must already have been set
            // by ShowTimerGUILocal, or this throws.
            this.timerControl.Visible = false;
            Map.Instance.Tick -= UpdateTimer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void HideTimerGUI(EventSerializer.IncomingPacket incomingPacket)
        {
            // Unlike other handlers, this one reads nothing from the packet because HideTimerGUI
            // writes no values.
            Instance.HideTimerGUILocal();
        }
        #endregion

        #region ShowNumberOfTowersGUI
        /// <summary>
        /// displays the number of towers as text when a building is constructed or destroyed
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowNumberOfTowersGUI()
        {
            // BuildingScope keeps the delegate instances it subscribes, so its Remove handlers can
            // take the same delegates off the static event when the map goes away.
            BuildingScope scope = new BuildingScope();
            scope.owner = this;
            // The display is set up, and the setup sent to peers, before any counting handler is
            // attached.
            InitNumberOfTowersGUI();
            scope.playerTowerDestroying = new Entity.DestroyingDelegate(OnPlayerTowerDestroying);
            scope.playerBuildingConstructed = new SpellConstructBuilding.BuildingConstructedDelegate(scope.OnPlayerBuildingConstructed);
            // The player and AI handlers both listen to the same static BuildingConstructed event;
            // each one filters by its own faction.
            SpellConstructBuilding.BuildingConstructed += scope.playerBuildingConstructed;
            // BuildingConstructed is static and would outlive the map, so destroying the game map
            // removes both construction subscriptions.
            GameMap.Instance.Destroying += new Entity.DestroyingDelegate(scope.RemovePlayerBuildingHandler);
            scope.aiTowerDestroying = new Entity.DestroyingDelegate(OnAiTowerDestroying);
            scope.aiBuildingConstructed = new SpellConstructBuilding.BuildingConstructedDelegate(scope.OnAiBuildingConstructed);
            SpellConstructBuilding.BuildingConstructed += scope.aiBuildingConstructed;
            GameMap.Instance.Destroying += new Entity.DestroyingDelegate(scope.RemoveAiBuildingHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnPlayerTowerDestroying(Entity entity)
        {
            // Runs from the Destroying event of a tower that BuildingScope counted when it was
            // constructed.
            PlayerTowers--;
            SendNumberOfTowersDisplayText(this.PlayerControl, PlayerTowers.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void OnAiTowerDestroying(Entity entity)
        {
            AiTowers--;
            SendNumberOfTowersDisplayText(this.AIControl, AiTowers.ToString());
        }
        #endregion

        #region InitShowNumberOfTowersGUI
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitNumberOfTowersGUI()
        {
            // The packet carries no values; the receiving handler only runs
            // InitNumberOfTowersGUILocal.
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(InitShowNumberOfTowersGUI);

            packet.Send();
            InitNumberOfTowersGUILocal();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void InitNumberOfTowersGUILocal()
        {
            EControl displayManager = null;
            EControl.DefaultEventDelegate findDisplayManager = null;

            // Same lazy panel creation as in ShowTimerGUILocal, so whichever display starts first
            // creates the panel.
            if (this.GUIcontrol == null)
            {
                this.GUIcontrol = ControlDeclarationManager.Instance.CreateControl("");
            }
            // Fetches the player and AI count boxes by child path and shows their common parent
            // group.
            this.PlayerControl = (ETextBox)this.GUIcontrol.Controls[TextDecoder.DecodeBase64Unicode("QwBhAHAAQQBuAGMAaABvAHIALwBOAHUAbQBiAGUAcgBPAGYAVABvAHcAZQByAHMALwBQAGwAYQB5AGUAcgBOAHUAbQBiAGUAcgBPAGYAVABvAHcAZQByAHMA")];
            this.AIControl = (ETextBox)this.GUIcontrol.Controls[TextDecoder.DecodeBase64Unicode("QwBhAHAAQQBuAGMAaABvAHIALwBOAHUAbQBiAGUAcgBPAGYAVABvAHcAZQByAHMALwBBAGkATgB1AG0AYgBlAHIATwBmAFQAbwB3AGUAcgBzAA==")];
            this.PlayerControl.Parent.Visible = true;

            findDisplayManager = delegate(EControl control)
            {
                if (control is ECaptureTheFlagDisplayManager)
                {
                    displayManager = control;
                }
                if (displayManager != null)
                {
                    return;
                }
                foreach (EControl child in control.Controls)
                {
                    findDisplayManager(child);
                }
            };
            // Uses the same display-manager search as ShowTimerGUILocal; the panel is attached
            // under the manager's grandparent only once.
            findDisplayManager(ScreenControlManager.Instance);

            if (this.GUIcontrol.GetControlManager == null)
            {
                displayManager.Parent.Parent.Controls.Add(this.GUIcontrol);
            }
            // Both boxes are reset to the same decoded initial text, whatever the counters
            // currently hold.
            SetTextBoxText(this.PlayerControl, TextDecoder.DecodeBase64Unicode("MAA="));
            SetTextBoxText(this.AIControl, TextDecoder.DecodeBase64Unicode("MAA="));

            // Only child controls with a back texture are tinted with the faction colour. Reading
            // Player and AI runs FindPlayerAndAI, and a null result there throws.
            foreach (EControl control in this.PlayerControl.Controls)
            {
                if (control.BackTexture != null)
                {
                    control.ColorMultiplier = Player.Faction.Color;
                }
            }
            foreach (EControl control in this.AIControl.Controls)
            {
                if (control.BackTexture != null)
                {
                    control.ColorMultiplier = AI.Faction.Color;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitShowNumberOfTowersGUI(EventSerializer.IncomingPacket incomingPacket)
        {
            Instance.InitNumberOfTowersGUILocal();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SendNumberOfTowersDisplayText(ETextBox textBox, string text)
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(SetNumberOfTowersDisplayText);
            // Instead of the control, a faction type is written, chosen from
            // MapLaunchWindow.Factions by a test on the box's name. The receiving handler maps
            // that faction back to a box.
            packet.Write(textBox.Name.StartsWith("") ? MapLaunchWindow.Factions[MapLaunchWindow.Faction[0]] : MapLaunchWindow.Factions[MapLaunchWindow.Faction[1]]);

            packet.Write(text);
            packet.Send();
            // The text is set locally after sending, so both sides show the same count.
            SetTextBoxText(textBox, text);
        }
        #endregion

        /// <summary>
        /// shows the number of towers in the text box of the faction the packet names
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetNumberOfTowersDisplayText(EventSerializer.IncomingPacket incomingPacket)
        {
            EntityType faction = null;
            string text = null;
            incomingPacket.Read(ref faction);
            incomingPacket.Read(ref text);
            // A faction equal to the first launch faction selects PlayerControl; any other faction
            // selects AIControl.
            Instance.SetTextBoxText(faction == MapLaunchWindow.Factions[MapLaunchWindow.Faction[0]] ? Instance.PlayerControl : Instance.AIControl, text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetTextBoxText(ETextBox textBox, string text)
        {
            // A null box is skipped, which covers a peer whose tower display has not been
            // initialised yet.
            if (textBox != null)
            {
                textBox.Text = text;
            }
        }

        #region GetPhysicsModel

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetPhysicsModel(MapObject obj)
        {
            // Returns false when there is no physics model or every shape is NoContact. It returns
            // true as soon as one shape takes part in contacts, matching the state that
            // SetPhysicsModel sets.
            if (obj.PhysicsModel == null)
            {
                return false;
            }
            foreach (Body body in obj.PhysicsModel.Bodies)
            {
                foreach (Shape shape in body.Shapes)
                {
                    if (shape.ContactGroup != (int)ContactGroup.NoContact)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region SetPhysicsModel

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPhysicsModel(MapObject obj, bool active)
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(SetPhysicsModel);

            packet.Write(obj);
            packet.Write(active);
            packet.Send();
            // Applied locally after the object and flag are sent; the handler reads them back in
            // the same order.
            SetPhysicsModelLocal(obj, active);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetPhysicsModel(EventSerializer.IncomingPacket incomingPacket)
        {
            Entity obj = null;
            bool active = false;
            incomingPacket.Read(ref obj);
            incomingPacket.Read(ref active);
            SetPhysicsModelLocal((MapObject)obj, active);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetPhysicsModelLocal(MapObject obj, bool active)
        {
            // Objects without a physics model are left untouched.
            if (obj.PhysicsModel == null)
            {
                return;
            }
            foreach (Body body in obj.PhysicsModel.Bodies)
            {
                foreach (Shape shape in body.Shapes)
                {
                    // Active puts every shape in the Dynamic contact group and inactive puts every
                    // shape in NoContact, so GetPhysicsModel reports the new state afterwards.
                    shape.ContactGroup = (active ? (int)ContactGroup.Dynamic : (int)ContactGroup.NoContact);
                }
            }
            // Moves the object up by 0.01 along Z and straight back, so its net position is
            // unchanged while the Position setter is called twice.
            obj.Position = obj.Position + (0.01f * Vec3.ZAxis);
            obj.Position = obj.Position - (0.01f * Vec3.ZAxis);
        }
        #endregion

        #region SetParticlesVisibility
        /// <summary>
        /// shows or hides the particle systems attached to the object
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetParticlesVisibility(MapObject obj, bool visible)
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(SetParticlesVisibility);

            packet.Write(obj);
            packet.Write(visible);
            packet.Send();
            SetParticlesVisibilityLocal(obj, visible);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetParticlesVisibilityLocal(MapObject obj, bool visible)
        {
            // Only attached particle systems change; other attached objects keep their visibility.
            foreach (MapObjectAttachedObject attachedObject in obj.AttachedObjects)
            {
                if (attachedObject is MapObjectAttachedParticle)
                {
                    attachedObject.Visible = visible;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetParticlesVisibility(EventSerializer.IncomingPacket incomingPacket)
        {
            Entity obj = null;
            bool visible = false;
            incomingPacket.Read(ref obj);
            incomingPacket.Read(ref visible);
            SetParticlesVisibilityLocal((MapObject)obj, visible);
        }
        #endregion

        #region Move
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Move(MapObject obj, Vec3 direction)
        {
            // Moves the object without a completion callback.
            this.Move(obj, direction, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Move(MapObject obj, Vec3 direction, Map.GetObjectsDelegate finished)
        {
            // Only the object and the direction are sent. Peers run MoveLocal without a callback,
            // so finished fires only on the sending side.
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(Move);

            packet.Write(obj);
            packet.Write(direction);
            packet.Send();
            MoveLocal(obj, direction, finished);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Move(EventSerializer.IncomingPacket incomingPacket)
        {
            Entity obj = null;
            Vec3 direction = Vec3.Zero;
            incomingPacket.Read(ref obj);
            incomingPacket.Read(ref direction);
            MoveLocal((MapObject)obj, direction, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void MoveLocal(MapObject obj, Vec3 direction, Map.GetObjectsDelegate finished)
        {
            // Objects without a physics model neither move nor call finished.
            if (obj.PhysicsModel == null)
            {
                return;
            }
            // The starting bounds are captured once. On each tick the object is shifted by
            // direction until its current bounds no longer intersect them. For example, an object
            // 2 wide moving 0.5 per tick along X clears its start after about 5 ticks. A zero
            // direction never clears, so the handler stays subscribed.
            Bounds bounds = obj.PhysicsModel.GetGlobalBounds();
            Entity.TickDelegate tickHandler = null;
            tickHandler = delegate(Entity sender)
            {
                Bounds currentBounds = obj.PhysicsModel.GetGlobalBounds();
                if (currentBounds.IsIntersectsBounds(bounds))
                {
                    obj.Position = obj.Position + direction;
                    return;
                }
                // The handler removes itself from the sender's Tick before calling finished, so
                // finished runs at most once.
                sender.Tick -= tickHandler;
                if (finished != null)
                {
                    finished((MapObject)sender);
                }
            };
            obj.Tick += tickHandler;
        }
        #endregion

        #region GetObject

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<MapObject> GetObjects(Predicate<MapObject> condition)
        {
            List<MapObject> result = new List<MapObject>();
            // Scans only the map's direct children and returns, in child order, every MapObject
            // the condition accepts. The list is empty when nothing matches.
            foreach (Entity entity in Map.Instance.Children)
            {
                if (entity is MapObject)
                {
                    if (condition((MapObject)entity))
                    {
                        result.Add((MapObject)entity);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// the units left over from a task: those that take orders (the units spawned by either side)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsObjectToDelete(MapObject obj)
        {
            return obj is GameEntities.Unit && ((GameEntities.Unit)obj).Intellect is GameEntities.OrderableAI;
        }
        #endregion

        #region MakeMessageBox

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameEntities.MessageBoxWindow MakeMessageBox(string text, string description, EButton.ClickDelegate saveExitDelegate)
        {
            // Any current text box is removed first, and the removal is sent to peers, so it
            // cannot overlap the new box.
            this.RemoveCurrentTextBoxWindow();

            // Peers receive this through MakeTextBox with only the text and the description. That
            // handler finds no timeout after them, uses zero, and builds a plain text box there.
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(MakeTextBox);

            packet.Write(text);
            packet.Write(description);
            packet.Send();

            // Created with the ShowInGame attribute; MakeMessageBoxNoPause is identical except
            // that it passes Attribute.None.
            GameEntities.MessageBoxWindow messageBoxWindow = new GameEntities.MessageBoxWindow(text, description, saveExitDelegate, HorizontalAlign.Left, VerticalAlign.Top, GameEntities.MessageBoxWindow.Attribute.ShowInGame);
            messageBoxWindow.Visible = false;
            ScreenControlManager.Instance.Controls.Add(messageBoxWindow);

            // The box is added hidden and revealed by a map tick handler once the delay has
            // passed. For example, with a delay of 2 at tick time 10, it appears on the first tick
            // after 12, together with a decoded sound file.
            float displayTime = Simulation.TickTime + this.showTimeMessageBoxTime;
            Entity.TickDelegate tickHandler = null;
            tickHandler = delegate(Entity sender)
            {
                if (displayTime < Simulation.TickTime)
                {
                    PlaySound(TextDecoder.DecodeBase64Unicode("RwBVAEkAXABDAG8AbgB0AHIAbwBsAHMAXABOAGUAdwBCAG8AeAAuAG8AZwBnAA=="));
                    // Unsubscribing inside the handler makes the reveal and the sound happen only
                    // once.
                    Map.Instance.Tick -= tickHandler;
                    messageBoxWindow.Visible = true;
                }
            };
            Map.Instance.Tick += tickHandler;
            return messageBoxWindow;
        }
        #endregion

        #region MakeMessageBoxNoPause

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameEntities.MessageBoxWindow MakeMessageBoxNoPause(string text, string description, EButton.ClickDelegate saveExitDelegate)
        {
            //this is to remove an open textboxwindow which was not minimized, but overlapps the messageboxwindow:
            this.RemoveCurrentTextBoxWindow();

            // Sends the same two-value MakeTextBox packet as MakeMessageBox, so peers cannot tell
            // the two kinds of box apart.
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(MakeTextBox);

            packet.Write(text);
            packet.Write(description);
            packet.Send();

            // Attribute.None is the only difference from MakeMessageBox.
            GameEntities.MessageBoxWindow messageBoxWindow = new GameEntities.MessageBoxWindow(text, description, saveExitDelegate, HorizontalAlign.Left, VerticalAlign.Top, GameEntities.MessageBoxWindow.Attribute.None);
            messageBoxWindow.Visible = false;
            ScreenControlManager.Instance.Controls.Add(messageBoxWindow);

            // Same delayed reveal as MakeMessageBox: hidden until the first map tick after the
            // delay, then shown with the sound.
            float displayTime = Simulation.TickTime + this.showTimeMessageBoxTime;
            Entity.TickDelegate tickHandler = null;
            tickHandler = delegate(Entity sender)
            {
                if (displayTime < Simulation.TickTime)
                {
                    PlaySound(TextDecoder.DecodeBase64Unicode("RwBVAEkAXABDAG8AbgB0AHIAbwBsAHMAXABOAGUAdwBCAG8AeAAuAG8AZwBnAA=="));
                    Map.Instance.Tick -= tickHandler;
                    messageBoxWindow.Visible = true;
                }
            };
            Map.Instance.Tick += tickHandler;
            return messageBoxWindow;
        }
        #endregion

        #region MakeTextBox
        /// <summary>
        /// makes a textbox; with a positive minimizeTimeout it gets minimized after a few seconds
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameEntities.TextBoxWindow MakeTextBox(string description, string text)
        {
            // Passes a timeout of 0, so no minimising is ever scheduled.
            return this.MakeTextBox(description, text, 0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameEntities.TextBoxWindow MakeTextBox(string description, string text, float minimizeTimeout)
        {
            this.RemoveCurrentTextBoxWindow();

            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(MakeTextBox);

            // Written as description, text and then timeout; the handler reads in this order and
            // treats the timeout as optional.
            packet.Write(description);
            packet.Write(text);
            packet.Write(minimizeTimeout);
            packet.Send();
            // The local box is built after sending, and its window is returned to the caller.
            return MakeTextBoxLocal(description, text, minimizeTimeout);
        }

        /// <summary>
        /// shows the text box, or the text of a message box (which sends no minimize timeout)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MakeTextBox(EventSerializer.IncomingPacket incomingPacket)
        {
            string description = null;
            string text = null;
            float minimizeTimeout = 0;
            incomingPacket.Read(ref description);
            incomingPacket.Read(ref text);
            // The timeout is read only if bits remain in the packet, because the message box
            // senders write none. Without it, the timeout stays 0 and no minimising is scheduled.
            if (incomingPacket.buffer.Position < incomingPacket.buffer.LengthBits)
            {
                incomingPacket.Read(ref minimizeTimeout);
            }
            Instance.MakeTextBoxLocal(description, text, minimizeTimeout);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        GameEntities.TextBoxWindow MakeTextBoxLocal(string description, string text, float minimizeTimeout)
        {
            // Replaces textBoxWindow without detaching the previous window. The public senders
            // call RemoveCurrentTextBoxWindow first, which sends its own packet ahead of this one,
            // so peers detach their old box before building the new one.
            this.textBoxWindow = new GameEntities.TextBoxWindow(description, text, HorizontalAlign.Left, VerticalAlign.Top);
            this.textBoxWindow.Visible = false;
            ScreenControlManager.Instance.Controls.Add(this.textBoxWindow);

            float displayTime = Simulation.TickTime + this.showTimeMessageBoxTime;
            Entity.TickDelegate tickHandler = null;
            tickHandler = delegate(Entity sender)
            {
                if (displayTime < Simulation.TickTime)
                {
                    PlaySound(TextDecoder.DecodeBase64Unicode("RwBVAEkAXABDAG8AbgB0AHIAbwBsAHMAXABOAGUAdwBCAG8AeAAuAG8AZwBnAA=="));
                    Map.Instance.Tick -= tickHandler;
                    // If the field was cleared in the meantime, nothing is shown; if a newer box
                    // replaced it, that newer box is the one made visible.
                    if (this.textBoxWindow != null)
                    {
                        this.textBoxWindow.Visible = true;
                    }
                }
            };
            // Without a map instance no tick handler is added, so the box stays hidden.
            if (Map.Instance != null)
            {
                Map.Instance.Tick += tickHandler;
            }

            // Any positive timeout enables minimising, which happens once more than 5 seconds of
            // simulation time have passed since the box was created.
            if (minimizeTimeout > 0)
            {
                float startTime = Simulation.TickTime;
                EControl.RenderUIDelegate renderHandler = null;
                // Checked on each UI render of the box. After the wait, the handler unsubscribes
                // itself and then minimises the box only if it is still attached to a control
                // manager.
                renderHandler = delegate(EControl anyControl, GuiRenderer renderer)
                {
                    if (anyControl == null)
                    {
                        return;
                    }
                    if (!(Simulation.TickTime - startTime > 5f))
                    {
                        return;
                    }
                    anyControl.RenderUI -= renderHandler;
                    if (anyControl.GetControlManager == null)
                    {
                        return;
                    }
                    if (anyControl is GameEntities.TextBoxWindow)
                    {
                        ((GameEntities.TextBoxWindow)anyControl).Minimize();
                    }
                };
                this.textBoxWindow.RenderUI += renderHandler;
            }
            // Returns the window just created, even if the reveal has not happened yet.
            return (GameEntities.TextBoxWindow)this.textBoxWindow;
        }
        #endregion

        #region MakeSimpleTextBox

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameEntities.SimpleTextBoxWindow MakeSimpleTextBox(string description, string text)
        {
            // Unlike MakeTextBox, this sends no packet of its own and shows the box at once,
            // without a delay; only the removal of the previous box reaches peers.
            this.RemoveCurrentTextBoxWindow();
            this.textBoxWindow = new GameEntities.SimpleTextBoxWindow(description, text, HorizontalAlign.Left, VerticalAlign.Top);
            ScreenControlManager.Instance.Controls.Add(this.textBoxWindow);
            return (GameEntities.SimpleTextBoxWindow)this.textBoxWindow;
        }
        #endregion

        #region RemoveCurrentTextBoxWindow

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveCurrentTextBoxWindow()
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(RemoveCurrentTextBoxWindow);

            packet.Send();

            // Sends first and then clears locally, so peers drop their box before any following
            // MakeTextBox packet builds a new one.
            RemoveCurrentTextBoxWindowLocal();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveCurrentTextBoxWindowLocal()
        {
            if (this.textBoxWindow != null)
            {
                // SetShouldDetach marks the window to leave the screen. Clearing the field makes a
                // repeated call do nothing.
                this.textBoxWindow.SetShouldDetach();
                this.textBoxWindow = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveCurrentTextBoxWindow(EventSerializer.IncomingPacket incomingPacket)
        {
            Instance.RemoveCurrentTextBoxWindowLocal();
        }
        #endregion

        #region PlayerFlag
        public Modules.CaptureTheFlag.Flag PlayerFlag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the first flag in Flag.Flags whose faction equals the player's, or null
                // if there is none or Player is null.
                foreach (Modules.CaptureTheFlag.Flag flag in Modules.CaptureTheFlag.Flag.Flags)
                {
                    if (flag.Faction == Player.Faction)
                    {
                        return flag;
                    }
                }
                return null;
            }
        }
        #endregion

        #region AIFlag
        public Modules.CaptureTheFlag.Flag AIFlag
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the first flag whose faction differs from the player's; with more than
                // two factions, that is whichever such flag comes first.
                foreach (Modules.CaptureTheFlag.Flag flag in Modules.CaptureTheFlag.Flag.Flags)
                {
                    if (flag.Faction != Player.Faction)
                    {
                        return flag;
                    }
                }
                return null;
            }
        }
        #endregion

        #region UnitCountOfType
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetUnitCountOfType(string typeName)
        {
            // A null or empty name counts every spawned unit of the player; otherwise only units
            // whose type name matches exactly are counted. For example, with three spawned units,
            // two of which share one name, that name gives 2 and an empty name gives 3.
            if (string.IsNullOrEmpty(typeName))
            {
                return Player.SpawnedUnits.Count;
            }
            int count = 0;

            foreach (GameEntities.Unit unit in Player.SpawnedUnits)
            {
                if (unit.Type.Name == typeName)
                {
                    count++;
                }
            }
            return count;
        }
        #endregion

        #region FindPlayerAndAI
        [MethodImpl(MethodImplOptions.NoInlining)]
        void FindPlayerAndAI()
        {
            // Returns at once when both are known, so repeated reads of Player and AI skip the
            // search after both are found.
            if (this.player != null && this.ai != null)
            {
                return;
            }
            // Each production building is cast to Unit, so anything else throws. A building whose
            // faction matches the avatar's object, or whose faction name equals
            // FactionNames[0][0], becomes the player; every other building becomes the AI. Later
            // buildings overwrite earlier ones, and the as cast gives null for a non-magician.
            foreach (MapObject building in CaptureTheFlagProductionBuildingAI.ProductionBuildings)
            {
                GameEntities.Unit unit = (GameEntities.Unit)building;
                if (PlayerAvatar.AssociatedObject != null && unit.Faction == PlayerAvatar.AssociatedObject.Faction)
                {
                    this.player = building as GameEntities.MagicianUnit;
                }
                else if (Modules.WinConditions.FactionNames != null && unit.Faction != null && unit.Faction.Name == Modules.WinConditions.FactionNames[0][0])
                {
                    this.player = building as GameEntities.MagicianUnit;
                }
                else
                {
                    this.ai = building as GameEntities.MagicianUnit;
                }
            }
            // With no player found, the AI is not searched for further; with a player but no AI,
            // the AI falls back to the first other direct map child of the player's type.
            if (this.player == null)
            {
                return;
            }
            if (this.ai != null)
            {
                return;
            }
            foreach (Entity entity in Map.Instance.Children)
            {
                if (entity == this.player)
                {
                    continue;
                }
                if (entity.Type != this.player.Type)
                {
                    continue;
                }
                this.ai = entity as GameEntities.MagicianUnit;
                return;
            }
        }
        #endregion

        #region Player
        public GameEntities.MagicianUnit Player
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Resolved lazily through FindPlayerAndAI, so this can be null when no building
                // matched.
                this.FindPlayerAndAI();
                return this.player;
            }
        }
        #endregion

        #region AI

        public GameEntities.MagicianUnit AI
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                this.FindPlayerAndAI();
                return this.ai;
            }
        }
        #endregion

        #region SetAI
        /// <summary>
        /// gives the AI's intellect the difficulty of that name (a difficulty may change the intellect)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetAI(string difficultyName)
        {
            SetDifficulty(AI, difficultyName);
        }

        /// <summary>
        /// gives the player's intellect, when it is an AI, the difficulty of that name
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetPlayerAI(string difficultyName)
        {
            SetDifficulty(Player, difficultyName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetDifficulty(GameEntities.MagicianUnit building, string difficultyName)
        {
            // An unknown name, a type that is not an AIDifficultyType, or an intellect that is not
            // GameEntities.AI leaves the building unchanged.
            GameEntities.AIDifficultyType difficulty = EntityTypes.Instance.GetByName(difficultyName) as GameEntities.AIDifficultyType;
            if (difficulty != null && building.Intellect is GameEntities.AI)
            {
                ((GameEntities.AI)building.Intellect).Difficulty = difficulty;
            }
        }
        #endregion

        #region CutMoney

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CutMoney(GameEntities.MagicianUnit resourceBuilding, int money)
        {
            // A null building is ignored.
            if (resourceBuilding == null)
            {
                return;
            }
            // Both the cap and the current amount of the resource type looked up by a decoded name
            // are set to money. For example, 500 leaves the building holding exactly 500, at its
            // maximum.
            ResourceRegenerator.Get(resourceBuilding, ((GameEntities.ResourceType)(EntityTypes.Instance.GetByName(TextDecoder.DecodeBase64Unicode("QwByAGUAZABpAHQAcwA="))))).ResourceMax = money;
            ResourceRegenerator.Get(resourceBuilding, ((GameEntities.ResourceType)(EntityTypes.Instance.GetByName(TextDecoder.DecodeBase64Unicode("QwByAGUAZABpAHQAcwA="))))).Resource = money;
        }
        #endregion

        #region AIFactionObjects

        public ReadOnlyCollection<GameEntities.Unit> AIFactionObjects
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Built on the first read from the direct map children that are units with an
                // intellect whose faction differs from the player's.
                if (aiFactionObjects == null)
                {
                    aiFactionObjects = new List<GameEntities.Unit>();
                    foreach (Entity entity in Map.Instance.Children)
                    {
                        if (entity is GameEntities.Unit && ((GameEntities.Unit)entity).Intellect != null && ((GameEntities.Unit)entity).Intellect.Faction != Player.Faction)
                        {
                            aiFactionObjects.Add((GameEntities.Unit)entity);
                            // Each tracked unit removes itself from the list when it is destroyed.
                            entity.Destroying += delegate(Entity sender)
                            {
                                aiFactionObjects.Remove((GameEntities.Unit)sender);
                            };
                        }
                    }
                    // Units created later are added as well. The faction check runs after
                    // post-creation: it waits for PostCreated, or runs at once with loaded set to
                    // true if post-creation has already happened.
                    Entities.CreateDeleteEntityDelegate createEntityHandler = delegate(Entity createdEntity)
                    {
                        if (!(createdEntity is GameEntities.Unit))
                        {
                            return;
                        }
                        Entity.PostCreateDelegate postCreated = delegate(Entity sender, bool loaded)
                        {
                            if (((GameEntities.Unit)sender).Intellect == null)
                            {
                                return;
                            }
                            if (((GameEntities.Unit)sender).Intellect.Faction == Player.Faction)
                            {
                                return;
                            }
                            aiFactionObjects.Add((GameEntities.Unit)sender);
                            sender.Destroying += delegate(Entity destroyedEntity)
                            {
                                aiFactionObjects.Remove((GameEntities.Unit)destroyedEntity);
                            };
                        };
                        if (!createdEntity.IsPostCreated)
                        {
                            createdEntity.PostCreated += postCreated;
                        }
                        else
                        {
                            postCreated(createdEntity, true);
                        }
                    };
                    Entities.Instance.CreateEntity += createEntityHandler;
                    // The creation hook is removed when the map is destroyed, so it does not keep
                    // adding units after the map is gone.
                    Map.Instance.Destroying += delegate(Entity sender)
                    {
                        Entities.Instance.CreateEntity -= createEntityHandler;
                    };
                }
                // Callers get a read-only wrapper over the live list, so it reflects later
                // additions and removals.
                return aiFactionObjects.AsReadOnly();
            }
        }

        #endregion

        #region SwitchTrigger

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwitchTrigger(MapObject trigger, string type, int count)
        {
            // Picks the Region among the direct map children nearest the trigger by squared
            // distance; on a tie the earlier one is kept. With no region, nothing is wired.
            Region region = null;
            float distance = float.PositiveInfinity;
            foreach (Entity entity in Map.Instance.Children)
            {
                if (!(entity is Region))
                {
                    continue;
                }
                float lengthSqr = (((Region)entity).Position - trigger.Position).LengthSqr();
                if (distance > lengthSqr)
                {
                    distance = lengthSqr;
                    region = (Region)entity;
                }
            }
            if (region == null)
            {
                return;
            }
            // On every entry or exit, counts the units in the region that have an OrderableAI
            // intellect and, when type is set, that type name. The trigger's particles show once
            // the count reaches count and hide below it. For example, with count 3, two matching
            // units hide them and a third entering shows them.
            Region.ObjectInOutDelegate objectChanged = delegate(Entity sender, MapObject changedObject)
            {
                int unitCount = 0;
                foreach (MapObject regionObject in ((Region)sender).ObjectsInRegion)
                {
                    if (!(regionObject is GameEntities.Unit))
                    {
                        continue;
                    }
                    if (!(((GameEntities.Unit)regionObject).Intellect is GameEntities.OrderableAI))
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(type) || regionObject.Type.Name == type)
                    {
                        unitCount++;
                    }
                }
                if (unitCount < count)
                {
                    // Each change goes through the public SetParticlesVisibility, so every region
                    // event also sends a packet to peers.
                    SetParticlesVisibility(trigger, false);
                }
                else
                {
                    SetParticlesVisibility(trigger, true);
                }
            };
            region.ObjectIn += objectChanged;
            region.ObjectOut += objectChanged;
        }
        #endregion

        #region SetSpellExists

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSpellExists(GameEntities.MagicianUnit magicianUnit, int spell, bool exists)
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(SetSpellExists);

            packet.Write(magicianUnit);
            // The index is widened to long for the packet and narrowed back to int in the handler.
            packet.Write((long)spell);
            packet.Write(exists);
            packet.Send();
            SetSpellExistsLocal(magicianUnit, spell, exists);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetSpellExists(EventSerializer.IncomingPacket incomingPacket)
        {
            Entity magicianUnit = null;
            long spell = 0;
            bool exists = false;
            incomingPacket.Read(ref magicianUnit);
            incomingPacket.Read(ref spell);
            incomingPacket.Read(ref exists);
            Instance.SetSpellExistsLocal((GameEntities.MagicianUnit)magicianUnit, (int)spell, exists);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSpellExistsLocal(GameEntities.MagicianUnit magicianUnit, int spell, bool exists)
        {
            // An index at or beyond the spell count is ignored.
            if (spell < magicianUnit.Spells.Count)
            {
                magicianUnit.Spells[spell].Exists = exists;
            }
        }
        #endregion

        #region LimitBuildingsPerType

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LimitBuildingsPerType()
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(LimitBuildingsPerType);

            // Only sends the packet; the hook itself is installed by the static handler on each
            // receiver.
            packet.Send();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LimitBuildingsPerType(EventSerializer.IncomingPacket incomingPacket)
        {
            // Outside the skirmish activity for the player, the handler does nothing.
            if (GameEntities.RemoteAccess.GetActivity(Instance.Player) != GameEntities.RemoteAccess.Activity.Skirmish)
            {
                return;
            }
            // Installs a static callback on CaptureTheFlagProductionBuildingAI that forwards to
            // SkirmishExtendedWindow with limited inverted.
            CaptureTheFlagProductionBuildingAI.LimitBuildingsPerType = delegate(int buildingType, bool limited, ref int buildingCount)
            {
                SkirmishExtendedWindow.LimitBuildingsPerType(buildingType, !limited, ref buildingCount);
            };
        }
        #endregion

        #region StartBlockingSpells

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartBlockingSpells()
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(StartBlockingSpells);

            packet.Send();

            StartBlockingSpellsLocal();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StartBlockingSpellsLocal()
        {
            this.blockingSpellsActive = true;
            // The tick handler is subscribed here and removed only by BlockSpellsTick itself after
            // the flag has been cleared.
            GameMap.Instance.Tick += BlockSpellsTick;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartBlockingSpells(EventSerializer.IncomingPacket incomingPacket)
        {
            Instance.StartBlockingSpellsLocal();
        }

        #endregion

        #region StopBlockingSpells

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopBlockingSpells()
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(StopBlockingSpells);

            packet.Send();

            StopBlockingSpellsLocal();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void StopBlockingSpellsLocal()
        {
            // Only clears the flag; the next run of BlockSpellsTick notices this, unsubscribes and
            // restores the spells.
            this.blockingSpellsActive = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StopBlockingSpells(EventSerializer.IncomingPacket incomingPacket)
        {
            Instance.StopBlockingSpellsLocal();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void BlockSpellsTick(Entity entity)
        {
            if (this.blockingSpellsActive)
            {
                // While blocking is active, every tick turns off each SpellAddInfluence spell of
                // both the player and the AI, so the spells stay off even if something re-enables
                // them between ticks. Both magicians must be non-null.
                GameEntities.MagicianUnit[] magicians = new GameEntities.MagicianUnit[2];
                magicians[0] = Player;
                magicians[1] = AI;

                foreach (GameEntities.MagicianUnit magician in magicians)
                {
                    for (int i = 0; i < magician.Spells.Count; i++)
                    {
                        if (magician.Spells[i] is GameEntities.SpellAddInfluence)
                        {
                            if (magician.Spells[i].Exists)
                            {
                                magician.Spells[i].Exists = false;
                            }
                        }
                    }
                }
                return;
            }

            // After a stop, the first tick unsubscribes and then re-enables those spells once for
            // both magicians.
            GameMap.Instance.Tick -= BlockSpellsTick;

            GameEntities.MagicianUnit[] unblockedMagicians = new GameEntities.MagicianUnit[2];
            unblockedMagicians[0] = Player;
            unblockedMagicians[1] = AI;

            foreach (GameEntities.MagicianUnit magician in unblockedMagicians)
            {
                for (int i = 0; i < magician.Spells.Count; i++)
                {
                    if (magician.Spells[i] is GameEntities.SpellAddInfluence)
                    {
                        if (!magician.Spells[i].Exists)
                        {
                            magician.Spells[i].Exists = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region EntityDeletion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetShouldDelete(Entity entity)
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(SetShouldDelete);

            packet.Write(entity);
            packet.Send();
            // Marked locally after the entity has been sent; the handler marks the same entity on
            // peers.
            entity.SetShouldDelete();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetShouldDelete(EventSerializer.IncomingPacket incomingPacket)
        {
            Entity entity = null;
            incomingPacket.Read(ref entity);
            entity.SetShouldDelete();
        }
        #endregion

        #region PlaySound

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlaySound(string file)
        {
            // A missing file or a failed sound creation is skipped silently; otherwise the sound
            // is created with the default mode and played.
            if (!VirtualFile.Exists(file))
            {
                return;
            }
            Engine.SoundSystem.Sound sound = SoundWorld.Instance.SoundCreate(file, default(SoundMode));
            if (sound == null)
            {
                return;
            }
            SoundWorld.Instance.SoundPlay(sound, null, 0.5f);
        }
        #endregion

        #region CurrentMissionWon

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendCurrentMissionWon(string text)
        {
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(CurrentMissionWon);

            // Writes the local player's faction as the winner. The sender does not mark the
            // mission won itself; only receivers whose Player has that faction do.
            packet.Write(Player.Faction);
            packet.Write(text);
            packet.Send();
        }

        /// <summary>
        /// the mission is won where the winner's faction plays
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CurrentMissionWon(EventSerializer.IncomingPacket incomingPacket)
        {
            EntityType faction = null;
            string text = null;
            incomingPacket.Read(ref faction);
            incomingPacket.Read(ref text);
            // Reading Instance.Player runs FindPlayerAndAI on the receiving side.
            if (faction == Instance.Player.Faction)
            {
                ChallengeResultWindow.SetCurrentMissionWon(text);
            }
        }
        #endregion

        #region VisibleChange

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SendVisibleChange(MapObject mapObject)
        {
            // Objects already marked for deletion, and objects whose type allows an empty name,
            // are not sent; otherwise the current Visible value goes out.
            if (mapObject.IsSetDeleted)
            {
                return;
            }
            if (mapObject.Type.AllowEmptyName)
            {
                return;
            }
            EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket(VisibleChange);

            packet.Write(mapObject);
            packet.Write(mapObject.Visible);
            packet.Send();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void VisibleChange(EventSerializer.IncomingPacket incomingPacket)
        {
            Entity mapObject = null;
            bool visible = false;
            incomingPacket.Read(ref mapObject);
            // The read order matches the writes: first the object, then its visibility.
            incomingPacket.Read(ref visible);
            ((MapObject)mapObject).Visible = visible;
        }
        #endregion

        #region BuildingScope
        private sealed partial class BuildingScope
        {
            /// <summary>
            /// Kept so that the Remove handlers unsubscribe exactly the delegates
            /// ShowNumberOfTowersGUI added.
            /// </summary>
            public Entity.DestroyingDelegate playerTowerDestroying;
            public SpellConstructBuilding.BuildingConstructedDelegate playerBuildingConstructed;
            public Entity.DestroyingDelegate aiTowerDestroying;
            public SpellConstructBuilding.BuildingConstructedDelegate aiBuildingConstructed;
            /// <summary>
            /// The script whose counters and count boxes these handlers update.
            /// </summary>
            public MapSciptFunctions owner;

            /// <summary>
            /// counts a tower built by the player's faction until it is destroyed
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void OnPlayerBuildingConstructed(MapObject building, GameEntities.Unit builder)
            {
                // Ignores buildings that have no faction or whose faction differs from the
                // player's.
                if (!(building is GameEntities.IFactioned) || ((GameEntities.IFactioned)building).Faction != owner.Player.Faction)
                {
                    return;
                }
                owner.PlayerTowers++;
                owner.SendNumberOfTowersDisplayText(owner.PlayerControl, owner.PlayerTowers.ToString());
                // The tower's Destroying event lowers the count again; for example, two towers
                // built show 2, and one destroyed shows 1.
                building.Destroying += playerTowerDestroying;
            }

            /// <summary>
            /// counts a tower built by the AI's faction until it is destroyed
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void OnAiBuildingConstructed(MapObject building, GameEntities.Unit builder)
            {
                // Same filter as the player handler, but against the AI's faction.
                if (!(building is GameEntities.IFactioned) || ((GameEntities.IFactioned)building).Faction != owner.AI.Faction)
                {
                    return;
                }
                owner.AiTowers++;
                owner.SendNumberOfTowersDisplayText(owner.AIControl, owner.AiTowers.ToString());
                building.Destroying += aiTowerDestroying;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RemovePlayerBuildingHandler(Entity entity)
            {
                // Runs when the game map is destroyed, taking this scope's handler off the static
                // event.
                SpellConstructBuilding.BuildingConstructed -= playerBuildingConstructed;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void RemoveAiBuildingHandler(Entity entity)
            {
                // Runs when the game map is destroyed, taking the AI construction handler off the
                // static event.
                SpellConstructBuilding.BuildingConstructed -= aiBuildingConstructed;
            }
        }
        #endregion
    }
}
