/*
 * Builds the options window and keeps the control scheme. The constructor finds, by reflection,
 * every class in the assembly that has input actions and makes a page for each. OnAttach builds
 * the volume and shadow options, the key-bindings and export buttons, and the hidden page tabs.
 * The scheme lives as text in the static controls field. Setting ControlScheme parses that text
 * into Input bindings, and UpdateControlScheme writes it back from Input, so the two stay in step.
 * The shadow and volume settings are static config fields that OnMapLaunched puts into effect on
 * each map.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Text;
using Engine;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.SoundSystem;
using Engine.UISystem;
using Engine.Utils;
using GameEntities;
using Event = GameEntities.Input.Event;

namespace GameSpecific
{
	/// <summary>
	/// The options window's own part. Its controls are made here (no GUI file): the options (the
	/// volume of each sound channel group, the shadows), the export of the control scheme, and the key
	/// bindings: a page for each class of the program that has actions (<see cref="InputAttribute"/>),
	/// a row of two key buttons for each action. The control scheme is a text, one binding a line:
	/// "class|action|value|key" (a key of EKeys, or a mouse button of Input.Event.CustomEventTypes).
	/// </summary>
	public partial class OptionsWindow
	{
		/// <summary>
		/// This is a callback with no arguments, run once a step has finished, as in
		/// UpdateControlSchemeThen.
		/// </summary>
		public delegate void CallbackDelegate();

		/// <summary>How shadows are drawn, set on each map at its launch.</summary>
		[Config( "OptionsWindow", "shadowTechnique" )]
		static ShadowTechniques shadowTechnique = ShadowTechniques.Simple;

		/// <summary>
		/// It is set on each map at launch along with shadowTechnique; Size1024 is used until the
		/// config gives another value.
		/// </summary>
		[Config( "OptionsWindow", "shadowTextureSize" )]
		static Map.ShadowTextureSizes shadowTextureSize = Map.ShadowTextureSizes.Size1024;

		/// <summary>The volumes of the sound channel groups, "name:volume:name:volume...": set again
		/// at each map's launch.</summary>
		[Config( "OptionsWindow", "volumes" )]
		static string volumes;

		/// <summary>The control scheme (as the key buttons last left it, or as loaded).</summary>
		[Config( "OptionsWindow", "controls" )]
		static string controls;

		/// <summary>The pages of the key bindings: their names and their classes' actions.</summary>
		readonly object bindingPages;

		/// <summary>Called once a control scheme is loaded.</summary>
		CallbackDelegate schemeLoaded;

		/// <summary>The options shown first (unnamed: the window's first unnamed control).</summary>
		EControl options;

		/// <summary>The buttons of the pages.</summary>
		EControl tabs;

		/// <summary>
		/// Only public instance methods declared on the type itself (not inherited ones) are
		/// checked for InputAttribute.
		/// </summary>
		public OptionsWindow()
		{
			List<Pair<string, ReadOnlyCollection<ActionGroup>>> pages = new List<Pair<string, ReadOnlyCollection<ActionGroup>>>();
			foreach( Type type in typeof( OptionsWindow ).Assembly.GetTypes() )
			{
				List<string> actions = new List<string>();
				foreach( MethodInfo method in type.GetMethods( BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly ) )
				{
					InputAttribute input = (InputAttribute)Attribute.GetCustomAttribute( method, typeof( InputAttribute ) );
					// Actions flagged NoAddToSettings still have the attribute but get no row on a
					// page.
					if( input != null && ( input.Flags & InputAttribute.Flag.NoAddToSettings ) == 0 )
						actions.Add( method.Name );
				}
				// A class with no such actions gets no page; every other class gets one
				// ActionGroup holding all of its actions.
				if( actions.Count != 0 )
					pages.Add( new Pair<string, ReadOnlyCollection<ActionGroup>>( type.Name, Array.AsReadOnly( new ActionGroup[] {
						new ActionGroup( uint.MaxValue, new List<uint>().AsReadOnly(), type, actions.AsReadOnly() ) } ) ) );
			}
			// The pages are sorted by class name with an ordinal comparison, so "Zeta" comes
			// before "alpha" (capitals sort first); a page's index, and so its tab, follows this
			// order.
			pages.Sort( delegate( Pair<string, ReadOnlyCollection<ActionGroup>> a, Pair<string, ReadOnlyCollection<ActionGroup>> b ) { return string.CompareOrdinal( a.First, b.First ); } );
			// It is stored as object and cast back to the same list type wherever it is read.
			bindingPages = pages.AsReadOnly();
		}

		protected override string GUI
		{
			get { return ""; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new MainMenuWindow(); }
		}

		/// <summary>The control scheme; set, it binds the keys it names.</summary>
		internal static string ControlScheme
		{
			get { return controls; }
			set
			{
				controls = value;
				List<string> actions = new List<string>();
				Dictionary<string, List<Event>> bindings = new Dictionary<string, List<Event>>();
				// A null scheme counts as empty. Each line is trimmed, so lines ending in "\r\n"
				// parse too, and blank lines fail the four-part test below.
				foreach( string line in ( value ?? "" ).Split( '\n' ) )
				{
					// "Ns.Player|Jump||Space" splits into the class's full name, the action, an
					// empty value and the key name.
					string[] parts = line.Trim().Split( '|' );
					// The key name is first looked up in CustomEventTypes and only then in EKeys,
					// so a name defined in both is read as a mouse event. Enum.IsDefined on a
					// string is case-sensitive.
					Type eventType = parts.Length == 4 && Enum.IsDefined( typeof( Event.CustomEventTypes ), parts[ 3 ] ) ? typeof( Event.CustomEventTypes ) : typeof( EKeys );
					// A line is skipped if it does not have exactly four parts, if the assembly
					// has no class by that full name, or if the key name is unknown.
					if( parts.Length != 4 || typeof( OptionsWindow ).Assembly.GetType( parts[ 0 ] ) == null || !Enum.IsDefined( eventType, parts[ 3 ] ) )
						continue;
					// Lines are grouped by "class|action", and actions keeps the order in which
					// each was first seen; two lines for one action give that action two events.
					string action = parts[ 0 ] + "|" + parts[ 1 ];
					if( !bindings.ContainsKey( action ) )
					{
						actions.Add( action );
						bindings[ action ] = new List<Event>();
					}
					bindings[ action ].Add( new Event( eventType, (int)Enum.Parse( eventType, parts[ 3 ] ), parts[ 2 ] ) );
				}
				// Input.SetBindings is called only for actions named in the text; actions not in
				// it are left as they are.
				foreach( string action in actions )
				{
					string[] parts = action.Split( '|' );
					Input.SetBindings( parts[ 1 ], typeof( OptionsWindow ).Assembly.GetType( parts[ 0 ] ), bindings[ action ].AsReadOnly() );
				}
			}
		}

		/// <summary>At a map's launch: its shadows, and (at the next step, once its sounds play) the volumes.</summary>
		static void OnMapLaunched( GameMap map )
		{
			map.ShadowTechnique = shadowTechnique;
			map.ShadowTextureSize = shadowTextureSize;
			if( volumes == null )
				return;
			VolumesSetter setter = new VolumesSetter();
			setter.tickHandler = new EngineApp.TickDelegate( setter.OnTick );
			// The handler is kept in the setter so its own code can refer to the same delegate
			// that was added to Tick.
			EngineApp.Instance.Tick += (EngineApp.TickDelegate)setter.tickHandler;
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			OnDefaultAttach();
			window.Name = "Options";
			// The scheme text is rebuilt from the current Input bindings before any page shows
			// them.
			UpdateControlScheme( null, null, false );

			// The background, which the scheme browser hides while it shows (it finds it by this hidden name).
			EControl background = new EControl();
			background.Name = StringCodec.DecodeBase64Text( "QgBhAGMAawBnAHIAbwB1AG4AZAA=" );
			window.Controls.Add( background );

			options = new EControl();
			window.Controls.Add( options );
			// One row counter runs through all the options and the buttons after them, so each
			// sits 40 units lower: row 0 at y=150, row 3 at y=270.
			int row = 0;
			foreach( SoundWorldExtended.ChannelGroupDescription description in SoundWorldExtended.ChannelGroups )
			{
				ChannelGroup group = description.ChannelGroup;
				// The volume maps to the nearest quarter, and Math.Round rounds halves to even:
				// 0.6 gives 2.4, so 2 ("50%"); 0.625 gives 2.5, so 2 as well.
				AddOption( new OptionItem( "Volume" + row, description.Name, new string[] { "0%", "25%", "50%", "75%", "100%" }, (int)Math.Round( group.Volume * 4 ),
					delegate( int choice ) { SetVolume( group, choice / 4f ); } ), row++ );
			}
			// The choice's index is cast straight to the enum, so the name at index i must belong
			// to value i.
			AddOption( new OptionItem( "Shadows", "Shadows", Enum.GetNames( typeof( ShadowTechniques ) ), (int)shadowTechnique,
				delegate( int choice ) { shadowTechnique = (ShadowTechniques)choice; } ), row++ );
			AddOption( new OptionItem( "ShadowTextureSize", "Shadow texture size", Enum.GetNames( typeof( Map.ShadowTextureSizes ) ), (int)shadowTextureSize,
				delegate( int choice ) { shadowTextureSize = (Map.ShadowTextureSizes)choice; } ), row++ );

			KeyBindingsHandler handler = new KeyBindingsHandler();
			handler.optionsWindow = this;
			// This game has no page of mouse buttons.
			handler.mouseButtonsPage = new MouseButtonsPage();
			AddButton( options, "KeyBindings", "Key bindings", row++ ).Click += handler.KeyBindingsButton_Click;
			// The export window is added inside the inner window; that is how it later finds this
			// OptionsWindow through Parent.Parent.
			AddButton( options, "Export", "Export controls", row++ ).Click += delegate( EButton sender ) { window.Controls.Add( new ExportFileWindow() ); };

			tabs = new EControl();
			tabs.Name = "Tabs";
			// The tabs stay hidden until the key bindings are opened.
			tabs.Visible = false;
			window.Controls.Add( tabs );
			ReadOnlyCollection<Pair<string, ReadOnlyCollection<ActionGroup>>> all = (ReadOnlyCollection<Pair<string, ReadOnlyCollection<ActionGroup>>>)bindingPages;
			for( int index = 0; index < all.Count; index++ )
			{
				// KeyBindingsHandler reads the page's number from the button's name.
				EButton tab = AddButton( tabs, StringCodec.DecodeBase64Text( "QwBvAG4AdAByAG8AbABDAG8AbgBmAGkAZwB1AHIAYQB0AGkAbwBuAFAAYQBnAGUA" ) + index, all[ index ].First, 0 );
				// This replaces the row position AddButton gave: tabs run across the screen 240
				// units apart, so tab 2 is at x=580, y=100.
				tab.Position = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 100 + 240 * index, 100 ) );
				tab.Click += handler.TabButton_Click;
			}
			// Row 14 places Back at y = 150 + 40 × 14 = 710.
			AddButton( window, "Back", "Back", 14 ).Click += delegate( EButton sender ) { Exit( "" ); };
		}

		protected override void OnDetach()
		{
			// KeyButton.BindingChange is static, so without this removal it would go on calling a
			// window that has gone.
			KeyButton.BindingChange -= KeyButton_BindingChange;
			base.OnDetach();
		}

		void AddOption( OptionItem item, int row )
		{
			// Options are 500 wide and placed by row: row 2 sits at y=230.
			item.Position = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 100, 150 + 40 * row ) );
			item.Size = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 500, 32 ) );
			options.Controls.Add( item );
		}

		static EButton AddButton( EControl parent, string name, string text, int row )
		{
			EButton button = new EButton();
			button.Name = name;
			button.Text = text;
			button.Position = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 100, 150 + 40 * row ) );
			button.Size = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 230, 32 ) );
			parent.Controls.Add( button );
			return button;
		}

		/// <summary>Sets the group's volume and keeps the volumes of all groups.</summary>
		static void SetVolume( ChannelGroup group, float volume )
		{
			// After setting one group, the whole string is rebuilt from every group, such as
			// "Music:0.5:Effects:1", so the config always holds all the volumes.
			group.Volume = volume;
			StringBuilder text = new StringBuilder();
			foreach( SoundWorldExtended.ChannelGroupDescription description in SoundWorldExtended.ChannelGroups )
				text.Append( text.Length == 0 ? "" : ":" ).Append( description.Name ).Append( ':' ).Append( description.ChannelGroup.Volume );
			volumes = text.ToString();
		}

		/// <summary>Brings the window back in place after <see cref="DefaultMenuWindow.ShowAnimation"/> took it out.</summary>
		void ShowWindow()
		{
			// A zero offset relative to the parent, which undoes the move the show animation made.
			window.Position = new ScaleValue( ScaleType.Parent, Vec2.Zero );
		}

		/// <summary>Makes the page of key buttons for the actions.</summary>
		void CreatePage( int index, ReadOnlyCollection<ActionGroup> bindings )
		{
			EControl page = new EControl();
			// KeyBindingsHandler finds a page by its number between two blank hidden strings.
			page.Name = index.ToString();
			page.Visible = false;
			int row = 0;
			foreach( ActionGroup binding in bindings )
			{
				foreach( string action in (ReadOnlyCollection<string>)binding.Actions )
				{
					EControl label = new EControl();
					label.Name = action;
					label.Text = action;
					label.Position = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 100, 160 + 40 * row ) );
					label.Size = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 260, 32 ) );
					page.Controls.Add( label );
					// Each action gets two KeyButtons, with binding indexes 0 and 1, named
					// action+"0" and action+"1", at x=380 and x=560.
					for( int n = 0; n < 2; n++ )
					{
						KeyButton button = new KeyButton( action, binding.Owner, "", n );
						button.Name = action + n;
						button.Position = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 380 + 180 * n, 160 + 40 * row ) );
						button.Size = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 160, 32 ) );
						page.Controls.Add( button );
						( (List<KeyButton>)binding.Buttons ).Add( button );
					}
					row++;
				}
			}
			// The page is added to the inner window, not to tabs, so it shows and hides on its
			// own.
			window.Controls.Add( page );
		}

		/// <summary>A key button's binding changed (none: any).</summary>
		void KeyButton_BindingChange( KeyButton sender, Event binding )
		{
			// apply is false: the text is only rewritten from Input and nothing is rebound.
			UpdateControlScheme( sender, binding, false );
		}

		/// <summary>Keeps the control scheme with the bindings of the pages' actions; applying, binds the
		/// scheme's keys first.</summary>
		void UpdateControlScheme( KeyButton sender, Event binding, bool apply )
		{
			// When applying, the stored text is first bound through ControlScheme, so the rebuild
			// below reads bindings that match it.
			if( apply )
				ControlScheme = controls;
			StringBuilder scheme = new StringBuilder();
			foreach( Pair<string, ReadOnlyCollection<ActionGroup>> page in (ReadOnlyCollection<Pair<string, ReadOnlyCollection<ActionGroup>>>)bindingPages )
			{
				foreach( ActionGroup actions in page.Second )
				{
					foreach( string action in (ReadOnlyCollection<string>)actions.Actions )
					{
						ReadOnlyCollection<Event> events;
						Input.GetBindings( action, actions.Owner, "", out events );
						// Each event becomes one line, "Ns.Player|Jump||Space". The type's
						// FullName is written because the setter looks the class up with
						// Assembly.GetType, which needs the full name.
						foreach( Event e in events )
							scheme.Append( actions.Owner.FullName ).Append( '|' ).Append( action ).Append( '|' ).Append( e.Value ).Append( '|' ).Append( Enum.GetName( e.Type, e.Code ) ).Append( '\n' );
					}
				}
			}
			// The whole text is replaced, so it always holds exactly the bindings of the pages'
			// actions.
			controls = scheme.ToString();
		}

		/// <summary>Keeps the scheme, then goes on.</summary>
		void UpdateControlSchemeThen( CallbackDelegate next )
		{
			UpdateControlScheme( null, null, false );
			// next runs only after the scheme text has been rebuilt.
			next();
		}

		/// <summary>An option: its name and a button that shows its choice; a click takes the next choice.</summary>
		class OptionItem : EControl
		{
			readonly string[] choices;
			readonly Action<int> changed;
			readonly EButton button = new EButton();
			int choice;

			public OptionItem( string name, string text, string[] choices, int choice, Action<int> changed )
			{
				Name = name;
				Text = text;
				this.choices = choices;
				this.choice = choice;
				this.changed = changed;
				button.Name = "Choice";
				// choice must be a valid index into choices, or this line throws.
				button.Text = choices[ choice ];
				button.HorizontalAlign = HorizontalAlign.Right;
				button.Size = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 160, 32 ) );
				button.Click += Button_Click;
				Controls.Add( button );
			}

			public void ButtonClicked()
			{
				// The choice wraps around: with 5 choices, 4 goes back to 0.
				choice = ( choice + 1 ) % choices.Length;
				button.Text = choices[ choice ];
				// changed is told only after the button shows the new choice.
				changed( choice );
			}
		}

		partial class KeyButton
		{
			public delegate void BindingChangeDelegate( KeyButton sender, Event binding );

			public KeyButton( string action, Type owner, string value, int index )
			{
				this.action = action;
				this.owner = owner;
				this.value = value;
				// The index tells which of an action's two buttons this is: 0 or 1, as CreatePage
				// sets it.
				bindingIndex = index;
			}

			public KeyButton()
			{
			}

			/// <summary>No button waits for its key any more.</summary>
			public static void StopCapture()
			{
				// capturingButton is static, so at most one button waits for a key across all
				// pages; it is cleared even when none was waiting.
				if( capturingButton != null )
					SetCapturing( capturingButton, false );
				capturingButton = null;
			}

			/// <summary>
			/// These back the event's add and remove. Delegate.Remove returns the list unchanged if
			/// the handler is not in it.
			/// </summary>
			static Delegate CombineHandlers( object a, Delegate b ) { return Delegate.Combine( (Delegate)a, b ); }
			static Delegate RemoveHandler( object a, Delegate b ) { return Delegate.Remove( (Delegate)a, b ); }
			static void RaiseBindingChange( object handler, KeyButton button, Event binding ) { ( (BindingChangeDelegate)handler )( button, binding ); }
			static Event GetBindingOf( KeyButton button ) { return button.GetBinding(); }
			static bool Differ( string a, string b ) { return a != b; }
			/// <summary>
			/// Left and Right map to their own events, and every other mouse button becomes
			/// MiddleButton.
			/// </summary>
			static Event.CustomEventTypes ToCustomEventType( EMouseButtons button ) { return button == EMouseButtons.Left ? Event.CustomEventTypes.LeftButton : button == EMouseButtons.Right ? Event.CustomEventTypes.RightButton : Event.CustomEventTypes.MiddleButton; }
			static Rect CorrectRectangle( Rect rect, bool forward ) { return AspectRatio.Correct( rect, forward ); }
			static Rect ScreenRectangleOf( EControl control ) { return control.GetScreenRectangle(); }
			static EngineApp GetEngineApp() { return EngineApp.Instance; }
			static Vec2 GetMousePosition( EngineApp app ) { return app.MousePosition; }
			// A button waiting for its key has the focus.
			static void SetCapturing( Engine.UISystem.EButton button, bool capturing ) { if( capturing ) button.Focus(); else button.Unfocus(); }
			static bool IsFocused( Engine.UISystem.EButton button ) { return button.Focused; }
			/// <summary>
			/// This object overload only casts, so any non-button argument throws
			/// InvalidCastException.
			/// </summary>
			static void SetCapturing( object button, bool capturing ) { SetCapturing( (Engine.UISystem.EButton)button, capturing ); }

			// CopyFromTemplate: the template's settings, one a pair.
			static void SetName( EControl c, string v ) { c.Name = v; }
			static string GetName( EControl c ) { return c.Name; }
			static void SetPosition( EControl c, ScaleValue v ) { c.Position = v; }
			static ScaleValue GetPosition( EControl c ) { return c.Position; }
			static void SetSize( EControl c, ScaleValue v ) { c.Size = v; }
			static ScaleValue GetSize( EControl c ) { return c.Size; }
			static void SetHorizontalAlign( EControl c, HorizontalAlign v ) { c.HorizontalAlign = v; }
			static HorizontalAlign GetHorizontalAlign( EControl c ) { return c.HorizontalAlign; }
			static void SetVerticalAlign( EControl c, VerticalAlign v ) { c.VerticalAlign = v; }
			static VerticalAlign GetVerticalAlign( EControl c ) { return c.VerticalAlign; }
			static void SetBackTexture( EControl c, Texture v ) { c.BackTexture = v; }
			static Texture GetBackTexture( EControl c ) { return c.BackTexture; }
			static void SetBackTextureTile( EControl c, bool v ) { c.BackTextureTile = v; }
			static bool GetBackTextureTile( EControl c ) { return c.BackTextureTile; }
			static void SetBackTextureCoord( EControl c, Rect v ) { c.BackTextureCoord = v; }
			static Rect GetBackTextureCoord( EControl c ) { return c.BackTextureCoord; }
			static void SetSizeByBackTexture( EControl c, bool v ) { c.SizeByBackTexture = v; }
			static bool GetSizeByBackTexture( EControl c ) { return c.SizeByBackTexture; }
			static void SetTopMost( EControl c, bool v ) { c.TopMost = v; }
			static bool GetTopMost( EControl c ) { return c.TopMost; }
			static void SetVisible( EControl c, bool v ) { c.Visible = v; }
			static bool GetVisible( EControl c ) { return c.Visible; }
			static void SetEnable( EControl c, bool v ) { c.Enable = v; }
			static bool GetEnable( EControl c ) { return c.Enable; }
			static void SetBackColor( EControl c, ColorValue v ) { c.BackColor = v; }
			static ColorValue GetBackColor( EControl c ) { return c.BackColor; }
			static void SetColorMultiplier( EControl c, ColorValue v ) { c.ColorMultiplier = v; }
			static ColorValue GetColorMultiplier( EControl c ) { return c.ColorMultiplier; }
			static void SetMouseCover( EControl c, bool v ) { c.MouseCover = v; }
			static bool GetMouseCover( EControl c ) { return c.MouseCover; }
			static string GetText( EControl c ) { return c.Text; }
			static void AddControl( ControlCollection controls, EControl control ) { controls.Add( control ); }
			static object CloneControl( EControl control ) { return control.Clone(); }
			// The template's settings and state controls that the stand-in's controls do not have:
			// there is nothing to copy (a template button has no state controls to match).
			static object NdSvRl3NG2( EControl c ) { return null; }
			static void yLJvOVleX2( EControl c, object v ) { }
			static object bK4vsDCpt6( EControl c ) { return null; }
			static void n75v2RQuTf( EControl c, object v ) { }
			static object vvfvyVuYBi( EControl c ) { return null; }
			static void sj( EControl c, object v ) { }
			static object sk( EControl c ) { return null; }
			static void ncHv1KLFeY( EControl c, object v ) { }
			static object kmav4Y55DU( EControl c ) { return null; }
			static void YCvve9ViM4( EControl c, object v ) { }
			static object VrYv9q71B3( EControl c ) { return null; }
			static void qSavYu9JSr( EControl c, object v ) { }
			static object K76vk9yMpC( EControl c ) { return null; }
			static void sm( EControl c, object v ) { }
			static object bnyvxBSAAZ( EControl c ) { return null; }
			static void sn( EControl c, object v ) { }
			static object JDbvWtyFLE( Engine.UISystem.EButton b ) { return null; }
			static void Z2ev3E3gDA( Engine.UISystem.EButton b, object v ) { }
			static object so( Engine.UISystem.EButton b ) { return null; }
			static void h3GvVLxYwN( Engine.UISystem.EButton b, object v ) { }
			static EControl sp( Engine.UISystem.EButton b ) { return null; }
			static void mQeva8iH2a( Engine.UISystem.EButton b, EControl v ) { }
			static EControl s3rvHVSYEw( Engine.UISystem.EButton b ) { return null; }
			static void S4PvwAITDq( Engine.UISystem.EButton b, EControl v ) { }
			static EControl hamvtf9abC( Engine.UISystem.EButton b ) { return null; }
			static void qGovB9lVxx( Engine.UISystem.EButton b, EControl v ) { }
			static EControl X75vFp4NOi( Engine.UISystem.EButton b ) { return null; }
			static void Urgvle8u60( Engine.UISystem.EButton b, EControl v ) { }
			static EControl LFBvKKBx6Q( Engine.UISystem.EButton b ) { return null; }
			static void QJnvLihTl7( Engine.UISystem.EButton b, EControl v ) { }
		}

		/// <summary>A scheme to load: the options window, its text, the window to close.</summary>
		private sealed partial class SchemeLoader
		{
			/// <summary>
			/// The three fields are held as object and cast back where they are used.
			/// </summary>
			public object optionsWindow;
			public object scheme;
			public object browser;
		}

		/// <summary>The handlers of the key bindings' buttons: the window, the page shown, the page of
		/// mouse buttons.</summary>
		private sealed partial class KeyBindingsHandler
		{
			public object optionsWindow;
			/// <summary>
			/// This is the index of the page whose controls are showing.
			/// </summary>
			public int shownPage;
			public object mouseButtonsPage;
			/// <summary>
			/// These are static, so every instance of this handler shares them.
			/// </summary>
			static EComboBox.SelectedIndexChangeDelegate orderComboBoxHandler;
			static EComboBox.SelectedIndexChangeDelegate selectComboBoxHandler;
			static ECheckBox.CheckedChangeDelegate skipCheckBoxHandler;

			/// <summary>Once the window is out: the key bindings in place of the options, on the first page.</summary>
			void OnShowAnimationFinished()
			{
				// The steps run in this order: the options are hidden, the tabs shown, tab 0
				// clicked to show page 0, and then the window is brought back.
				OptionsWindow owner = (OptionsWindow)optionsWindow;
				owner.options.Visible = false;
				owner.tabs.Visible = true;
				// Tabs were added in page order, so the first control is page 0's tab.
				TabButton_Click( (EButton)owner.tabs.Controls[ 0 ] );
				owner.ShowWindow();
			}

			/// <summary>The mouse buttons' combo boxes show the scheme that the bindings hold.</summary>
			void UpdateMouseButtonsComboBoxes()
			{
				OptionsWindow owner = (OptionsWindow)optionsWindow;
				// first is true when the bindings of that action on RTSGameTypeHandler include
				// ButtonB's name.
				bool first = Input.GetBindings( StringCodec.DecodeBase64Text( "SQBzAHMAdQBlAEQAZQBmAGEAdQBsAHQATwByAGQAZQByAA==" ), typeof( RTSGameTypeHandler ) )
					.Contains( Event.CustomEventTypes.ButtonB.ToString() );
				// Every combo box in the named container is set the same way: index 0 when first
				// is true, 1 otherwise.
				foreach( EControl control in GetControls( GetControl( GetControls( owner.window ), StringCodec.DecodeBase64Text( "QwBvAG4AdAByAG8AbABzAC8ATQBvAHUAcwBlAEIAdQB0AHQAbwBuAHMA" ) ) ) )
					if( control is EComboBox )
						( (EComboBox)control ).SelectedIndex = first ? 0 : 1;
			}

			static EControl.ControlCollection GetControls( EControl control ) { return control.Controls; }
			static EControl GetControl( EControl.ControlCollection controls, string name ) { return controls[ name ]; }
			/// <summary>
			/// Concat("Page", 3) gives "Page3"; the three-part form also adds a suffix after the
			/// number.
			/// </summary>
			static string Concat( string prefix, int index ) { return prefix + index; }
			static string Concat( string prefix, int index, string suffix ) { return prefix + index + suffix; }
			static string Concat( string a, string b ) { return a + b; }
			static void SetEnable( EControl control, bool enable ) { control.Enable = enable; }
			static void SetVisible( EControl control, bool visible ) { control.Visible = visible; }
			/// <summary>
			/// int.Parse throws FormatException on anything but an integer. With Substring, a name
			/// "Tab12" and start 3 gives 12.
			/// </summary>
			static int ParseInt( string text ) { return int.Parse( text ); }
			static string Substring( string text, int start ) { return text.Substring( start ); }
			static string GetName( EControl control ) { return control.Name; }
			static int GetLength( string text ) { return text.Length; }
			static Vec2 GetPositionValue( EControl control ) { return control.Position.Value; }
			static EControl.ScaleValue GetPosition( EControl control ) { return control.Position; }
			static void SetPosition( EControl control, EControl.ScaleValue position ) { control.Position = position; }
			static void Detach( EControl control ) { control.SetShouldDetach(); }
			static int GetCount( Queue<float> queue ) { return queue.Count; }
			static bool IsNullOrEmpty( string text ) { return string.IsNullOrEmpty( text ); }
			static bool AreEqual( string a, string b ) { return a == b; }
			static IList<object> GetItems( EComboBox comboBox ) { return comboBox.Items; }
			static void AddItem( IList<object> items, object item ) { items.Add( item ); }
			static void AddSelectedIndexChange( EComboBox comboBox, EComboBox.SelectedIndexChangeDelegate handler ) { comboBox.SelectedIndexChange += handler; }
			static void AddCheckedChange( ECheckBox checkBox, ECheckBox.CheckedChangeDelegate handler ) { checkBox.CheckedChange += handler; }
			static void ClearButtons( object buttons ) { ( (List<KeyButton>)buttons ).Clear(); }
			static Delegate CombineHandlers( Delegate a, Delegate b ) { return Delegate.Combine( a, b ); }
			static void Call( CallbackDelegate handler ) { handler(); }
			static int GetPageCount( object pages ) { return ( (ReadOnlyCollection<Pair<string, ReadOnlyCollection<ActionGroup>>>)pages ).Count; }
			static void AddBindingChange( KeyButton.BindingChangeDelegate handler ) { KeyButton.BindingChange += handler; }
			/// <summary>
			/// This returns null when nothing is selected (SelectedIndex is -1), rather than
			/// reading Items at -1.
			/// </summary>
			static object GetSelectedItem( EComboBox comboBox ) { return comboBox.SelectedIndex == -1 ? null : comboBox.Items[ comboBox.SelectedIndex ]; }
			// The mouse buttons' page's Skip box: no page of mouse buttons reads it.
			static void SetSkip( bool value ) { }
			static bool IsChecked( ECheckBox checkBox ) { return checkBox.Checked; }
		}
	}
}
