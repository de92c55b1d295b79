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
			void sv()
			{
				SetShouldDetach();
			}

			/// <summary>Deleting confirmed: the scheme's file goes, the browser shows again.</summary>
			void kXLImn8ID( EButton sender )
			{
				File.Delete( SelectableFiles[ SelectedIndex ] );
				DetachWindow = new ControlsFilesBrowser();
				SetShouldDetach();
			}

			/// <summary>The options window stops waiting for a key.</summary>
			static void klHtxXXSY( OptionsWindow owner )
			{
				KeyButton.StopCapture();
			}

			/// <summary>Loads the scheme of the file into the options window, closing the browser.</summary>
			static void TtsBwNF0E( OptionsWindow owner, string fileName, ControlsFilesBrowser browser )
			{
				SchemeLoader load = new SchemeLoader();
				load.optionsWindow = owner;
				load.scheme = File.ReadAllText( fileName );
				load.browser = browser;
				load.Load( null );
			}

			static void ZkiYGm5PJ( DefaultMenuWindow window, bool disabled ) { window.Disabled = disabled; }
			static void bEQNGjos9( EControl control, bool visible ) { control.Visible = visible; }
			static EControl LVTxEWM83( EControl.ControlCollection controls, string name ) { return controls[ name ]; }
			static EControl.ControlCollection ZoNZi9fs4( EControl control ) { return control.Controls; }
			static EControl jYckXQxxF( EControl control ) { return control.Parent; }
			static EControl sz( EControl control ) { return control.Parent; }
			static int sy( ReadOnlyCollection<string> files ) { return files.Count; }
			static bool sx( string a, object b ) { return a == (string)b; }
			static void PmyjsgqNS( EButton button, EButton.ClickDelegate handler ) { button.Click += handler; }
			static void iqSo0NQTJ( EListBox listBox, EListBox.SelectedIndexChangeDelegate handler ) { listBox.SelectedIndexChange += handler; }
			static void ok5WoUJ9R( EControl control, EControl.MouseButtonDelegate handler ) { control.MouseDown += handler; }
			static void p1k3hwVkj( EListBox.SelectedIndexChangeDelegate handler, EListBox sender ) { handler( sender ); }
			static void A3OXsw9lh( EControl.ControlCollection controls, EControl control ) { controls.Add( control ); }
			static void Y5rctObcs( OptionsWindow owner ) { owner.ShowWindow(); }
			static EngineApp hEPDSgfKX() { return EngineApp.Instance; }
			static void gibaQsj49( EngineApp app ) { app.DoMouseMove(); }
			static bool K32HKWQAh( object file ) { return File.Exists( (string)file ); }
			static object QtTwyQUyj( string file ) { return Path.GetFullPath( file ); }
			static object ta( EControl control ) { return control.Clone(); }
			static LanguageManager QUhlx4QYJ() { return LanguageManager.Instance; }
			static object NBQKrNipo( LanguageManager languages, string group, string text ) { return languages.Translate( group, text ); }
			static ScreenControlManager UEoLFpC9s() { return ScreenControlManager.Instance; }
			static void bZBMPcI7q( EEditBox editBox, ETextBox textBox ) { editBox.TextControl = textBox; }
			static ETextBox H3e898IRf( EEditBox editBox ) { return editBox.TextControl; }
			static void wgaSCw1xY( EControl control, string text ) { control.Text = text; }
			static Font yFZUq7RDb( ETextBox textBox ) { return textBox.Font; }
			static Font XOdi6LFst( GuiRenderer renderer ) { return renderer.DefaultFont; }
			static GuiRenderer ZmOGMsfTp( EngineApp app ) { return app.ScreenGuiRenderer; }
			static Vec2 yFJn6E23I( EControl control ) { return control.GetScreenSize(); }
			static void MvhQ8M8YY( EEditBox editBox, EControl.DefaultEventDelegate handler ) { editBox.TextChange += handler; }
			static Vec2 fHYCjYLw9( float scale, Vec2 vector ) { return scale * vector; }
			static Vec2 HEw77lOQr( Vec2 a, Vec2 b ) { return a - b; }
			static void tb( EControl control, ScaleValue size ) { control.Size = size; }
			static void tc( GeneralWindow window, GeneralWindow.TickDelegate handler ) { window.Tick += handler; }
			static object td( string directory, string separator, string name, string extension ) { return directory + separator + name + extension; }
			static string e5pqlnnQf( EControl control ) { return control.Text; }
			static bool EiVhNlWT5( string text ) { return string.IsNullOrEmpty( text ); }
			static bool sw( string directory ) { return Directory.Exists( directory ); }
			static string N8E5QW9N5( object file ) { return Path.GetDirectoryName( (string)file ); }
			static void te( string directory ) { Directory.CreateDirectory( directory ); }
			static object b4UrV4K11( object format, object argument ) { return string.Format( (string)format, argument ); }
			static void cidmGRICj( GeneralWindow window, GeneralWindow.TickDelegate handler ) { window.Tick += handler; }
			static void iZNAcgbuS( EButton.ClickDelegate handler, EButton sender ) { handler( sender ); }
			static string ZluzrodVB( object value ) { return value.ToString(); }
			static bool tf( string a, string b ) { return a != b; }
			static void TIEvvUC3yy( string file, string newFile ) { File.Move( file, newFile ); }
			static void tg( EControl control ) { control.SetShouldDetach(); }
			static void dmxvJH9rMS( OptionsWindow owner, ShowAnimationCallbackDelegate callback ) { owner.ShowAnimation( callback ); }
			static void bHqvfR7mvg( OptionsWindow owner, CallbackDelegate next ) { owner.UpdateControlSchemeThen( next ); }
			static string Z5M9GJkDF( string file ) { return Path.GetFileNameWithoutExtension( file ); }
			static string NdSvRl3NG2( ControlsFilesBrowser browser, string file ) { return browser.DisplayName( file ); }
			static void yLJvOVleX2( EControl control, bool enable ) { control.Enable = enable; }

			/// <summary>The name window: its OK handler, caption, browser, edit box, font and the width its name may take.</summary>
			sealed class z
			{
				public EControl.DefaultEventDelegate PmyjsgqNS;
				public object iqSo0NQTJ;
				public ControlsFilesBrowser tj;
				public EEditBox LVTxEWM83;
				public Font bEQNGjos9;
				public float ti;

				/// <summary>OK: the handler takes the name; unless it closed the window ("\0"), the
				/// window opens again with the name.</summary>
				public void pVQvRoxEw( EButton sender )
				{
					PmyjsgqNS( LVTxEWM83 );
					if( LVTxEWM83.Text == "\0" )
						return;
					GeneralWindow.TickDelegate reopen = null;
					reopen = delegate( EControl control, float delta )
					{
						tj.Tick -= reopen;
						tj.ShowFileNameWindow( PmyjsgqNS, LVTxEWM83.Text, (string)iqSo0NQTJ );
					};
					tj.Tick += reopen;
				}

				/// <summary>A character that would not fit in the text box is taken off.</summary>
				public void irxb7XBkk( EControl sender )
				{
					if( bEQNGjos9.GetTextLength( sender.Text + StringCodec.DecodeBase64Text( "XwA=" ) ) > ti )
						sender.Text = sender.Text.Substring( 0, sender.Text.Length - 1 );
				}

				/// <summary>The name keeps the focus.</summary>
				public void aaVJSsRwQ( EControl sender, float delta )
				{
					if( !LVTxEWM83.Focused )
						LVTxEWM83.Focus();
				}
			}

			/// <summary>Saving: the browser and the scheme's file.</summary>
			sealed class m5r21VbjLmlv2ZS3ZKE
			{
				public ControlsFilesBrowser GTWpPT1sJ;
				public object tq;

				/// <summary>Writes the options window's scheme to the file; the browser shows again, on it.</summary>
				public void pVQvRoxEw( EButton sender )
				{
					File.WriteAllText( (string)tq, controls );
					current = tq;
					GTWpPT1sJ.DetachWindow = new ControlsFilesBrowser();
					GTWpPT1sJ.SetShouldDetach();
				}
			}

			/// <summary>The name saved under.</summary>
			sealed class IwPaUlbohuqESfdsPnf
			{
				public string pVQvRoxEw;
			}

			/// <summary>Asking to save over a scheme: the name, the saving, the question and its tick.</summary>
			sealed class aa
			{
				public IwPaUlbohuqESfdsPnf kXLImn8ID;
				public m5r21VbjLmlv2ZS3ZKE tn;
				public GeneralWindow to;
				public GeneralWindow.TickDelegate GTWpPT1sJ;

				/// <summary>Answered No (the browser is still there): the name window again, with the name.</summary>
				public void pVQvRoxEw( EControl sender, float delta )
				{
					if( to.Parent != null )
						return;
					tn.GTWpPT1sJ.Tick -= GTWpPT1sJ;
					tn.GTWpPT1sJ.ShowFileNameWindow( tn.GTWpPT1sJ.SaveSchemeWindow_OkButton_Click, kXLImn8ID.pVQvRoxEw,
						(string)NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QwBhAHAAdABpAG8AbgBTAGEAdgBlAEMAbwBuAHQAcgBvAGwAcwA=" ) ) );
				}
			}
		}

		/// <summary>Exports the control scheme to a file of the user's documents: a new name, or one
		/// of the schemes there (asking first to save over it).</summary>
		partial class ExportFileWindow
		{
			static readonly string Folder = Environment.GetFolderPath( Environment.SpecialFolder.Personal );

			protected override string GUI
			{
				get { return "GUI/ExportFileWindow.gui"; }
			}

			protected override DefaultMenuWindow DefaultDetachWindow
			{
				get { return null; }
			}

			protected override string[] GetFiles()
			{
				return Directory.GetFiles( Folder, "*.cnt" );
			}

			protected override string DisplayName( string file )
			{
				return Path.GetFileNameWithoutExtension( file );
			}

			protected override void OnAttach()
			{
				base.OnAttach();
				window.Controls[ "Name" ].Focus();
				( (EButton)window.Controls[ "Save" ] ).Click += delegate( EButton sender )
				{
					if( window.Controls[ "Name" ].Text != "" )
						Load( Path.Combine( Folder, window.Controls[ "Name" ].Text + ".cnt" ) );
				};
			}

			protected override void Load( string file )
			{
				SaveButtonHandler save = new SaveButtonHandler();
				save.FilePath = file;
				save.Control = this;
				if( !File.Exists( file ) )
					save.OnClick( null );
				else
					window.Controls.Add( new AnimatedMessageBoxWindow( Path.GetFileNameWithoutExtension( file ) + " exists. Save over it?", "Export",
						save.OnClick, MessageBoxWindow.Attribute.Critical, "Yes", "No" ) );
			}

			protected override void OnDetach()
			{
				OptionsWindow owner = (OptionsWindow)Parent.Parent;
				base.OnDetach();
				owner.ShowWindow();
			}
		}
	}
}
