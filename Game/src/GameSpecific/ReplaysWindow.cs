/*
 * Lists the replay files in a per-user folder and shows the selected replay's details in the
 * inherited map-launch controls: player names, colors, faction, caps-to-win value and code. A
 * ReplayInfo built from a file path supplies those details, and Load uses it to start a Playback
 * and then launch the replay's map. OnAttach saves the two settings colors and OnDetach writes
 * them back. OnAttach also wires the rename and delete buttons, which change the file on disk and
 * then replace this window with a new ReplaysWindow. The file to reselect travels to that new
 * window in the static fileToSelect. StartRecording turns a ReplayInfo into the header string
 * given to a new Recording.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using Engine;
using Engine.EntitySystem;
using Engine.UISystem;
using Engine.MathEx;
using Engine.Renderer;
using GameEntities;
using static EventSerialization.Replay;

namespace GameSpecific
{
	public partial class ReplaysWindow : MapLaunchWindow
	{
		public const string ReplaysExtension = "rpl";
		/// <summary>
		/// Built from the user's Personal folder, a decoded segment, the engine window title and
		/// another decoded segment. Because the field is static readonly, it is computed once, the
		/// first time the type is used.
		/// </summary>
		public static readonly string ReplaysDirectory = Environment.GetFolderPath( Environment.SpecialFolder.Personal ) + StringCodec.DecodeBase64Text("XABNAHkAIABHAGEAbQBlAHMAXAA=") + EngineApp.Instance.WindowTitle + StringCodec.DecodeBase64Text("XABSAGUAcABsAGEAeQBzAA==");

		/// <summary>
		/// Marker that RenameReplay writes into the edit box to tell the dialog's accept handler to
		/// stop reopening. A null character is unlikely to come from typing.
		/// </summary>
		const string DialogClosedText = "\0";

		/// <summary>
		/// Static so it outlives the window that sets it and reaches the replacement window.
		/// OnAttach reads it and then clears it.
		/// </summary>
		static string fileToSelect = null;
		/// <summary>
		/// Holds Settings.Color[0] and Settings.Color[1] between OnAttach and OnDetach, and is null
		/// outside that span.
		/// </summary>
		protected int[] keepSettingsColor;

		protected override string[] GetFiles()
		{
			// Returns null rather than an empty array when the folder is missing. Only top-level
			// files are listed.
			if( !Directory.Exists( ReplaysDirectory ) )
				return null;
			return Directory.GetFiles( ReplaysDirectory, StringCodec.DecodeBase64Text(""), SearchOption.TopDirectoryOnly );
		}
		protected override ResultWindow ResultWindow { get { return new ReplayResultWindow(); } }
		protected override string GUI { get { return StringCodec.DecodeBase64Text(""); } }
		protected override bool HideListWhenNoFileChoice { get { return false; } }

		/// <summary>
		/// Non-replay files fall back to the base name. Replays show the file name, a translated
		/// time label, and the duration as minutes, a separator and seconds.
		/// </summary>
		protected override string DisplayName( string file )
		{
			if( string.IsNullOrEmpty( file ) )
				return "";
			if( !file.EndsWith( StringCodec.DecodeBase64Text("LgByAHAAbAA=") ) )
				return base.DisplayName( file );

			// A new ReplayInfo is built from the file on every call.
			var info = new ReplayInfo( file );
			int minutes = (int)( info.TimeDuration / 60.0f );
			// Truncation example: a TimeDuration of 125.7 gives minutes (int)(125.7/60) = 2 and
			// seconds (int)(125.7-120) = 5. Because 5 < 10, the padding piece goes in before the
			// seconds.
			int seconds = (int)( info.TimeDuration - minutes * 60.0f );
			object[] parts = new object[ 8 ];
			parts[ 0 ] = Path.GetFileNameWithoutExtension( file );
			parts[ 1 ] = StringCodec.DecodeBase64Text("LAAgAA==");
			parts[ 2 ] = LanguageManager.Instance.Translate( StringCodec.DecodeBase64Text("VQBJAFMAeQBzAHQAZQBtAA=="), StringCodec.DecodeBase64Text("VABpAG0AZQA=") );
			parts[ 3 ] = StringCodec.DecodeBase64Text("OgAgAA==");
			parts[ 4 ] = minutes;
			parts[ 5 ] = StringCodec.DecodeBase64Text("OgA=");
			parts[ 6 ] = seconds < 10 ? StringCodec.DecodeBase64Text("MAA=") : "";
			parts[ 7 ] = seconds;
			return string.Concat( parts );
		}

		protected override int CapsToWinPreset { get { return 0; } }
		protected override bool ComputerVsComputerCustomizable { get { return false; } }
		/// <summary>
		/// Holds two entries, one for each player, and both are ReplaysAIDifficultyType.
		/// </summary>
		protected override ReadOnlyCollection<AIDifficultyType> DifficultyPreset { get { return Array.AsReadOnly( new AIDifficultyType[] { new ReplaysAIDifficultyType(), new ReplaysAIDifficultyType() } ); } }

		protected override void OnAttach()
		{
			// The colors are saved before base.OnAttach runs, and player 1's color is then set to
			// -1. The base setup therefore sees -1 for player 1, and OnDetach puts the saved value
			// back.
			keepSettingsColor = new int[ 2 ];
			for( int i = 0; i < 2; i++ )
			{
				keepSettingsColor[ i ] = Settings.Color[ i ];
				if( i != 0 )
					Settings.Color[ i ] = -1;
			}

			base.OnAttach();

			// With no pending file, the window opens with nothing selected.
			if( fileToSelect == null )
				SelectedIndex = -1;
			else
			{
				for( int i = 0; i < SelectableFiles.Count; i++ )
				{
					if( SelectableFiles[ i ] == fileToSelect )
					{
						// Resetting to -1 before assigning i makes the assignment a change from no
						// selection, even when i is already the current index.
						SelectedIndex = -1;
						SelectedIndex = i;
						break;
					}
				}
				// Cleared whether or not a match was found, so a stale path never carries over to
				// a later attach.
				fileToSelect = null;
			}

			if( window.Controls[ StringCodec.DecodeBase64Text("") ] != null )
				window.Controls[ StringCodec.DecodeBase64Text("") ].Visible = true;
			if( window.Controls[ StringCodec.DecodeBase64Text("") ] != null )
				window.Controls[ StringCodec.DecodeBase64Text("") ].Visible = false;
			if( window.Controls[ StringCodec.DecodeBase64Text("") ] != null )
				window.Controls[ StringCodec.DecodeBase64Text("") ].Visible = false;
			if( window.Controls[ StringCodec.DecodeBase64Text("") ] != null )
				window.Controls[ StringCodec.DecodeBase64Text("") ].Enable = false;
			if( window.Controls[ StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMABGAGEAYwB0AGkAbwBuAA==") ] != null )
				window.Controls[ StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMABGAGEAYwB0AGkAbwBuAA==") ].Visible = false;
			if( window.Controls[ StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMQBGAGEAYwB0AGkAbwBuAA==") ] != null )
				window.Controls[ StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMQBGAGEAYwB0AGkAbwBuAA==") ].Visible = false;
			if( window.Controls[ StringCodec.DecodeBase64Text("UgBlAG4AYQBtAGUA") ] != null )
				( (EButton)window.Controls[ StringCodec.DecodeBase64Text("UgBlAG4AYQBtAGUA") ] ).Click += RenameButton_Click;
			if( window.Controls[ StringCodec.DecodeBase64Text("") ] != null )
				( (EButton)window.Controls[ StringCodec.DecodeBase64Text("") ] ).Click += DeleteButton_Click;

			// Fills the combo box with the base display name of each replay's map, skipping
			// entries that are empty or lack the replay suffix. Combo positions match
			// SelectableFiles positions only when nothing is skipped, and
			// ListBox_SelectedIndexChange relies on that when it copies the index across.
			if( window.Controls[ StringCodec.DecodeBase64Text("") ] is EListBox )
			{
				EComboBox replays = (EComboBox)window.Controls[ StringCodec.DecodeBase64Text("") ];
				replays.Items.Clear();
				foreach( string file in SelectableFiles )
				{
					if( string.IsNullOrEmpty( file ) || !file.EndsWith( StringCodec.DecodeBase64Text("LgByAHAAbAA=") ) )
						continue;
					replays.Items.Add( base.DisplayName( new ReplayInfo( file ).map ) );
				}

				( (EListBox)window.Controls[ StringCodec.DecodeBase64Text("") ] ).SelectedIndexChange += ListBox_SelectedIndexChange;
				// A mouse down on this control clears the selection.
				window.Controls[ StringCodec.DecodeBase64Text("") ].MouseDown += Deselect_MouseDown;
				// Called with a null sender to apply the initial enabled and visible states for
				// the current selection.
				ListBox_SelectedIndexChange( null );
			}

			if( window.Controls[ StringCodec.DecodeBase64Text("QwBvAGQAZQA=") ] != null )
				SkirmishExtendedWindow.BindCopyToButton( window.Controls[ StringCodec.DecodeBase64Text("QwBvAGQAZQA=") ].Controls[ StringCodec.DecodeBase64Text("QwBvAHAAeQA=") ] );

			EControl exit = window.Controls[ StringCodec.DecodeBase64Text("RQB4AGkAdAA=") ];
			if( exit != null )
			{
				Rect rect = window.Controls[ StringCodec.DecodeBase64Text("TABvAGEAZAA=") ].GetScreenRectangle();
				// When the left edge of Load comes within 0.05 screen units of the right edge of
				// Exit, Exit moves left. It then sits 0.05 before Load, keeps its Y, and is
				// anchored top-left.
				if( rect.Left - 0.05f < exit.GetScreenRectangle().Right )
				{
					exit.Position = new EControl.ScaleValue( EControl.ScaleType.Parent, new Vec2( window.Controls[ StringCodec.DecodeBase64Text("TABvAGEAZAA=") ].GetScreenPosition().X - exit.GetScreenSize().X - 0.05f, exit.GetScreenPosition().Y ) );
					exit.HorizontalAlign = HorizontalAlign.Left;
					exit.VerticalAlign = VerticalAlign.Top;
				}
			}
		}

		protected override void OnDetach()
		{
			// Needs OnAttach to have run first, since keepSettingsColor is null otherwise. The
			// colors are restored before base.OnDetach.
			for( int i = 0; i < 2; i++ )
				Settings.Color[ i ] = keepSettingsColor[ i ];
			keepSettingsColor = null;
			base.OnDetach();
		}

		protected override void OnSelectionChange( string file )
		{
			try
			{
				// Any exception thrown while reading the replay or filling the controls lands in
				// the catch, which clears the selection.
				var info = new ReplayInfo( file );

				if( window.Controls[ StringCodec.DecodeBase64Text("") ] is ETextBox && window.Controls[ StringCodec.DecodeBase64Text("") ] is EComboBox && window.Controls[ StringCodec.DecodeBase64Text("") ] is EEditBox )
				{
					window.Controls[ StringCodec.DecodeBase64Text("") ].Text = StringCodec.DecodeBase64Text("MAA=");
					window.Controls[ StringCodec.DecodeBase64Text("") ].Text = info.capsToWin;
				}

				if( window.Controls[ StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMABOAGEAbQBlAA==") ] != null )
					window.Controls[ StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMABOAGEAbQBlAA==") ].Text = info.player0Name;
				if( window.Controls[ StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMQBOAGEAbQBlAA==") ] != null )
					window.Controls[ StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMQBOAGEAbQBlAA==") ].Text = info.player1Name;

				EComboBox color0 = window.Controls[ StringCodec.DecodeBase64Text("QwBvAGwAbwByAA==") + 0 + StringCodec.DecodeBase64Text("") ] as EComboBox;
				EComboBox color1 = window.Controls[ StringCodec.DecodeBase64Text("QwBvAGwAbwByAA==") + 1 + StringCodec.DecodeBase64Text("") ] as EComboBox;
				if( color0 != null && color1 != null && color0.Items.Count > 0 && color1.Items.Count > 0 )
				{
					// The first loop moves player 1's combo while Settings.Color[1] equals player
					// 0's replay color. Player 0's combo then steps until it matches, and player
					// 1's until it matches player1Color. Each loop relies on setting SelectedIndex
					// updating Settings.Color, and on the target being among the items.
					for( int i = 0; Settings.Color[ 1 ] == info.player0Color; i++ )
						color1.SelectedIndex = i;
					for( int i = 0; Settings.Color[ 0 ] != info.player0Color; i++ )
						color0.SelectedIndex = i;
					for( int i = 0; Settings.Color[ 1 ] != info.player1Color; i++ )
						color1.SelectedIndex = i;
				}

				EComboBox faction0 = window.Controls[ StringCodec.DecodeBase64Text("") + 0 + StringCodec.DecodeBase64Text("") ] as EComboBox;
				if( faction0 != null && faction0.Items.Count > 0 )
				{
					// Steps the faction combo the same way, relying on SelectedIndex changes
					// updating Faction[0].
					for( int i = 0; Faction[ 0 ] != info.player0Faction; i++ )
						faction0.SelectedIndex = i;
				}

				EControl code = window.Controls[ StringCodec.DecodeBase64Text("QwBvAGQAZQA=") ];
				if( code != null )
				{
					// An empty code hides the control. Otherwise the code is shown and, in an edit
					// box, tinted pure green through ColorValue(0, 1, 0).
					if( string.IsNullOrEmpty( info.code ) )
						code.Visible = false;
					else
					{
						code.Text = info.code;
						EEditBox codeEditBox = code as EEditBox;
						if( codeEditBox != null && codeEditBox.TextControl != null )
							codeEditBox.TextControl.ColorMultiplier = new ColorValue( 0, 1, 0 );
						code.Visible = true;
					}
				}

				// The base class receives the map name from the header, not the replay path.
				base.OnSelectionChange( info.map );
			}
			catch( Exception )
			{
				SelectedIndex = -1;
			}
		}

		protected override string GetPlayerName( int player )
		{
			try
			{
				// The control name is a decoded prefix, the player index and a decoded suffix. A
				// missing control or an exception falls back to the base name.
				EControl control = window.Controls[ StringCodec.DecodeBase64Text("QwBvAGwAbwByAA==") + player + StringCodec.DecodeBase64Text("TgBhAG0AZQA=") ];
				if( control != null )
					return control.Text;
			}
			catch( Exception )
			{
			}
			return base.GetPlayerName( player );
		}

		protected override void Load( string file )
		{
			// The playback and the launch subscription are both set up before base.Load launches
			// the header's map.
			var launched = new MapLaunchedHandler();
			new Playback( file, OnPlaybackActivity );
			// Handler keeps the exact delegate instance added to GameMap.Launched, so that same
			// instance is available to remove later.
			launched.Handler = new GameMap.LaunchedDelegate( launched.OnMapLaunched );
			GameMap.Launched += launched.Handler;
			base.Load( new ReplayInfo( file ).map );
		}

		void ShowRenameDialog( EControl.DefaultEventDelegate accept, string text )
		{
			// Clones the template edit box so the dialog gets a control of its own.
			EEditBox editBox = (EEditBox)window.Controls[ StringCodec.DecodeBase64Text("TgBhAG0AZQBFAGQAaQB0AEIAbwB4AA==") ].Clone();

			GeneralWindow dialog = new DefaultMenuWindow.AnimatedMessageBoxWindow( StringCodec.DecodeBase64Text("IAA="), LanguageManager.Instance.Translate( StringCodec.DecodeBase64Text(""), StringCodec.DecodeBase64Text("QwBhAHAAdABpAG8AbgBSAGUAcABsAGEAeQBOAGEAbQBlAA==") ), new EButton.ClickDelegate( delegate( EButton sender )
			{
				// Runs accept on the edit box. If accept leaves any text other than
				// DialogClosedText, the dialog is reopened with that text. A rejected name (empty,
				// existing, or a failed move) therefore brings the dialog back holding what was
				// typed.
				if( accept == null )
					return;
				accept( editBox );
				if( editBox.Text == DialogClosedText )
					return;

				GeneralWindow.TickDelegate reopen = null;
				// Reopening waits for the next tick through a one-shot handler that unsubscribes
				// itself before calling ShowRenameDialog again.
				reopen = delegate( EControl control, float delta )
				{
					Tick -= reopen;
					ShowRenameDialog( accept, editBox.Text );
				};
				Tick += reopen;
			} ), MessageBoxWindow.Attribute.Critical, null, LanguageManager.Instance.Translate( StringCodec.DecodeBase64Text(""), StringCodec.DecodeBase64Text("") ) );
			ScreenControlManager.Instance.Controls.Add( dialog );

			editBox.TextControl = (ETextBox)( (EEditBox)window.Controls[ StringCodec.DecodeBase64Text("TgBhAG0AZQBFAGQAaQB0AEIAbwB4AA==") ] ).TextControl.Clone();
			editBox.Text = text != null ? text : "";
			editBox.Visible = true;
			Font font = editBox.TextControl.Font != null ? editBox.TextControl.Font : EngineApp.Instance.ScreenGuiRenderer.DefaultFont;
			float maxWidth = editBox.TextControl.GetScreenSize().X;
			// Removes the last character whenever the text plus a decoded suffix measures wider
			// than the text control, so input stays within the visible width. Each change trims
			// one character.
			editBox.TextChange += delegate( EControl sender )
			{
				if( font.GetTextLength( sender.Text + StringCodec.DecodeBase64Text("XwA=") ) > maxWidth )
					sender.Text = sender.Text.Substring( 0, sender.Text.Length - 1 );
			};
			dialog.Controls.Add( editBox );

			// Width = edit box width + 0.75 × (dialog height − edit box height), and the height is
			// unchanged. Example: edit box 0.4 × 0.1 and dialog height 0.3 give a width of 0.4 +
			// 0.15 = 0.55.
			dialog.Size = new EControl.ScaleValue( EControl.ScaleType.Screen, new Vec2( editBox.GetScreenSize().X + ( 0.75f * ( dialog.GetScreenSize() - editBox.GetScreenSize() ) ).Y, dialog.GetScreenSize().Y ) );
			EngineApp.Instance.DoMouseMove();
			// Focus goes back to the edit box on every tick it lacks it.
			dialog.Tick += delegate( EControl sender, float delta )
			{
				if( !editBox.Focused )
					editBox.Focus();
			};
		}

		void RenameReplay( EControl sender )
		{
			// The target path is the replay folder, a decoded separator, the typed name and the
			// replay suffix.
			string newFile = ReplaysDirectory + StringCodec.DecodeBase64Text("XAA=") + sender.Text + StringCodec.DecodeBase64Text("LgByAHAAbAA=");
			// Keeping the same name closes the dialog without touching the file.
			if( SelectableFiles[ SelectedIndex ] == newFile )
			{
				sender.Text = DialogClosedText;
				return;
			}
			// Returning with the text unchanged makes the dialog reopen.
			if( string.IsNullOrEmpty( sender.Text ) || File.Exists( newFile ) )
				return;

			try
			{
				// Move failures are swallowed; the existence check below decides whether the
				// rename succeeded.
				File.Move( SelectableFiles[ SelectedIndex ], newFile );
			}
			catch( Exception )
			{
			}
			if( !File.Exists( newFile ) )
				return;

			// On success the dialog is closed and the renamed file is queued for reselection. This
			// window is then swapped for a new ReplaysWindow without animation, so the list is
			// rebuilt from disk.
			sender.Text = DialogClosedText;
			fileToSelect = newFile;
			DefaultMenuWindow.SkipAnimation = true;
			DetachWindow = new ReplaysWindow();
			SetShouldDetach();
		}

		public static void StartRecording( string map, int capsToWin, string player0Name, string player1Name, int player0Color, int player1Color, int player0Faction )
		{
			// The header string given to Recording is ReplayInfo.ToString.
			var info = new ReplayInfo( map, capsToWin, player0Name, player1Name, player0Color, player1Color, player0Faction );
			string header = info.ToString();
			new Recording( header, OnRecordingActivity );
		}

		void RenameButton_Click( EButton sender )
		{
			// Uses SelectedIndex directly. ListBox_SelectedIndexChange enables this button only
			// while something is selected.
			ShowRenameDialog( RenameReplay, Path.GetFileNameWithoutExtension( SelectableFiles[ SelectedIndex ] ) );
		}

		void DeleteButton_Click( EButton sender )
		{
			// Shows a confirmation box with the replay's name formatted into a translated message.
			// DeleteConfirmed runs only when the user confirms.
			ScreenControlManager.Instance.Controls.Add( new DefaultMenuWindow.AnimatedMessageBoxWindow( string.Format( LanguageManager.Instance.Translate( StringCodec.DecodeBase64Text(""), StringCodec.DecodeBase64Text("TQBlAHMAcwBhAGcAZQBEAGUAbABlAHQAZQBSAGUAcABsAGEAeQA=") ), Path.GetFileNameWithoutExtension( SelectableFiles[ SelectedIndex ] ) ), LanguageManager.Instance.Translate( StringCodec.DecodeBase64Text(""), StringCodec.DecodeBase64Text("QwBhAHAAdABpAG8AbgBEAGUAbABlAHQAZQBSAGUAcABsAGEAeQA=") ), new EButton.ClickDelegate( DeleteConfirmed ), MessageBoxWindow.Attribute.Critical, LanguageManager.Instance.Translate( StringCodec.DecodeBase64Text(""), StringCodec.DecodeBase64Text("QgBUAE4AWQBlAHMA") ), LanguageManager.Instance.Translate( StringCodec.DecodeBase64Text(""), StringCodec.DecodeBase64Text("") ) ) );
		}

		void ListBox_SelectedIndexChange( EListBox sender )
		{
			// Buttons in this list are enabled, and other controls shown, only while a replay is
			// selected. Nothing is null-checked, so every name must resolve to a control.
			string[] names = new string[ 12 ];
			names[ 0 ] = StringCodec.DecodeBase64Text("TABvAGEAZAA=");
			names[ 1 ] = StringCodec.DecodeBase64Text("UgBlAG4AYQBtAGUA");
			names[ 2 ] = StringCodec.DecodeBase64Text("");
			names[ 3 ] = StringCodec.DecodeBase64Text("TQBpAG4AaQBNAGEAcABCAG8AcgBkAGUAcgA=");
			names[ 4 ] = StringCodec.DecodeBase64Text("TQBpAG4AaQBNAGEAcAA=");
			names[ 5 ] = StringCodec.DecodeBase64Text("TQBhAHAA");
			names[ 6 ] = StringCodec.DecodeBase64Text("");
			names[ 7 ] = StringCodec.DecodeBase64Text("");
			names[ 8 ] = StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMABOAGEAbQBlAA==");
			names[ 9 ] = StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMABDAG8AbABvAHIA");
			names[ 10 ] = StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMQBOAGEAbQBlAA==");
			names[ 11 ] = StringCodec.DecodeBase64Text("UABsAGEAeQBlAHIAMQBDAG8AbABvAHIA");

			foreach( string name in names )
			{
				EControl control = window.Controls[ name ];
				if( control is EButton )
					control.Enable = SelectedIndex != -1;
				else
					control.Visible = SelectedIndex != -1;
			}

			window.Controls[ StringCodec.DecodeBase64Text("") ].Visible = false;
			window.Controls[ StringCodec.DecodeBase64Text("") ].Visible = false;
			window.Controls[ StringCodec.DecodeBase64Text("") ].Visible = false;
			window.Controls[ StringCodec.DecodeBase64Text("") ].Visible = false;
			window.Controls[ StringCodec.DecodeBase64Text("") ].Enable = false;

			if( SelectedIndex == -1 )
				window.Controls[ StringCodec.DecodeBase64Text("QwBvAGQAZQA=") ].Visible = false;

			( (EComboBox)window.Controls[ StringCodec.DecodeBase64Text("") ] ).SelectedIndex = ( (EListBox)window.Controls[ StringCodec.DecodeBase64Text("") ] ).SelectedIndex;
		}

		void Deselect_MouseDown( EControl sender, EMouseButtons button )
		{
			SelectedIndex = -1;
		}

		void DeleteConfirmed( EButton sender )
		{
			try
			{
				// If the delete throws, the method returns and the window stays as it is.
				File.Delete( SelectableFiles[ SelectedIndex ] );
			}
			catch( Exception )
			{
				return;
			}

			// Picks the neighbour to reselect. With 5 files and index 2 selected, newIndex is 3,
			// the next file. With index 4, the last one, Math.Min gives 4 and the decrement makes
			// it 3. With a single file nothing is queued.
			int newIndex = Math.Min( SelectedIndex + 1, SelectableFiles.Count - 1 );
			if( SelectedIndex == SelectableFiles.Count - 1 )
				newIndex--;
			if( SelectableFiles.Count > 1 )
				fileToSelect = SelectableFiles[ newIndex ];

			DefaultMenuWindow.SkipAnimation = true;
			DetachWindow = new ReplaysWindow();
			SetShouldDetach();
		}

		private partial class ReplayInfo
		{
			public readonly string capsToWin;
			public readonly string code;
			public readonly string map;
			public readonly int player0Color;
			public readonly int player0Faction;
			public readonly string player0Name;
			public readonly int player1Color;
			public readonly string player1Name;
			public readonly float TimeDuration;

			public override string ToString()
			{
				// Lays the fields out in the header order, each followed by the same decoded
				// separator: map, capsToWin, the two names, the two colors, the faction and the
				// code.
				object[] parts = new object[ 16 ];
				parts[ 0 ] = map;
				parts[ 1 ] = StringCodec.DecodeBase64Text("DQAKAA==");
				parts[ 2 ] = capsToWin;
				parts[ 3 ] = StringCodec.DecodeBase64Text("DQAKAA==");
				parts[ 4 ] = player0Name;
				parts[ 5 ] = StringCodec.DecodeBase64Text("DQAKAA==");
				parts[ 6 ] = player1Name;
				parts[ 7 ] = StringCodec.DecodeBase64Text("DQAKAA==");
				parts[ 8 ] = player0Color;
				parts[ 9 ] = StringCodec.DecodeBase64Text("DQAKAA==");
				parts[ 10 ] = player1Color;
				parts[ 11 ] = StringCodec.DecodeBase64Text("DQAKAA==");
				parts[ 12 ] = player0Faction;
				parts[ 13 ] = StringCodec.DecodeBase64Text("DQAKAA==");
				parts[ 14 ] = code;
				parts[ 15 ] = StringCodec.DecodeBase64Text("DQAKAA==");
				return string.Concat( parts );
			}
		}

		private sealed partial class MapLaunchedHandler
		{
			/// <summary>
			/// Set by Load to the delegate that Load subscribes to GameMap.Launched.
			/// </summary>
			public GameMap.LaunchedDelegate Handler;
		}

		/// <summary>
		/// Has no members of its own; it gives both difficulty preset entries a distinct type.
		/// </summary>
		private class ReplaysAIDifficultyType : AIDifficultyType
		{
		}
	}
}
