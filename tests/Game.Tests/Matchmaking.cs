using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading;
using Engine;
using Lidgren.Network;
using Xunit;
using MM = Matchmaking.Matchmaking;

namespace Game.Tests
{
	/// <summary>A game started through the program's entry point (on an input that ends at once) in
	/// its own application domain, logged in to the LAN, then driven as its menus would.</summary>
	public class LanGame : MarshalByRefObject
	{
		readonly List<string> chat = new List<string>();

		public void Start( string userName )
		{
			Console.SetIn( new StringReader( "" ) );
			Console.SetOut( TextWriter.Null );
			RamArchive.RamArchive.Write( EngineConfig.FileName, "Environment\n{\n\tnatFacilitatorURI = 127.0.0.1\n}\n" );
			AppDomain.CurrentDomain.ExecuteAssembly( typeof( Screens ).Assembly.Location );
			MM.ChatMessageReceived += delegate( string channel, string message ) { chat.Add( message ); };
			Assert.True( MM.LogIn( userName, "", "", "", 0 ) );
		}

		public void Tick()
		{
			EngineApp.Instance.Run( new StringReader( "tick 0.1\n" ) );
		}

		public void LookForGames()
		{
			MM.CurrentProvider.LookForGames();
		}

		public void Say( string message )
		{
			MM.CurrentProvider.SendChatMessage( message, 0 );
		}

		public void SwitchChannel( string channel )
		{
			MM.CurrentProvider.SwitchChannel( channel );
		}

		public void CancelGame()
		{
			MM.CurrentProvider.CancelGame();
		}

		public bool JoinGame( uint id, string password )
		{
			return MM.CurrentProvider.JoinGame( id, password );
		}

		public uint Announce( string name, string password )
		{
			return MM.CurrentProvider.AnnounceGame( 0, name, password, 1, 0, "map", 2, 2, new ReadOnlyCollection<uint>( new uint[] { 0 } ) );
		}

		/// <summary>The games found: "ID name".</summary>
		public string Games
		{
			get
			{
				List<string> games = new List<string>();
				foreach( MM.Game game in MM.Provider.Games )
					games.Add( game.ID + " " + game.Name );
				return string.Join( ", ", games );
			}
		}

		public string Chat { get { return string.Join( "|", chat ); } }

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

		LanGame Start( string userName )
		{
			LanGame game = Create<LanGame>();
			game.Start( userName );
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
		public void AGameAnnouncedIsFoundChattedAboutCancelledAndJoined()
		{
			LanGame host = Start( "host" );
			LanGame guest = Start( "guest" );
			LanGame[] both = { host, guest };
			uint first = host.Announce( "Duel", "" );
			guest.LookForGames();
			TickUntil( () => guest.Games != "", both );
			Assert.Equal( first + " Duel", guest.Games );

			host.Say( "hello" );
			guest.Say( "hi" );
			TickUntil( () => guest.Chat.Contains( "[host]: hello" ) && host.Chat.Contains( "[guest]: hi" ), both );
			Assert.Equal( "[guest]: hi|[host]: hello", guest.Chat );
			Assert.Equal( "[host]: hello|[guest]: hi", host.Chat );

			host.CancelGame();
			TickUntil( () => guest.Games == "", both );
			Assert.Equal( "", guest.Games );

			uint second = host.Announce( "Rematch", "" );
			TickUntil( () => guest.Games != "", both );
			Assert.True( guest.JoinGame( second, "" ) );
			Assert.Equal( MM.StatusValue.Connecting, guest.Status );
			TickUntil( () => guest.Status != MM.StatusValue.Connecting, both );
			Assert.Equal( MM.StatusValue.Connected, guest.Status );
		}

		[Fact]
		public void ChatKeepsToItsChannelAndAddresseeAndJoiningToThePassword()
		{
			LanGame host = Start( "host" );
			LanGame guest = Start( "guest" );
			LanGame[] both = { host, guest };
			host.LookForGames();
			guest.LookForGames();
			uint id = host.Announce( "Locked", "secret" );
			TickUntil( () => guest.Games != "", both );

			guest.SwitchChannel( "Other" );
			host.Say( "elsewhere" );
			host.SwitchChannel( "Other" );
			// A private message: a blank word, then the user it is for.
			host.Say( " somebody psst" );
			host.Say( " guest psst" );
			TickUntil( () => guest.Chat != "", both );
			Assert.Equal( "-->[host]: psst", guest.Chat );

			Assert.False( guest.JoinGame( id, "" ) );
			Assert.True( guest.JoinGame( id, "secret" ) );
		}

		[Fact]
		public void ANATTraversalAnsweredByTheFacilitatorConnectsTheTwoGames()
		{
			Facilitator facilitator = Create<Facilitator>();
			facilitator.Start();
			LanGame host = Start( "host" );
			LanGame guest = Start( "guest" );
			host.RequestNATTraversal( 1000 );
			guest.RequestNATTraversal( 1001 );
			Assert.Equal( MM.StatusValue.TryingToConnect, guest.Status );
			TickUntil( () => host.Status == MM.StatusValue.Connected && guest.Status == MM.StatusValue.Connected, new[] { host, guest }, facilitator );
			Assert.Equal( MM.StatusValue.Connected, host.Status );
			Assert.Equal( MM.StatusValue.Connected, guest.Status );
		}
	}
}
