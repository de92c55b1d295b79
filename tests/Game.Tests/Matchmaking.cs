using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Engine;
using Engine.UISystem;
using GameSpecific;
using Lidgren.Network;
using Xunit;
using MM = Matchmaking.Matchmaking;

namespace Game.Tests
{
	/// <summary>A game started through the program's entry point in its own application domain, on a
	/// thread of its own, its standard input the commands that the test hands it: its multiplayer lobby.</summary>
	public class LanGame : MarshalByRefObject
	{
		const string Lobby = "MultiplayerChatWindow/Multiplayer/";
		static readonly BlockingCollection<string> commands = new BlockingCollection<string>();
		static readonly SemaphoreSlim ran = new SemaphoreSlim( 0 );
		Thread program;

		/// <summary>The program's input: the commands handed, a line at a time; it tells when it has run them all.</summary>
		class Commands : TextReader
		{
			TextReader lines = new StringReader( "" );

			public override string ReadLine()
			{
				string line;
				while( ( line = lines.ReadLine() ) == null )
				{
					ran.Release();
					lines = new StringReader( commands.Take() );
				}
				return line;
			}
		}

		public void Start()
		{
			Console.SetIn( new Commands() );
			Console.SetOut( TextWriter.Null );
			// The first facilitator named does not resolve: the NAT traversal asks the next.
			RamArchive.RamArchive.Write( EngineConfig.FileName, "Environment\n{\n\tnatFacilitatorURI = nosuchhost.invalid,127.0.0.1\n}\n" );
			program = new Thread( () => AppDomain.CurrentDomain.ExecuteAssembly( typeof( Screens ).Assembly.Location ) );
			program.Start();
			ran.Wait();
		}

		/// <summary>Opens the lobby from the main menu and logs in again under the name typed.</summary>
		public void OpenLobby( string userName )
		{
			Input( "click MainMenuWindow/MainMenu/Multiplayer\ntick 1\n" );
			Type( "UserName", userName );
			Click( "LogIn" );
		}

		/// <summary>Hands the program the commands and waits until it has run them, or has ended.</summary>
		public void Input( string text )
		{
			commands.Add( text );
			while( program.IsAlive && !ran.Wait( 10 ) )
			{
			}
		}

		public void Click( string name )
		{
			Input( "click " + Lobby + name + "\n" );
		}

		/// <summary>Clicks the box, empties it and types the text.</summary>
		public void Type( string box, string text )
		{
			Click( box );
			Input( new StringBuilder().Insert( 0, "key Back\n", Text( box ).Length ) + "text " + text + "\n" );
		}

		public void Tick()
		{
			Input( "tick 0.1\n" );
		}

		public string Text( string name )
		{
			return ScreenControlManager.Instance.Controls[ Lobby + name ].Text;
		}

		/// <summary>The texts of the lobby control's children: the chat's lines, the games' buttons.</summary>
		public string Lines( string name )
		{
			List<string> texts = new List<string>();
			foreach( EControl child in ScreenControlManager.Instance.Controls[ Lobby + name ].Controls )
				texts.Add( child.Text );
			return string.Join( "|", texts );
		}

		public bool Shown( string path )
		{
			return ScreenControlManager.Instance.Controls[ path ] != null;
		}

		public string SavedUserName { get { return ProfilesWindow.Load( ProfilesWindow.CurrentProfile.File ).MultiplayerUserName; } }

		public MM.StatusValue Status { get { return MM.Status; } }

		public void RequestNATTraversal( ulong timestamp )
		{
			MM.RequestNATTraversal( timestamp );
		}
	}

	/// <summary>A NAT facilitator on this machine (loopback), on the port the NAT traversal asks:
	/// pairs two requests of one timestamp (but for its lowest bit) and sends each game the other's address.</summary>
	public class Facilitator : MarshalByRefObject
	{
		NetPeer peer;
		readonly List<NetConnection> seen = new List<NetConnection>();
		readonly Dictionary<string, NetConnection> waiting = new Dictionary<string, NetConnection>();

		public void Start()
		{
			peer = new NetPeer( new NetConfiguration( typeof( Screens ).Assembly.GetName().Name ) );
			peer.Configuration.Port = 56565;
			peer.Start();
		}

		public void Pump()
		{
			NetMessageType type;
			NetConnection sender;
			while( peer.ReadMessage( new NetBuffer(), out type, out sender ) )
			{
			}
			foreach( NetConnection connection in peer.Connections )
			{
				if( seen.Contains( connection ) || connection.RemoteHailData == null )
					continue;
				seen.Add( connection );
				string timestamp = Encoding.ASCII.GetString( connection.RemoteHailData ).Split( '\0' )[ 1 ];
				NetConnection other;
				if( !waiting.TryGetValue( timestamp, out other ) )
				{
					waiting[ timestamp ] = connection;
					continue;
				}
				Answer( connection, other );
				Answer( other, connection );
			}
		}

		/// <summary>Sends a packet of no handler (read by the Listen handlers): the addresses of the other game.</summary>
		void Answer( NetConnection to, NetConnection about )
		{
			byte[] addresses = Encoding.ASCII.GetBytes( "0\0" + about.RemoteEndpoint );
			NetBuffer buffer = new NetBuffer();
			buffer.Write( 0f );
			buffer.Write( false );
			buffer.Write( "" );
			buffer.Write( false );
			buffer.Write( "" );
			buffer.Write( addresses.Length );
			buffer.Write( addresses );
			peer.SendMessage( buffer, to, NetChannel.ReliableInOrder1 );
		}
	}

	public class MatchmakingTests : IDisposable
	{
		readonly List<AppDomain> domains = new List<AppDomain>();

		T Create<T>()
		{
			AppDomain domain = AppDomain.CreateDomain( "Game" + domains.Count, null, AppDomain.CurrentDomain.SetupInformation );
			domains.Add( domain );
			return (T)domain.CreateInstanceAndUnwrap( typeof( T ).Assembly.FullName, typeof( T ).FullName );
		}

		LanGame Start()
		{
			LanGame game = Create<LanGame>();
			game.Start();
			return game;
		}

		/// <summary>Lets the games run (and the network carry their packets) until the condition holds.</summary>
		static void TickUntil( Func<bool> condition, LanGame[] games, Facilitator facilitator = null )
		{
			for( int n = 0; n < 500 && !condition(); n++ )
			{
				foreach( LanGame game in games )
					game.Tick();
				if( facilitator != null )
					facilitator.Pump();
				Thread.Sleep( 20 );
			}
		}

		public void Dispose()
		{
			foreach( AppDomain domain in domains )
				AppDomain.Unload( domain );
		}

		[Fact]
		public void TheLobbyChatsOnItsChannelAndListsAnnouncesCancelsAndJoinsGames()
		{
			LanGame host = Start();
			LanGame guest = Start();
			LanGame[] both = { host, guest };
			host.OpenLobby( "host" );
			guest.OpenLobby( "guest" );
			Assert.Equal( "guest", guest.SavedUserName );
			Assert.Equal( "LoggedIn", guest.Text( "Status" ) );

			host.Type( "GameName", "Locked" );
			host.Type( "Password", "secret" );
			host.Click( "Announce" );
			TickUntil( () => guest.Lines( "Games" ) != "", both );
			Assert.Equal( "Locked () 1/2", guest.Lines( "Games" ) );

			host.Type( "Message", "hello" );
			host.Click( "Send" );
			guest.Type( "Message", "привет" );
			guest.Click( "Send" );
			TickUntil( () => guest.Lines( "Chat" ).Contains( "hello" ) && host.Lines( "Chat" ).Contains( "привет" ), both );
			Assert.Equal( "[guest]: привет|(Lobby) [host]: hello", guest.Lines( "Chat" ) );
			Assert.Equal( "[host]: hello|(Lobby) [guest]: привет", host.Lines( "Chat" ) );

			// Another channel; a private message: a blank word, then the user it is for.
			guest.Type( "Channel", "Other" );
			guest.Click( "SwitchChannel" );
			host.Type( "Message", "elsewhere" );
			host.Click( "Send" );
			host.Type( "Channel", "Other" );
			host.Click( "SwitchChannel" );
			foreach( string to in new string[] { "somebody", "guest" } )
			{
				host.Type( "Message", "" );
				host.Input( "key Space\ntext " + to + " psst\n" );
				host.Click( "Send" );
			}
			TickUntil( () => guest.Lines( "Chat" ).Contains( "psst" ), both );
			Assert.Equal( "[guest]: привет|(Lobby) [host]: hello|(Other) -->[host]: psst", guest.Lines( "Chat" ) );

			guest.Type( "Password", "guess" );
			guest.Click( "Games/Locked" );
			Assert.True( guest.Shown( "InfoMessageBoxWindow" ) );
			guest.Input( "click InfoMessageBoxWindow/Yes\n" );

			host.Click( "Cancel" );
			TickUntil( () => guest.Lines( "Games" ) == "", both );
			Assert.Equal( "", guest.Lines( "Games" ) );

			host.Click( "Announce" );
			TickUntil( () => guest.Lines( "Games" ) != "", both );
			guest.Type( "Password", "secret" );
			guest.Click( "Games/Locked" );
			Assert.False( guest.Shown( "InfoMessageBoxWindow" ) );
			TickUntil( () => guest.Text( "Status" ) != "LoggedIn" && guest.Text( "Status" ) != "Connecting", both );
			Assert.Equal( "Connected", guest.Text( "Status" ) );

			// A third game lists the game joined once, as its host announces it, until the host cancels.
			LanGame third = Start();
			LanGame[] all = { host, guest, third };
			third.OpenLobby( "third" );
			TickUntil( () => third.Lines( "Games" ) != "", all );
			Assert.Equal( "Locked () 1/2", third.Lines( "Games" ) );
			host.Click( "Cancel" );
			TickUntil( () => third.Lines( "Games" ) == "", all );
			Assert.Equal( "", third.Lines( "Games" ) );

			// After its Start the host looks for games: the third's. The guest joins it past the
			// connection to the game it joined, which sends no game info.
			host.Click( "Announce" );
			host.Click( "Start" );
			third.Type( "GameName", "Third" );
			third.Type( "Password", "3" );
			third.Click( "Announce" );
			guest.Click( "Cancel" );
			TickUntil( () => host.Lines( "Games" ) == "Third () 1/2" && guest.Lines( "Games" ) == "Third () 1/2", all );
			Assert.Equal( "Third () 1/2", host.Lines( "Games" ) );
			guest.Type( "Password", "3" );
			guest.Click( "Games/Third" );
			Assert.False( guest.Shown( "InfoMessageBoxWindow" ) );

			guest.Input( "key Escape\ntick 1\n" );
			Assert.True( guest.Shown( "MainMenuWindow" ) );
			Assert.Equal( MM.StatusValue.LoggedOut, guest.Status );

			// A game that quits logs out: its game leaves the lists.
			third.Input( "quit\n" );
			TickUntil( () => host.Lines( "Games" ) == "", both );
			Assert.Equal( "", host.Lines( "Games" ) );
		}

		[Fact]
		public void ANATTraversalAnsweredByTheFacilitatorConnectsTheTwoGames()
		{
			Facilitator facilitator = Create<Facilitator>();
			facilitator.Start();
			LanGame host = Start();
			LanGame guest = Start();
			host.RequestNATTraversal( 1000 );
			guest.RequestNATTraversal( 1001 );
			Assert.Equal( MM.StatusValue.TryingToConnect, guest.Status );
			TickUntil( () => host.Status == MM.StatusValue.Connected && guest.Status == MM.StatusValue.Connected, new[] { host, guest }, facilitator );
			Assert.Equal( MM.StatusValue.Connected, host.Status );
			Assert.Equal( MM.StatusValue.Connected, guest.Status );
		}
	}
}
