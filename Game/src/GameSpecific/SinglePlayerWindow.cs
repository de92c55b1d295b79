/*
 * A single-player menu window that builds its layout from a markup string and, once attached,
 * wires click handlers to buttons it looks up by name. Each handler calls ShowAnimation with a
 * callback. The callback assigns the next window to DetachWindow and then calls SetShouldDetach.
 * The callback can open ChallengesWindow, SkirmishWindow, LeagueWindow or CupWindow.
 * DefaultDetachWindow supplies a new MainMenuWindow.
 */
using Engine.MathEx;
using Engine.Renderer;
using Engine.SoundSystem;
using Engine.UISystem;
using Engine.Utils;
using GameEntities;
using GameSpecificEntities;

namespace GameSpecific
{
    public class SinglePlayerWindow : DefaultMenuWindow
    {
        #region GUI
        /// <summary>
        /// Layout markup: an outer window holding a stack panel at 530, 250 sized 230 by 320, which
        /// contains three buttons and an image; only the first button carries the Confirm and
        /// Cancel shortcut keys.
        /// </summary>
        protected override string GUI { get { return "[Window(name: cccccc, position: 0, 0, size: 0, 0)]" +
        
       
        "[StackPanel(name: ccccc, position: 530, 250, size: 230, 320)]" +
        
       
        "[Button(name: ccccccc, text: '[cccccccccccccccccccccc]', position: 0, 0, size: 0, 0, shortcutKeys: [Confirm]" +
        ",[Cancel])]" +
        
       
        "[Button(name: ccc, text: '[ccccccccccccccc]', position: 0, 0, size: 0, 0)]" +
        
       
        "[Button(name: ccc, text: '[cccccccccccc]', position: 0, 0, size: 0, 0)]" +
        
       
        "[Image(name: ccccccc, image: ccccccccccccccccccccccccccccccccccccccccccccccccccc, position: 0, 0, size" +
        ": 0, 0, color: 255 255 255 255)]" +
        
       
        "\r\n[/StackPanel]\r\n" +
        
       
        "[/Window]\r\n"; } }
        #endregion GUI

        /// <summary>
        /// A new MainMenuWindow is built on every read of this property.
        /// </summary>
        protected override DefaultMenuWindow DefaultDetachWindow { get { return new MainMenuWindow(); } }
        /// <summary>
        /// Alignment pair of right horizontally and center vertically, returned as a fresh pair on
        /// each read.
        /// </summary>
        protected override Pair<HorizontalAlign, VerticalAlign> AnimationAlignment { get { return new
       Pair<HorizontalAlign, VerticalAlign>( HorizontalAlign.Right, VerticalAlign.Center ); } }

        /// <summary>
        /// The base attach and OnDefaultAttach run before any lookup, ahead of the control searches
        /// below.
        /// </summary>
        protected override void OnAttach()
        {
            base.OnAttach();
            OnDefaultAttach();
            // A handler is added only when the named control is an EButton; a control of any other
            // type is left unwired.
            if( window.Controls[ "VABlAHMAdABDAGUAbgB0AGUAcgA=" ] is EButton )
            {
                ( ( EButton )window.Controls[ "VABlAHMAdABDAGUAbgB0AGUAcgA=" ] ).Click += delegate ( EButton e )
                {
                    // DetachWindow is assigned before SetShouldDetach inside the callback, so the
                    // flagged detach already has its target set.
                    ShowAnimation( () =>
                    {
                        // The clicked button's own name and a null second argument go to
                        // ChallengesWindow.
                        DetachWindow = new ChallengesWindow( e.Name, null );
                        SetShouldDetach();
                    } );
                }
                ;
            }
            if( window.Controls[ "Скирмиш" ] is EButton )
            {
                ( ( EButton )window.Controls[ "Скирмиш" ] ).Click += delegate ( EButton e )
                {
                    ShowAnimation( () =>
                    {
                        DetachWindow = new SkirmishWindow();
                        SetShouldDetach();
                    }
                    );
                }
                ;
            }
            if( window.Controls[ "Лига" ] is EButton )
            {
                ( ( EButton )window.Controls[ "Лига" ] ).Click += delegate ( EButton e )
                {
                    ShowAnimation( () => { DetachWindow = new LeagueWindow(); SetShouldDetach();
                   } ); }
                ;
            }
            if( window.Controls[ "Кубок" ] is EButton )
            {
                ( ( EButton )window.Controls[ "Кубок" ] ).Click += delegate ( EButton e )
                {
                    ShowAnimation( () => { DetachWindow = new CupWindow();
                   SetShouldDetach(); } ); }
                ;
            }
            if( window.Controls[ "Челленджи" ] is EButton )
            {
                ( ( EButton )window.Controls[ "Челленджи" ] ).Click += delegate ( EButton e )
                {
                    {
                        ShowAnimation( () =>
                        {
                            // Same construction as the first handler, so both challenge buttons
                            // differ only in the name passed through.
                            DetachWindow = new ChallengesWindow( e.Name, null );
                            SetShouldDetach();
                        } );
                    }
                }
                ;
            }
        }
    }
}
