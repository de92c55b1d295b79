/*
 * Keeps a rolling log of the 18 most recent debug messages, each numbered and tagged with the
 * Color current when it was set, and shows them through an overlay control added to the screen.
 * The storage arrays and the overlay are created together, lazily, on the first event
 * subscription, message or Clear call. The overlay hooks its rendering when attached and, once
 * detached, adds a fresh copy of itself after about one unit of accumulated tick time.
 */
#region Using directives


#endregion

namespace GameCommon
{
    /// <summary>
    /// Provides a mechanism to display global debug messages.
    /// </summary>
    public static partial class DebugInfoManager
    {
        public delegate string
            StaticDebugInfoDelegate();

        /// <summary>
        /// Slots 1 to 18 hold messages, oldest first, and slot 0 is never written. Null until
        /// CreateDebugInfoForEditor runs.
        /// </summary>
        static string[] values;
        static Engine.MathEx.ColorValue[] colors;
        /// <summary>
        /// Running message number, so the next message is numbered count + 1.
        /// </summary>
        static int count = 0;

        ///////////////////////////////////////////////
        //event

        static event StaticDebugInfoDelegate staticDebugInfo;

        public static event StaticDebugInfoDelegate StaticDebugInfo
        {
            add
            {
                staticDebugInfo += value;
                // Subscribing alone brings up the overlay, while removing a handler leaves the
                // overlay in place.
                CreateDebugInfoForEditor();
            }
            remove
            {
                staticDebugInfo -= value;
            }
        }

        ///////////////////////////////////////////////

        /// <summary>
        /// Set debug info
        /// </summary>
        public static string DebugInfo
        {
            set
            {
                if( values == null )
                    Clear();

                //shift array
                for( int n = 1; n < 18; n++ )
                {
                    values[ n ] = values[ n + 1 ];
                    colors[ n ] = colors[ n + 1 ];
                }

                values[ 18 ] = ++count + ": " + value;
                // The color is stored per message, so a later change to Color does not recolor
                // existing lines.
                colors[ 18 ] = Color;
            }
        }

        static Engine.MathEx.ColorValue color = new Engine.MathEx.ColorValue( 1, 1, 1 );

        /// <summary>
        /// Gets or sets the debug text color.
        /// </summary>
        public static Engine.MathEx.ColorValue Color
        {
            get { return color; }
            set { color = value; }
        }

        static void CreateDebugInfoForEditor()
        {
            // The null check makes this a one-time setup, so this path adds only one overlay.
            if( values != null )
                return;

            Engine.UISystem.ScreenControlManager.Instance.Controls.Add( new DebugOverlayControl() );

            values = new string[ 19 ];
            colors = new Engine.MathEx.ColorValue[ 19 ];
            count = 0;
        }

        partial class DebugOverlayControl : Engine.UISystem.EControl
        {
            protected override void OnAttach()
            {
                base.OnAttach();

                RenderUI += RenderDebugInfo;

                //fix size and position
                Position = new Engine.UISystem.EControl.ScaleValue( Engine.UISystem.EControl.ScaleType.ScaleByResolution,
                    new Engine.MathEx.Vec2( -1, -1 ) );
                Size = new Engine.UISystem.EControl.ScaleValue( Engine.UISystem.EControl.ScaleType.ScaleByResolution,
                    Engine.MathEx.Vec2.Zero );

                Engine.UISystem.ScreenControlManager.Instance.Controls.SendToBack( this );
                TopMost = true;
            }

            protected override void OnDetach()
            {
                base.OnDetach();

                float runtimeTime = 0;
                // Declared before it is assigned so the anonymous method can refer to itself when
                // it unsubscribes.
                Engine.EngineApp.TickDelegate onTick = null;
                onTick = delegate( float delta )
                {
                    runtimeTime += delta;

                    // Once the summed tick deltas exceed 1, the handler removes itself and re-adds
                    // an overlay, so a detached overlay comes back.
                    if( runtimeTime > 1 )
                    {
                        Engine.EngineApp.Instance.Tick -= onTick;
                        Engine.UISystem.ScreenControlManager.Instance.Controls.Add( new DebugOverlayControl() );
                    }
                };
                Engine.EngineApp.Instance.Tick += onTick;
            }
        }

        /// <summary>
        /// Clear debug info
        /// </summary>
        public static void Clear()
        {
            // Makes sure the overlay exists, then discards every stored message so numbering
            // restarts at 1.
            CreateDebugInfoForEditor();

            values = new string[ 19 ];
            colors = new Engine.MathEx.ColorValue[ 19 ];

            count = 0;
        }
    }
}
