using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using Engine.SoundSystem;
using Engine.UISystem;
using EventSerialization;
using GameEntities;
using GameSpecific;
using Xunit;

namespace Game.Tests
{
	/// <summary>The options, replays and credits windows. The program keeps replays and control
	/// schemes by the user's documents; the tests' host has a documents folder of its own
	/// (test.runsettings), whose folder is emptied before each test.</summary>
	public class OptionsTests : IDisposable
	{
		const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
		static readonly Type browser = typeof( OptionsWindow ).GetNestedType( "ControlsFilesBrowser", Hidden );
		static string played;

		public OptionsTests()
		{
			if( Home == "/tmp/Game.Tests/home" && Directory.Exists( "/tmp/Game.Tests" ) )
				Directory.Delete( "/tmp/Game.Tests", true );
			Directory.CreateDirectory( Home );
		}

		public void Dispose()
		{
			Input.SetBindings( "Forward", typeof( FreeCameraTypeHandler ), Array.AsReadOnly( new Input.Event[] { new Input.Event( typeof( EKeys ), (int)EKeys.W ) } ) );
			SoundWorldExtended.ChannelGroups[ 0 ].ChannelGroup.Volume = 1;
		}

		static EControl Screen( string path )
		{
			return ScreenControlManager.Instance.Controls[ path ];
		}

		static object Call( object target, string method, params object[] arguments )
		{
			return target.GetType().GetMethod( method, Hidden ).Invoke( target, arguments );
		}

		static EEditBox Name( string text )
		{
			EEditBox name = new EEditBox();
			name.Text = text;
			return name;
		}

		static string Home
		{
			get { return Environment.GetFolderPath( Environment.SpecialFolder.Personal ); }
		}

		/// <summary>The scheme file that the browser saved under the name. It builds its paths with Windows
		/// separators: under Mono the file stands beside the documents folder, not in its folder.</summary>
		static string Saved( string name )
		{
			string[] files = Directory.GetFiles( Path.GetDirectoryName( Home ), "*" + name + ".cnt", SearchOption.AllDirectories );
			return files.Length == 1 ? files[ 0 ] : null;
		}

		/// <summary>A scheme in the browser's folder, where it lists them.</summary>
		static void Listed( string name )
		{
			string folder = (string)browser.GetField( "ConfigsDirectory", Hidden ).GetValue( null );
			Directory.CreateDirectory( folder );
			File.WriteAllText( Path.Combine( folder, name + ".cnt" ), "" );
		}

		/// <summary>A scheme browser with the list its GUI (a blank hidden string) would hold, on the scheme.</summary>
		static object Browser( string name )
		{
			object schemes = Activator.CreateInstance( browser, true );
			ReadOnlyCollection<string> files = (ReadOnlyCollection<string>)typeof( FileBrowsingWindow ).GetField( "SelectableFiles", Hidden ).GetValue( schemes );
			EListBox list = new EListBox();
			foreach( string file in files )
				list.Items.Add( file );
			list.SelectedIndex = new System.Collections.Generic.List<string>( files ).FindIndex( file => Path.GetFileNameWithoutExtension( file ) == name );
			typeof( FileBrowsingWindow ).GetField( "listBox", Hidden ).SetValue( schemes, list );
			return schemes;
		}

		/// <summary>Gives the key button the input (a key, a mouse button), as a player does: the mouse over it, a click, the input.</summary>
		static void Bind( string button, string input )
		{
			Engine.MathEx.Rect rect = Screen( button ).GetScreenRectangle();
			MenuTests.Input( string.Format( System.Globalization.CultureInfo.InvariantCulture, "mouse {0} {1}\nclick {2}\n{3}\n",
				( rect.Left + rect.Right ) / 2, ( rect.Top + rect.Bottom ) / 2, button, input ) );
		}

		[Fact]
		public void AKeyChangedInTheOptionsIsSavedAsASchemeThatLoadsBackAndIsExported()
		{
			MenuTests.Start();
			MenuTests.Input( "tick 1\nclick MainMenuWindow/MainMenu/Options\ntick 1\nclick OptionsWindow/Options//Volume0/Choice\nclick OptionsWindow/Options//KeyBindings\ntick 1\n" );
			Assert.Equal( 0, SoundWorldExtended.ChannelGroups[ 0 ].ChannelGroup.Volume );
			MenuTests.Input( "click OptionsWindow/Options/Tabs/" + Screen( "OptionsWindow/Options/Tabs" ).Controls[ 1 ].Name + "\ntick 0.1\n" );
			Bind( "OptionsWindow/Options/1/Forward0", "key Up" );
			Assert.Equal( "Up", Screen( "OptionsWindow/Options/1/Forward0" ).Text );
			Assert.Equal( new string[] { "Up" }, Input.GetBindings( "Forward", typeof( FreeCameraTypeHandler ) ) );

			// Saved as the name window's OK does: the browser's GUI is a blank hidden string.
			EEditBox name = Name( "Mine" );
			Call( Activator.CreateInstance( browser, true ), "SaveSchemeWindow_OkButton_Click", name );
			Assert.Equal( "\0", name.Text );
			string mine = Saved( "Mine" );
			Assert.Contains( "Game.FreeCameraTypeHandler|Forward||Up\n", File.ReadAllText( mine ) );

			// A name taken: saved once the player says Yes.
			File.WriteAllText( mine, "" );
			Call( Activator.CreateInstance( browser, true ), "SaveSchemeWindow_OkButton_Click", Name( "Mine" ) );
			Assert.Equal( "", File.ReadAllText( mine ) );
			MenuTests.Input( "click AnimatedMessageBoxWindow/Yes\ntick 0.1\n" );
			Assert.Contains( "Game.FreeCameraTypeHandler|Forward||Up\n", File.ReadAllText( mine ) );

			// Loaded as the browser's Load does (the scheme becomes the options' one).
			Bind( "OptionsWindow/Options/1/Forward0", "key W" );
			OptionsWindow.ControlScheme = File.ReadAllText( mine );
			Assert.Equal( new string[] { "Up" }, Input.GetBindings( "Forward", typeof( FreeCameraTypeHandler ) ) );

			// Renamed: no name or a name taken keeps the name window open.
			Listed( "Listed" );
			foreach( string refused in new string[] { "", "Mine" } )
			{
				name = Name( refused );
				Call( Browser( "Listed" ), "RenameSchemeWindow_OkButton_Click", name );
				Assert.Equal( refused, name.Text );
			}
			Call( Browser( "Listed" ), "RenameSchemeWindow_OkButton_Click", Name( "Theirs" ) );
			Assert.NotNull( Saved( "Theirs" ) );
			Assert.Null( Saved( "Listed" ) );

			// Deleted once the player says Yes.
			Listed( "Listed" );
			Call( Browser( "Listed" ), "DeleteButton_Click", (EButton)null );
			Assert.NotNull( Saved( "Listed" ) );
			MenuTests.Input( "click AnimatedMessageBoxWindow/Yes\ntick 0.1\n" );
			Assert.Null( Saved( "Listed" ) );

			// Exported to the documents.
			MenuTests.Input( "key Escape\ntick 1\nclick MainMenuWindow/MainMenu/Options\ntick 1\nclick OptionsWindow/Options//Export\ntick 1\ntext exported\n" +
				"click OptionsWindow/Options/ExportFileWindow/Export/Save\ntick 1\n" );
			Assert.Contains( "Game.FreeCameraTypeHandler|Forward||Up\n",
				File.ReadAllText( Path.Combine( Home, "exported.cnt" ) ) );
			Assert.Null( Screen( "OptionsWindow/Options/ExportFileWindow" ) );
		}

		/// <summary>The options' key bindings page of the free camera.</summary>
		static void ShowCameraKeys()
		{
			MenuTests.Start();
			MenuTests.Input( "tick 1\nclick MainMenuWindow/MainMenu/Options\ntick 1\nclick OptionsWindow/Options//KeyBindings\ntick 1\n" +
				"click OptionsWindow/Options/Tabs/ControlConfigurationPage1\ntick 0.1\n" );
		}

		[Fact]
		public void EscapeEndsAKeyCaptureAndGoesNoFurther()
		{
			ShowCameraKeys();
			Bind( "OptionsWindow/Options/1/Forward0", "key Escape" );
			MenuTests.Input( "tick 1\n" );
			Assert.Equal( "W", Screen( "OptionsWindow/Options/1/Forward0" ).Text );
			Assert.Equal( new string[] { "W" }, Input.GetBindings( "Forward", typeof( FreeCameraTypeHandler ) ) );
		}

		[Fact]
		public void AKeyButtonTakesTheRightMouseButton()
		{
			ShowCameraKeys();
			Bind( "OptionsWindow/Options/1/Forward0", "mousedown Right\nmouseup Right" );
			Assert.Equal( "RightButton", Screen( "OptionsWindow/Options/1/Forward0" ).Text );
			Assert.Equal( new string[] { "RightButton" }, Input.GetBindings( "Forward", typeof( FreeCameraTypeHandler ) ) );
		}

		static void Played( EventSerializer.IncomingPacket packet )
		{
			packet.Read( ref played );
		}

		[Fact]
		public void ALaunchIsRecordedInTheReplaysAndItsReplayPlaysThePacketsBack()
		{
			MenuTests.Start();
			MenuTests.LaunchableArena();
			played = null;
			ScreenControlManager.Instance.Controls.Add( new SkirmishWindow() );
			MenuTests.Input( "tick 1\nkey Return\ntick 2\n" );
			EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket( Played );
			packet.Write( "hello" );
			packet.Send();
			MenuTests.Input( "click MessageBoxWindow/OK\ntick 4\n" );
			string replay = Assert.Single( Directory.GetFiles( ReplaysWindow.ReplaysDirectory ) );
			Assert.Matches( @"^Arena \d{4}-\d\d-\d\d \d\d-\d\d-\d\d\.rpl$", Path.GetFileName( replay ) );
			object header = Activator.CreateInstance( typeof( ReplaysWindow ).GetNestedType( "ReplayInfo", Hidden ), replay );
			Assert.Equal( "Maps/Arena/Arena.map", header.GetType().GetField( "map" ).GetValue( header ) );

			// Loaded as the replays window's Load does (its GUI and its files' pattern are blank hidden
			// strings): played back on the map launched again, which the replay's end leaves. That launch
			// is recorded too; its name, taken, gets a number.
			for( int second = 0; second < 30; second++ )
			{
				string taken = Path.Combine( ReplaysWindow.ReplaysDirectory, "Arena" + DateTime.Now.AddSeconds( second ).ToString( " yyyy-MM-dd HH-mm-ss" ) + ".rpl" );
				if( !File.Exists( taken ) )
					File.WriteAllText( taken, "" );
			}
			new Replay.Playback( replay, null );
			ScreenControlManager.Instance.Controls.Add( new SkirmishWindow() );
			MenuTests.Input( "tick 1\nkey Return\ntick 8\n" );
			Assert.Equal( "hello", played );
			Assert.Null( GameMap.Instance );
			Assert.Single( Directory.GetFiles( ReplaysWindow.ReplaysDirectory, "Arena * 2.rpl" ) );
		}

		[Fact]
		public void TheCreditsScrollTheNamesOfTheCreditsFile()
		{
			MenuTests.Start();
			Assert.Contains( "\"The project's contributors\"", MenuTests.Input( "tick 1\nclick MainMenuWindow/MainMenu/Credits\ntick 1\nscreen\n" ) );
			EControl names = Screen( "CreditsWindow/Credits/WindowPrototype" );
			float top = names.GetScreenPosition().Y;
			MenuTests.Input( "tick 2\n" );
			Assert.True( names.GetScreenPosition().Y < top );

			// A credits file of titles only: they scroll too.
			RamArchive.RamArchive.Write( "GUI/Credits.txt", "Game\n\nThis port\n" );
			try
			{
				Assert.Contains( "\"This port\"", MenuTests.Input( "key Escape\ntick 1\nclick MainMenuWindow/MainMenu/Credits\ntick 1\nscreen\n" ) );
				names = Screen( "CreditsWindow/Credits/WindowPrototype" );
				top = names.GetScreenPosition().Y;
				MenuTests.Input( "tick 2\n" );
				Assert.True( names.GetScreenPosition().Y < top );
			}
			finally
			{
				RamArchive.RamArchive.Write( "GUI/Credits.txt", null );
			}
		}
	}
}
