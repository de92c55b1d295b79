/*
 * A file browser inside the options window for loading, saving, renaming and deleting
 * control-scheme files. OnAttach hides a sibling control of the parent, restores the selection
 * named by current, and wires the button and list-box handlers. Saving and renaming share
 * ShowFileNameWindow, whose OK handler builds a path under ConfigsDirectory. Save confirms before
 * overwriting an existing file. A successful rename sets current and DetachWindow, and OnDetach
 * then attaches a fresh browser in place of this one. Without a DetachWindow, detaching restores
 * the hidden controls and shows the options window again.
 */
using System;
using System.Runtime.CompilerServices;
using Engine;
using Engine.FileSystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.UISystem;
using GameEntities;

namespace GameSpecific
{
	public partial class OptionsWindow : DefaultMenuWindow
	{
		partial class ControlsFilesBrowser : FileBrowsingWindow
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			protected override void OnAttach()
			{
				DefaultMenuWindow.SkipAnimation = true;
				base.OnAttach();
				SetDisabled( this, false );
				SetVisible( GetControl( GetControls( GetParent( this ) ), StringCodec.DecodeBase64Text( "QgBhAGMAawBnAHIAbwB1AG4AZAA=" ) ), false );

				// current holds a file path to reselect when the browser is attached.
				// RenameSchemeWindow_OkButton_Click sets it before recreating the browser. It is
				// cleared here, so it affects only the next attach, and it stays cleared even if
				// no file matches.
				if( current != null )
				{
					for( int index = 0; index < GetCount( SelectableFiles ); index++ )
					{
						if( IsSameFile( SelectableFiles[ index ], current ) )
						{
							// Resetting to -1 first makes the following assignment a change even
							// when the list already sits at index.
							SelectedIndex = -1;
							SelectedIndex = index;
							break;
						}
					}
					current = null;
				}
				else
				{
					SelectedIndex = -1;
				}
				SetVisible( GetControl( GetControls( GetParent( this ) ), StringCodec.DecodeBase64Text( "" ) ), false );

				if( GetControl( GetControls( window ), StringCodec.DecodeBase64Text( "UwBhAHYAZQA=" ) ) is EButton )
				{
					EButton saveButton = (EButton)GetControl( GetControls( window ), StringCodec.DecodeBase64Text( "UwBhAHYAZQA=" ) );
					AddClick( saveButton, new EButton.ClickDelegate( SaveButton_Click ) );
				}
				if( GetControl( GetControls( window ), StringCodec.DecodeBase64Text( "UgBlAG4AYQBtAGUA" ) ) != null )
				{
					EButton renameButton = (EButton)GetControl( GetControls( window ), StringCodec.DecodeBase64Text( "UgBlAG4AYQBtAGUA" ) );
					AddClick( renameButton, new EButton.ClickDelegate( RenameButton_Click ) );
				}
				if( GetControl( GetControls( window ), StringCodec.DecodeBase64Text( "" ) ) != null )
				{
					EButton deleteButton = (EButton)GetControl( GetControls( window ), StringCodec.DecodeBase64Text( "" ) );
					AddClick( deleteButton, new EButton.ClickDelegate( DeleteButton_Click ) );
				}
				// Selection changes update the enabled state of the file buttons, and a mouse-down
				// on the list clears the selection. Calling the handler once with a null sender
				// sets the initial button state; the handler never reads its sender.
				if( GetControl( GetControls( window ), StringCodec.DecodeBase64Text( "" ) ) is EListBox )
				{
					EListBox.SelectedIndexChangeDelegate selectedIndexChange = new EListBox.SelectedIndexChangeDelegate( ListBox_SelectedIndexChange );
					AddSelectedIndexChange( (EListBox)GetControl( GetControls( window ), StringCodec.DecodeBase64Text( "" ) ), selectedIndexChange );
					AddMouseDown( GetControl( GetControls( window ), StringCodec.DecodeBase64Text( "" ) ), new EControl.MouseButtonDelegate( UnselectFiles ) );
					CallSelectedIndexChange( selectedIndexChange, null );
				}
			}

			/// <summary>
			/// Undoes OnAttach by making the hidden sibling visible again. A non-null DetachWindow
			/// is attached to the same parent with animation skipped, so that window replaces this
			/// browser. Otherwise the options window is shown. DetachWindow is cleared before
			/// base.OnDetach so a later detach cannot reuse it.
			/// </summary>
			[MethodImpl( MethodImplOptions.NoInlining )]
			protected override void OnDetach()
			{
				SetVisible( GetControl( GetControls( GetParent( this ) ), StringCodec.DecodeBase64Text( "QgBhAGMAawBnAHIAbwB1AG4AZAA=" ) ), true );
				if( DetachWindow != null )
				{
					DefaultMenuWindow.SkipAnimation = true;
					AddControl( GetControls( GetParent( this ) ), DetachWindow );
				}
				else
				{
					SetVisible( GetControl( GetControls( GetParent( this ) ), StringCodec.DecodeBase64Text( "" ) ), true );
					ShowOptionsWindow( (OptionsWindow)GetParent( GetParent( this ) ) );
				}
				DetachWindow = null;
				base.OnDetach();
				MoveMouse( GetEngineApp() );
			}

			/// <summary>
			/// Does nothing if the selected file no longer exists. Key capture is stopped before
			/// the scheme is loaded, so no KeyButton keeps capturing while bindings are replaced.
			/// Passing this as the browser lets SchemeLoader.Load detach the browser once the
			/// options animation finishes.
			/// </summary>
			[MethodImpl( MethodImplOptions.NoInlining )]
			protected override void Load( int selectedIndex )
			{
				string selectableFile = SelectableFiles[ selectedIndex ];
				if( FileExists( selectableFile ) )
				{
					string fileName = (string)GetFullPath( selectableFile );
					StopKeyCapture( (OptionsWindow)GetParent( GetParent( this ) ) );
					LoadScheme( (OptionsWindow)GetParent( GetParent( this ) ), fileName, this );
				}
			}

			/// <summary>
			/// Builds a name prompt as an animated message box. It holds a clone of the template
			/// edit box, and NameWindowScope carries okHandler to the box's OK button. The text
			/// control is cloned and assigned separately. The font falls back to the renderer's
			/// default when the text control has none, and maxWidth is the text box's screen width.
			/// </summary>
			[MethodImpl( MethodImplOptions.NoInlining )]
			void ShowFileNameWindow( EControl.DefaultEventDelegate okHandler, string fileName, string caption )
			{
				NameWindowScope nameScope = new NameWindowScope();
				nameScope.okHandler = okHandler;
				nameScope.caption = caption;
				nameScope.browser = this;
				nameScope.editBox = (EEditBox)CloneControl( GetControl( GetControls( window ), StringCodec.DecodeBase64Text( "TgBhAG0AZQBFAGQAaQB0AEIAbwB4AA==" ) ) );

				GeneralWindow messageBox = new DefaultMenuWindow.AnimatedMessageBoxWindow( StringCodec.DecodeBase64Text( "IAA=" ), (string)nameScope.caption, new EButton.ClickDelegate( nameScope.OkButton_Click ), (MessageBoxWindow.Attribute)22, null, (string)Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "" ) ) );
				AddControl( GetControls( GetScreenControlManager() ), messageBox );

				SetTextControl( nameScope.editBox, (ETextBox)CloneControl( GetTextControl( (EEditBox)GetControl( GetControls( window ), StringCodec.DecodeBase64Text( "TgBhAG0AZQBFAGQAaQB0AEIAbwB4AA==" ) ) ) ) );
				SetText( nameScope.editBox, fileName != null ? fileName : "" );
				SetVisible( nameScope.editBox, true );
				nameScope.font = GetFont( GetTextControl( nameScope.editBox ) ) != null ? GetFont( GetTextControl( nameScope.editBox ) ) : GetDefaultFont( GetScreenGuiRenderer( GetEngineApp() ) );
				Vec2 textBoxSize = ScreenSizeOf( GetTextControl( nameScope.editBox ) );
				nameScope.maxWidth = textBoxSize.X;
				AddTextChange( nameScope.editBox, new EControl.DefaultEventDelegate( nameScope.EditBox_TextChange ) );
				AddControl( GetControls( messageBox ), nameScope.editBox );

				Vec2 editBoxSize = ScreenSizeOf( nameScope.editBox );
				// Width becomes the edit box width plus 0.75 of the vertical free space; the
				// height stays unchanged. Example: box 0.5×0.3 and edit box 0.4×0.05 give freeSize
				// (0.075, 0.1875), so the new size is 0.5875×0.3.
				Vec2 freeSize = Multiply( 0.75f, Subtract( ScreenSizeOf( messageBox ), ScreenSizeOf( nameScope.editBox ) ) );
				Vec2 messageBoxSize = ScreenSizeOf( messageBox );
				SetSize( messageBox, new EControl.ScaleValue( EControl.ScaleType.Screen, new Vec2( editBoxSize.X + freeSize.Y, messageBoxSize.Y ) ) );
				MoveMouse( GetEngineApp() );
				AddTick( messageBox, new GeneralWindow.TickDelegate( nameScope.OnTick ) );
			}

			/// <summary>
			/// The target path is ConfigsDirectory, a separator, the typed name and a fixed
			/// extension. An empty name returns with the text left in place. A missing directory is
			/// created first. An existing file triggers a confirmation box whose yes button runs
			/// saveScope.Save; a new name saves at once by invoking the same handler with null. The
			/// edit box text is reset afterwards in both cases.
			/// </summary>
			[MethodImpl( MethodImplOptions.NoInlining )]
			void SaveSchemeWindow_OkButton_Click( EControl control )
			{
				SaveScope saveScope = new SaveScope();
				saveScope.browser = this;
				saveScope.file = ConcatPath( ConfigsDirectory, StringCodec.DecodeBase64Text( "XAA=" ), GetText( control ), StringCodec.DecodeBase64Text( "LgBjAG4AdAA=" ) );
				if( IsNullOrEmpty( GetText( control ) ) )
					return;

				NameScope nameScope = new NameScope();
				if( !DirectoryExists( GetDirectoryName( saveScope.file ) ) )
					CreateDirectory( GetDirectoryName( saveScope.file ) );
				EButton.ClickDelegate saveHandler = new EButton.ClickDelegate( saveScope.Save );
				nameScope.name = GetText( control );

				if( FileExists( saveScope.file ) )
				{
					OverwriteScope overwriteScope = new OverwriteScope();
					overwriteScope.nameScope = nameScope;
					overwriteScope.saveScope = saveScope;
					overwriteScope.messageBox = new DefaultMenuWindow.AnimatedMessageBoxWindow( (string)Format( Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "TQBlAHMAcwBhAGcAZQBPAHYAZQByAHcAcgBpAHQAZQBDAG8AbgB0AHIAbwBsAHMA" ) ), nameScope.name ), (string)Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QwBhAHAAdABpAG8AbgBPAHYAZQByAHcAcgBpAHQAZQBDAG8AbgB0AHIAbwBsAHMA" ) ), saveHandler, (MessageBoxWindow.Attribute)22, (string)Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QgBUAE4AWQBlAHMA" ) ), (string)Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "" ) ) );
					AddControl( GetControls( GetScreenControlManager() ), overwriteScope.messageBox );
					overwriteScope.tickHandler = null;
					overwriteScope.tickHandler = new GeneralWindow.TickDelegate( overwriteScope.OnTick );
					AddTick( this, overwriteScope.tickHandler );
				}
				else
				{
					CallClick( saveHandler, null );
				}
				SetText( control, AsString( '\0' ) );
			}

			/// <summary>
			/// Renaming to the current path only resets the text. An empty name, or a target that
			/// already exists, returns without any change. Exceptions from MoveFile are swallowed,
			/// and success is judged only by whether the new file exists afterwards. On success,
			/// current and DetachWindow are set and the browser detaches, so OnDetach attaches a
			/// new browser that reselects the renamed file.
			/// </summary>
			[MethodImpl( MethodImplOptions.NoInlining )]
			void RenameSchemeWindow_OkButton_Click( EControl control )
			{
				string newFileName = (string)ConcatPath( ConfigsDirectory, StringCodec.DecodeBase64Text( "XAA=" ), GetText( control ), StringCodec.DecodeBase64Text( "LgBjAG4AdAA=" ) );
				if( !Differ( SelectableFiles[ SelectedIndex ], newFileName ) )
				{
					SetText( control, AsString( '\0' ) );
					return;
				}
				if( IsNullOrEmpty( GetText( control ) ) )
					return;
				if( FileExists( newFileName ) )
					return;

				try
				{
					MoveFile( SelectableFiles[ SelectedIndex ], newFileName );
				}
				catch( Exception )
				{
				}
				if( !FileExists( newFileName ) )
					return;

				SetText( control, AsString( '\0' ) );
				current = newFileName;
				DetachWindow = new ControlsFilesBrowser();
				Detach( this );
			}

			#region Gui

			/// <summary>
			/// Plays the options window's show animation with OnExitAnimationFinished as its
			/// callback, and always returns true.
			/// </summary>
			[MethodImpl( MethodImplOptions.NoInlining )]
			public override bool Exit( string action )
			{
				ShowOptionsAnimation( (OptionsWindow)GetParent( GetParent( this ) ), new DefaultMenuWindow.ShowAnimationCallbackDelegate( OnExitAnimationFinished ) );
				return true;
			}

			/// <summary>
			/// Applies pending control-scheme edits through UpdateControlSchemeThen before the name
			/// prompt opens, so the file saved reflects them.
			/// </summary>
			[MethodImpl( MethodImplOptions.NoInlining )]
			void SaveButton_Click( EButton sender )
			{
				UpdateControlSchemeThen( (OptionsWindow)GetParent( GetParent( this ) ), new OptionsWindow.CallbackDelegate( ShowSaveWindow ) );
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void RenameButton_Click( EButton sender )
			{
				// Pre-fills the prompt with the selected file's name without its extension.
				// SelectedIndex must be valid; ListBox_SelectedIndexChange disables this button
				// while nothing is selected.
				ShowFileNameWindow( new EControl.DefaultEventDelegate( RenameSchemeWindow_OkButton_Click ), GetFileNameWithoutExtension( SelectableFiles[ SelectedIndex ] ), (string)Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QwBhAHAAdABpAG8AbgBSAGUAbgBhAG0AZQBDAG8AbgB0AHIAbwBsAHMA" ) ) );
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void DeleteButton_Click( EButton sender )
			{
				// Deletion only goes through the confirmation box, whose yes button calls
				// DeleteConfirmed. The message shows the selected file's display name.
				AddControl( GetControls( GetScreenControlManager() ), new DefaultMenuWindow.AnimatedMessageBoxWindow( (string)Format( Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "TQBlAHMAcwBhAGcAZQBEAGUAbABlAHQAZQBDAG8AbgB0AHIAbwBsAHMA" ) ), GetDisplayName( this, SelectableFiles[ SelectedIndex ] ) ), (string)Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QwBhAHAAdABpAG8AbgBEAGUAbABlAHQAZQBDAG8AbgB0AHIAbwBsAHMA" ) ), new EButton.ClickDelegate( DeleteConfirmed ), (MessageBoxWindow.Attribute)22, (string)Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QgBUAE4AWQBlAHMA" ) ), (string)Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "" ) ) ) );
			}

			/// <summary>
			/// Enables the three file buttons when a file is selected and disables them at -1. A
			/// name whose control is missing, or is not an EButton, is skipped.
			/// </summary>
			[MethodImpl( MethodImplOptions.NoInlining )]
			void ListBox_SelectedIndexChange( EListBox sender )
			{
				string[] buttonNames = new string[ 3 ];
				buttonNames[ 0 ] = StringCodec.DecodeBase64Text( "TABvAGEAZAA=" );
				buttonNames[ 1 ] = StringCodec.DecodeBase64Text( "UgBlAG4AYQBtAGUA" );
				buttonNames[ 2 ] = StringCodec.DecodeBase64Text( "" );

				foreach( string buttonName in Array.AsReadOnly( buttonNames ) )
				{
					if( !( GetControl( GetControls( window ), buttonName ) is EButton ) )
						continue;
					if( SelectedIndex == -1 )
						SetEnable( GetControl( GetControls( window ), buttonName ), false );
					else
						SetEnable( GetControl( GetControls( window ), buttonName ), true );
				}
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void UnselectFiles( EControl control, EMouseButtons buttons )
			{
				SelectedIndex = -1;
			}

			/// <summary>
			/// Pre-fills the prompt with the selected file's name when there is one, and with
			/// nothing otherwise.
			/// </summary>
			[MethodImpl( MethodImplOptions.NoInlining )]
			void ShowSaveWindow()
			{
				ShowFileNameWindow( new EControl.DefaultEventDelegate( SaveSchemeWindow_OkButton_Click ), SelectedIndex != -1 ? GetFileNameWithoutExtension( SelectableFiles[ SelectedIndex ] ) : "", (string)Translate( GetLanguageManager(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QwBhAHAAdABpAG8AbgBTAGEAdgBlAEMAbwBuAHQAcgBvAGwAcwA=" ) ) );
			}

			#endregion
		}
	}
}
