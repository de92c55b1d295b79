/*
 * Holds the file side of the control schemes and the export window. The scheme browser's confirmed
 * actions each end the same way: a file is deleted or written, a new browser is set as the
 * DetachWindow, and this one detaches. The small scope classes keep the state that a button, tick
 * or text-change handler needs once the method that set it up has returned. The many one-line
 * static helpers each pass straight to a single engine, file or string call. The export window
 * lists the .cnt files in the user's documents folder and writes the static scheme text to the one
 * picked, asking before it saves over an existing file.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Engine;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;
using GameEntities;

namespace GameSpecific
{
	public partial class OptionsWindow
	{
		/// <summary>The control schemes saved (a file a scheme), shown in the options window: save,
		/// load, rename, delete.</summary>
		partial class ControlsFilesBrowser
		{
			/// <summary>Once the window is out: this browser goes.</summary>
			void OnExitAnimationFinished()
			{
				// This runs as the exit animation's callback, so the browser detaches only after
				// the animation has played out.
				SetShouldDetach();
			}

			/// <summary>Deleting confirmed: the scheme's file goes, the browser shows again.</summary>
			void DeleteConfirmed( EButton sender )
			{
				// SelectedIndex must still point at the file that was confirmed; the path is
				// deleted as it is listed.
				File.Delete( SelectableFiles[ SelectedIndex ] );
				// DetachWindow is set before SetShouldDetach, so a new browser, built afresh,
				// takes this one's place when it goes.
				DetachWindow = new ControlsFilesBrowser();
				SetShouldDetach();
			}

			/// <summary>The options window stops waiting for a key.</summary>
			static void StopKeyCapture( OptionsWindow owner )
			{
				// The owner is not used: the only capture there is is held statically by
				// KeyButton, and it is cleared whichever button holds it.
				KeyButton.StopCapture();
			}

			/// <summary>Loads the scheme of the file into the options window, closing the browser.</summary>
			static void LoadScheme( OptionsWindow owner, string fileName, ControlsFilesBrowser browser )
			{
				// The loader gets its three fields before Load runs; File.ReadAllText reads the
				// whole file into memory and throws if the file is missing.
				SchemeLoader load = new SchemeLoader();
				load.optionsWindow = owner;
				load.scheme = File.ReadAllText( fileName );
				load.browser = browser;
				// The null is passed where a clicked button would be, so loading runs as if the
				// button had been pressed.
				load.Load( null );
			}

			/// <summary>
			/// These helpers add no logic of their own; each forwards its arguments to one
			/// property, event or call.
			/// </summary>
			static void SetDisabled( DefaultMenuWindow window, bool disabled ) { window.Disabled = disabled; }
			static void SetVisible( EControl control, bool visible ) { control.Visible = visible; }
			static EControl GetControl( EControl.ControlCollection controls, string name ) { return controls[ name ]; }
			static EControl.ControlCollection GetControls( EControl control ) { return control.Controls; }
			static EControl GetParent( EControl control ) { return control.Parent; }
			static int GetCount( ReadOnlyCollection<string> files ) { return files.Count; }
			/// <summary>
			/// The object is cast to string and compared with ==, which is ordinal and
			/// case-sensitive, so paths that differ only in case count as different files.
			/// </summary>
			static bool IsSameFile( string a, object b ) { return a == (string)b; }
			static void AddClick( EButton button, EButton.ClickDelegate handler ) { button.Click += handler; }
			static void AddSelectedIndexChange( EListBox listBox, EListBox.SelectedIndexChangeDelegate handler ) { listBox.SelectedIndexChange += handler; }
			static void AddMouseDown( EControl control, EControl.MouseButtonDelegate handler ) { control.MouseDown += handler; }
			/// <summary>
			/// The handler is called directly, as though the list box had raised the event itself.
			/// </summary>
			static void CallSelectedIndexChange( EListBox.SelectedIndexChangeDelegate handler, EListBox sender ) { handler( sender ); }
			static void AddControl( EControl.ControlCollection controls, EControl control ) { controls.Add( control ); }
			static void ShowOptionsWindow( OptionsWindow owner ) { owner.ShowWindow(); }
			static EngineApp GetEngineApp() { return EngineApp.Instance; }
			static void MoveMouse( EngineApp app ) { app.DoMouseMove(); }
			/// <summary>
			/// The object argument is cast to string, and any other type throws
			/// InvalidCastException.
			/// </summary>
			static bool FileExists( object file ) { return File.Exists( (string)file ); }
			static object GetFullPath( string file ) { return Path.GetFullPath( file ); }
			static object CloneControl( EControl control ) { return control.Clone(); }
			static LanguageManager GetLanguageManager() { return LanguageManager.Instance; }
			static object Translate( LanguageManager languages, string group, string text ) { return languages.Translate( group, text ); }
			static ScreenControlManager GetScreenControlManager() { return ScreenControlManager.Instance; }
			static void SetTextControl( EEditBox editBox, ETextBox textBox ) { editBox.TextControl = textBox; }
			static ETextBox GetTextControl( EEditBox editBox ) { return editBox.TextControl; }
			static void SetText( EControl control, string text ) { control.Text = text; }
			static Font GetFont( ETextBox textBox ) { return textBox.Font; }
			static Font GetDefaultFont( GuiRenderer renderer ) { return renderer.DefaultFont; }
			static GuiRenderer GetScreenGuiRenderer( EngineApp app ) { return app.ScreenGuiRenderer; }
			static Vec2 ScreenSizeOf( EControl control ) { return control.GetScreenSize(); }
			static void AddTextChange( EEditBox editBox, EControl.DefaultEventDelegate handler ) { editBox.TextChange += handler; }
			static Vec2 Multiply( float scale, Vec2 vector ) { return scale * vector; }
			static Vec2 Subtract( Vec2 a, Vec2 b ) { return a - b; }
			static void SetSize( EControl control, ScaleValue size ) { control.Size = size; }
			static void AddTick( GeneralWindow window, GeneralWindow.TickDelegate handler ) { window.Tick += handler; }
			/// <summary>
			/// The parts are joined as they are, with no check on the separator: "Schemes", "\\",
			/// "Mine", ".cnt" gives "Schemes\\Mine.cnt".
			/// </summary>
			static object ConcatPath( string directory, string separator, string name, string extension ) { return directory + separator + name + extension; }
			static string GetText( EControl control ) { return control.Text; }
			static bool IsNullOrEmpty( string text ) { return string.IsNullOrEmpty( text ); }
			static bool DirectoryExists( string directory ) { return Directory.Exists( directory ); }
			static string GetDirectoryName( object file ) { return Path.GetDirectoryName( (string)file ); }
			/// <summary>
			/// Directory.CreateDirectory also creates any missing parent folders, and it does
			/// nothing when the folder is already there.
			/// </summary>
			static void CreateDirectory( string directory ) { Directory.CreateDirectory( directory ); }
			/// <summary>
			/// The argument fills the {0} placeholder of the format string.
			/// </summary>
			static object Format( object format, object argument ) { return string.Format( (string)format, argument ); }
			static void CallClick( EButton.ClickDelegate handler, EButton sender ) { handler( sender ); }
			static string AsString( object value ) { return value.ToString(); }
			static bool Differ( string a, string b ) { return a != b; }
			/// <summary>
			/// File.Move throws if a file already exists at newFile, which is why this is paired
			/// with Differ to compare the names first.
			/// </summary>
			static void MoveFile( string file, string newFile ) { File.Move( file, newFile ); }
			static void Detach( EControl control ) { control.SetShouldDetach(); }
			static void ShowOptionsAnimation( OptionsWindow owner, ShowAnimationCallbackDelegate callback ) { owner.ShowAnimation( callback ); }
			static void UpdateControlSchemeThen( OptionsWindow owner, CallbackDelegate next ) { owner.UpdateControlSchemeThen( next ); }
			static string GetFileNameWithoutExtension( string file ) { return Path.GetFileNameWithoutExtension( file ); }
			static string GetDisplayName( ControlsFilesBrowser browser, string file ) { return browser.DisplayName( file ); }
			static void SetEnable( EControl control, bool enable ) { control.Enable = enable; }

			/// <summary>The name window: its OK handler, caption, browser, edit box, font and the width its name may take.</summary>
			sealed class NameWindowScope
			{
				/// <summary>
				/// This is called with the edit box when OK is pressed; the handler signals that it
				/// closed the window by setting the text to "\0".
				/// </summary>
				public EControl.DefaultEventDelegate okHandler;
				public object caption;
				public ControlsFilesBrowser browser;
				public EEditBox editBox;
				public Font font;
				/// <summary>
				/// This is the widest the text may be when measured with font; EditBox_TextChange
				/// checks against it.
				/// </summary>
				public float maxWidth;

				/// <summary>OK: the handler takes the name; unless it closed the window ("\0"), the
				/// window opens again with the name.</summary>
				public void OkButton_Click( EButton sender )
				{
					okHandler( editBox );
					// "\0" is a single NUL character; the handler sets it to mean the window is
					// done, and no name can be typed with it.
					if( editBox.Text == "\0" )
						return;
					// The delegate is set to null first so that the anonymous method can refer to
					// itself and unhook itself.
					GeneralWindow.TickDelegate reopen = null;
					reopen = delegate( EControl control, float delta )
					{
						// It removes itself before reopening, so it runs only once, on the
						// browser's next tick.
						browser.Tick -= reopen;
						browser.ShowFileNameWindow( okHandler, editBox.Text, (string)caption );
					};
					browser.Tick += reopen;
				}

				/// <summary>A character that would not fit in the text box is taken off.</summary>
				public void EditBox_TextChange( EControl sender )
				{
					// The text is measured together with one extra character; if that total is
					// wider than maxWidth, the last character typed is dropped.
					if( font.GetTextLength( sender.Text + StringCodec.DecodeBase64Text( "XwA=" ) ) > maxWidth )
						sender.Text = sender.Text.Substring( 0, sender.Text.Length - 1 );
				}

				/// <summary>The name keeps the focus.</summary>
				public void OnTick( EControl sender, float delta )
				{
					// This runs on every tick, so a click elsewhere cannot take the focus from the
					// name for longer than one tick.
					if( !editBox.Focused )
						editBox.Focus();
				}
			}

			/// <summary>Saving: the browser and the scheme's file.</summary>
			sealed class SaveScope
			{
				public ControlsFilesBrowser browser;
				/// <summary>
				/// This is held as object and cast to string when it is written.
				/// </summary>
				public object file;

				/// <summary>Writes the options window's scheme to the file; the browser shows again, on it.</summary>
				public void Save( EButton sender )
				{
					// The outer window's static scheme text is written, replacing any file already
					// at that path.
					File.WriteAllText( (string)file, controls );
					// current is set to this file, so the rebuilt browser can show it.
					current = file;
					// The same swap as for deleting: a fresh browser replaces this one once it
					// detaches.
					browser.DetachWindow = new ControlsFilesBrowser();
					browser.SetShouldDetach();
				}
			}

			/// <summary>The name saved under.</summary>
			sealed class NameScope
			{
				/// <summary>
				/// This is kept apart from the other scopes so the No path can reopen the name
				/// window with what was typed.
				/// </summary>
				public string name;
			}

			/// <summary>Asking to save over a scheme: the name, the saving, the question and its tick.</summary>
			sealed class OverwriteScope
			{
				public NameScope nameScope;
				public SaveScope saveScope;
				public GeneralWindow messageBox;
				public GeneralWindow.TickDelegate tickHandler;

				/// <summary>Answered No (the browser is still there): the name window again, with the name.</summary>
				public void OnTick( EControl sender, float delta )
				{
					// The question is still open while the message box has a parent; the check
					// runs again on each tick until the box has been removed.
					if( messageBox.Parent != null )
						return;
					// It unhooks itself first, so the name window reopens once and not on every
					// later tick.
					saveScope.browser.Tick -= tickHandler;
					// This reopens with the saving OK handler and the earlier name, so the user
					// only has to edit the name; the caption goes through the language manager.
					saveScope.browser.ShowFileNameWindow( saveScope.browser.SaveSchemeWindow_OkButton_Click, nameScope.name,
						(string)Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QwBhAHAAdABpAG8AbgBTAGEAdgBlAEMAbwBuAHQAcgBvAGwAcwA=" ) ) );
				}
			}
		}

		/// <summary>Exports the control scheme to a file of the user's documents: a new name, or one
		/// of the schemes there (asking first to save over it).</summary>
		partial class ExportFileWindow
		{
			/// <summary>
			/// The user's documents folder is looked up once, when the type is first used.
			/// </summary>
			static readonly string Folder = Environment.GetFolderPath( Environment.SpecialFolder.Personal );

			protected override string GUI
			{
				get { return "GUI/ExportFileWindow.gui"; }
			}

			protected override DefaultMenuWindow DefaultDetachWindow
			{
				// No window replaces the export window when it detaches; OnDetach shows the
				// options window again instead.
				get { return null; }
			}

			protected override string[] GetFiles()
			{
				// Directory.GetFiles without a SearchOption searches only the folder itself, not
				// its subfolders.
				return Directory.GetFiles( Folder, "*.cnt" );
			}

			protected override string DisplayName( string file )
			{
				// "Mine.cnt" is shown as "Mine".
				return Path.GetFileNameWithoutExtension( file );
			}

			protected override void OnAttach()
			{
				base.OnAttach();
				window.Controls[ "Name" ].Focus();
				( (EButton)window.Controls[ "Save" ] ).Click += delegate( EButton sender )
				{
					// An empty name is ignored. "Mine" becomes Path.Combine(Folder, "Mine.cnt").
					if( window.Controls[ "Name" ].Text != "" )
						Load( Path.Combine( Folder, window.Controls[ "Name" ].Text + ".cnt" ) );
				};
			}

			protected override void Load( string file )
			{
				// The handler holds the path and this window: the window lets it reach the
				// OptionsWindow (Control.Parent.Parent) and detach once the animation finishes.
				SaveButtonHandler save = new SaveButtonHandler();
				save.FilePath = file;
				save.Control = this;
				// A new name is written at once, through OnClick(null). An existing one is written
				// only if the user answers Yes, which calls the same OnClick with the button.
				if( !File.Exists( file ) )
					save.OnClick( null );
				else
					window.Controls.Add( new AnimatedMessageBoxWindow( Path.GetFileNameWithoutExtension( file ) + " exists. Save over it?", "Export",
						save.OnClick, MessageBoxWindow.Attribute.Critical, "Yes", "No" ) );
			}

			protected override void OnDetach()
			{
				// The export window is added to the options window's inner window, so the
				// OptionsWindow is its parent's parent; it is read before the base detach runs.
				OptionsWindow owner = (OptionsWindow)Parent.Parent;
				base.OnDetach();
				// This puts the options window back in place after the save handler's
				// ShowAnimation moved it out.
				owner.ShowWindow();
			}
		}
	}
}
