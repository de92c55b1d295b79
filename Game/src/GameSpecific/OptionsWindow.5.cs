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
				ZkiYGm5PJ( this, false );
				bEQNGjos9( LVTxEWM83( ZoNZi9fs4( jYckXQxxF( this ) ), StringCodec.DecodeBase64Text( "QgBhAGMAawBnAHIAbwB1AG4AZAA=" ) ), false );

				if( current != null )
				{
					for( int index = 0; index < sy( SelectableFiles ); index++ )
					{
						if( sx( SelectableFiles[ index ], current ) )
						{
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
				bEQNGjos9( LVTxEWM83( ZoNZi9fs4( jYckXQxxF( this ) ), StringCodec.DecodeBase64Text( "" ) ), false );

				if( LVTxEWM83( ZoNZi9fs4( window ), StringCodec.DecodeBase64Text( "UwBhAHYAZQA=" ) ) is EButton )
				{
					EButton saveButton = (EButton)LVTxEWM83( ZoNZi9fs4( window ), StringCodec.DecodeBase64Text( "UwBhAHYAZQA=" ) );
					PmyjsgqNS( saveButton, new EButton.ClickDelegate( SaveButton_Click ) );
				}
				if( LVTxEWM83( ZoNZi9fs4( window ), StringCodec.DecodeBase64Text( "UgBlAG4AYQBtAGUA" ) ) != null )
				{
					EButton renameButton = (EButton)LVTxEWM83( ZoNZi9fs4( window ), StringCodec.DecodeBase64Text( "UgBlAG4AYQBtAGUA" ) );
					PmyjsgqNS( renameButton, new EButton.ClickDelegate( RenameButton_Click ) );
				}
				if( LVTxEWM83( ZoNZi9fs4( window ), StringCodec.DecodeBase64Text( "" ) ) != null )
				{
					EButton deleteButton = (EButton)LVTxEWM83( ZoNZi9fs4( window ), StringCodec.DecodeBase64Text( "" ) );
					PmyjsgqNS( deleteButton, new EButton.ClickDelegate( DeleteButton_Click ) );
				}
				if( LVTxEWM83( ZoNZi9fs4( window ), StringCodec.DecodeBase64Text( "" ) ) is EListBox )
				{
					EListBox.SelectedIndexChangeDelegate selectedIndexChange = new EListBox.SelectedIndexChangeDelegate( ListBox_SelectedIndexChange );
					iqSo0NQTJ( (EListBox)LVTxEWM83( ZoNZi9fs4( window ), StringCodec.DecodeBase64Text( "" ) ), selectedIndexChange );
					ok5WoUJ9R( LVTxEWM83( ZoNZi9fs4( window ), StringCodec.DecodeBase64Text( "" ) ), new EControl.MouseButtonDelegate( UnselectFiles ) );
					p1k3hwVkj( selectedIndexChange, null );
				}
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			protected override void OnDetach()
			{
				bEQNGjos9( LVTxEWM83( ZoNZi9fs4( jYckXQxxF( this ) ), StringCodec.DecodeBase64Text( "QgBhAGMAawBnAHIAbwB1AG4AZAA=" ) ), true );
				if( DetachWindow != null )
				{
					DefaultMenuWindow.SkipAnimation = true;
					A3OXsw9lh( ZoNZi9fs4( jYckXQxxF( this ) ), DetachWindow );
				}
				else
				{
					bEQNGjos9( LVTxEWM83( ZoNZi9fs4( jYckXQxxF( this ) ), StringCodec.DecodeBase64Text( "" ) ), true );
					Y5rctObcs( (OptionsWindow)sz( jYckXQxxF( this ) ) );
				}
				DetachWindow = null;
				base.OnDetach();
				gibaQsj49( hEPDSgfKX() );
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			protected override void Load( int selectedIndex )
			{
				string selectableFile = SelectableFiles[ selectedIndex ];
				if( K32HKWQAh( selectableFile ) )
				{
					string fileName = (string)QtTwyQUyj( selectableFile );
					klHtxXXSY( (OptionsWindow)sz( jYckXQxxF( this ) ) );
					TtsBwNF0E( (OptionsWindow)sz( jYckXQxxF( this ) ), fileName, this );
				}
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void ShowFileNameWindow( EControl.DefaultEventDelegate okHandler, string fileName, string caption )
			{
				z nameScope = new z();
				nameScope.PmyjsgqNS = okHandler;
				nameScope.iqSo0NQTJ = caption;
				nameScope.tj = this;
				nameScope.LVTxEWM83 = (EEditBox)ta( LVTxEWM83( ZoNZi9fs4( window ), StringCodec.DecodeBase64Text( "TgBhAG0AZQBFAGQAaQB0AEIAbwB4AA==" ) ) );

				GeneralWindow messageBox = new DefaultMenuWindow.AnimatedMessageBoxWindow( StringCodec.DecodeBase64Text( "IAA=" ), (string)nameScope.iqSo0NQTJ, new EButton.ClickDelegate( nameScope.pVQvRoxEw ), (MessageBoxWindow.Attribute)22, (string)null, (string)NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "" ) ) );
				A3OXsw9lh( ZoNZi9fs4( UEoLFpC9s() ), messageBox );

				bZBMPcI7q( nameScope.LVTxEWM83, (ETextBox)ta( H3e898IRf( (EEditBox)LVTxEWM83( ZoNZi9fs4( window ), StringCodec.DecodeBase64Text( "TgBhAG0AZQBFAGQAaQB0AEIAbwB4AA==" ) ) ) ) );
				wgaSCw1xY( nameScope.LVTxEWM83, fileName != null ? fileName : "" );
				bEQNGjos9( nameScope.LVTxEWM83, true );
				nameScope.bEQNGjos9 = yFZUq7RDb( H3e898IRf( nameScope.LVTxEWM83 ) ) != null ? yFZUq7RDb( H3e898IRf( nameScope.LVTxEWM83 ) ) : XOdi6LFst( ZmOGMsfTp( hEPDSgfKX() ) );
				Vec2 textBoxSize = yFJn6E23I( H3e898IRf( nameScope.LVTxEWM83 ) );
				nameScope.ti = textBoxSize.X;
				MvhQ8M8YY( nameScope.LVTxEWM83, new EControl.DefaultEventDelegate( nameScope.irxb7XBkk ) );
				A3OXsw9lh( ZoNZi9fs4( messageBox ), nameScope.LVTxEWM83 );

				Vec2 editBoxSize = yFJn6E23I( nameScope.LVTxEWM83 );
				Vec2 freeSize = fHYCjYLw9( 0.75f, HEw77lOQr( yFJn6E23I( messageBox ), yFJn6E23I( nameScope.LVTxEWM83 ) ) );
				Vec2 messageBoxSize = yFJn6E23I( messageBox );
				tb( messageBox, new EControl.ScaleValue( (EControl.ScaleType)1, new Vec2( editBoxSize.X + freeSize.Y, messageBoxSize.Y ) ) );
				gibaQsj49( hEPDSgfKX() );
				tc( messageBox, new GeneralWindow.TickDelegate( nameScope.aaVJSsRwQ ) );
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void SaveSchemeWindow_OkButton_Click( EControl control )
			{
				m5r21VbjLmlv2ZS3ZKE saveScope = new m5r21VbjLmlv2ZS3ZKE();
				saveScope.GTWpPT1sJ = this;
				saveScope.tq = td( ConfigsDirectory, StringCodec.DecodeBase64Text( "XAA=" ), e5pqlnnQf( control ), StringCodec.DecodeBase64Text( "LgBjAG4AdAA=" ) );
				if( EiVhNlWT5( e5pqlnnQf( control ) ) )
					return;

				IwPaUlbohuqESfdsPnf nameScope = new IwPaUlbohuqESfdsPnf();
				if( !sw( N8E5QW9N5( saveScope.tq ) ) )
					te( N8E5QW9N5( saveScope.tq ) );
				EButton.ClickDelegate saveHandler = new EButton.ClickDelegate( saveScope.pVQvRoxEw );
				nameScope.pVQvRoxEw = e5pqlnnQf( control );

				if( K32HKWQAh( saveScope.tq ) )
				{
					aa overwriteScope = new aa();
					overwriteScope.kXLImn8ID = nameScope;
					overwriteScope.tn = saveScope;
					overwriteScope.to = new DefaultMenuWindow.AnimatedMessageBoxWindow( (string)b4UrV4K11( NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "TQBlAHMAcwBhAGcAZQBPAHYAZQByAHcAcgBpAHQAZQBDAG8AbgB0AHIAbwBsAHMA" ) ), nameScope.pVQvRoxEw ), (string)NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QwBhAHAAdABpAG8AbgBPAHYAZQByAHcAcgBpAHQAZQBDAG8AbgB0AHIAbwBsAHMA" ) ), saveHandler, (MessageBoxWindow.Attribute)22, (string)NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QgBUAE4AWQBlAHMA" ) ), (string)NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "" ) ) );
					A3OXsw9lh( ZoNZi9fs4( UEoLFpC9s() ), overwriteScope.to );
					overwriteScope.GTWpPT1sJ = null;
					overwriteScope.GTWpPT1sJ = new GeneralWindow.TickDelegate( overwriteScope.pVQvRoxEw );
					cidmGRICj( this, overwriteScope.GTWpPT1sJ );
				}
				else
				{
					iZNAcgbuS( saveHandler, null );
				}
				wgaSCw1xY( control, ZluzrodVB( (object)'\0' ) );
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void RenameSchemeWindow_OkButton_Click( EControl control )
			{
				string newFileName = (string)td( ConfigsDirectory, StringCodec.DecodeBase64Text( "XAA=" ), e5pqlnnQf( control ), StringCodec.DecodeBase64Text( "LgBjAG4AdAA=" ) );
				if( !tf( SelectableFiles[ SelectedIndex ], newFileName ) )
				{
					wgaSCw1xY( control, ZluzrodVB( (object)'\0' ) );
					return;
				}
				if( EiVhNlWT5( e5pqlnnQf( control ) ) )
					return;
				if( K32HKWQAh( newFileName ) )
					return;

				try
				{
					TIEvvUC3yy( SelectableFiles[ SelectedIndex ], newFileName );
				}
				catch( Exception )
				{
				}
				if( !K32HKWQAh( newFileName ) )
					return;

				wgaSCw1xY( control, ZluzrodVB( (object)'\0' ) );
				current = newFileName;
				DetachWindow = new ControlsFilesBrowser();
				tg( this );
			}

			#region Gui

			[MethodImpl( MethodImplOptions.NoInlining )]
			public override bool Exit( string action )
			{
				dmxvJH9rMS( (OptionsWindow)sz( jYckXQxxF( this ) ), new DefaultMenuWindow.ShowAnimationCallbackDelegate( sv ) );
				return true;
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void SaveButton_Click( EButton sender )
			{
				bHqvfR7mvg( (OptionsWindow)sz( jYckXQxxF( this ) ), new OptionsWindow.CallbackDelegate( ShowSaveWindow ) );
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void RenameButton_Click( EButton sender )
			{
				ShowFileNameWindow( new EControl.DefaultEventDelegate( RenameSchemeWindow_OkButton_Click ), (string)Z5M9GJkDF( SelectableFiles[ SelectedIndex ] ), (string)NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QwBhAHAAdABpAG8AbgBSAGUAbgBhAG0AZQBDAG8AbgB0AHIAbwBsAHMA" ) ) );
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void DeleteButton_Click( EButton sender )
			{
				A3OXsw9lh( ZoNZi9fs4( UEoLFpC9s() ), new DefaultMenuWindow.AnimatedMessageBoxWindow( (string)b4UrV4K11( NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "TQBlAHMAcwBhAGcAZQBEAGUAbABlAHQAZQBDAG8AbgB0AHIAbwBsAHMA" ) ), NdSvRl3NG2( this, SelectableFiles[ SelectedIndex ] ) ), (string)NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QwBhAHAAdABpAG8AbgBEAGUAbABlAHQAZQBDAG8AbgB0AHIAbwBsAHMA" ) ), new EButton.ClickDelegate( kXLImn8ID ), (MessageBoxWindow.Attribute)22, (string)NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QgBUAE4AWQBlAHMA" ) ), (string)NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "" ) ) ) );
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void ListBox_SelectedIndexChange( EListBox sender )
			{
				string[] buttonNames = new string[ 3 ];
				buttonNames[ 0 ] = StringCodec.DecodeBase64Text( "TABvAGEAZAA=" );
				buttonNames[ 1 ] = StringCodec.DecodeBase64Text( "UgBlAG4AYQBtAGUA" );
				buttonNames[ 2 ] = StringCodec.DecodeBase64Text( "" );

				foreach( string buttonName in Array.AsReadOnly( buttonNames ) )
				{
					if( !( LVTxEWM83( ZoNZi9fs4( window ), buttonName ) is EButton ) )
						continue;
					if( SelectedIndex == -1 )
						yLJvOVleX2( LVTxEWM83( ZoNZi9fs4( window ), buttonName ), false );
					else
						yLJvOVleX2( LVTxEWM83( ZoNZi9fs4( window ), buttonName ), true );
				}
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void UnselectFiles( EControl control, EMouseButtons buttons )
			{
				SelectedIndex = -1;
			}

			[MethodImpl( MethodImplOptions.NoInlining )]
			void ShowSaveWindow()
			{
				ShowFileNameWindow( new EControl.DefaultEventDelegate( SaveSchemeWindow_OkButton_Click ), (string)( SelectedIndex != -1 ? Z5M9GJkDF( SelectableFiles[ SelectedIndex ] ) : "" ), (string)NBQKrNipo( QUhlx4QYJ(), StringCodec.DecodeBase64Text( "" ), StringCodec.DecodeBase64Text( "QwBhAHAAdABpAG8AbgBTAGEAdgBlAEMAbwBuAHQAcgBvAGwAcwA=" ) ) );
			}

			#endregion
		}
	}
}
