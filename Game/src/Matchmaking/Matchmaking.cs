using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using Engine;
using EventSerialization;
using Lidgren.Network;

namespace Matchmaking
{
	/// <summary>
	/// The game's matchmaking: the player logs in through a provider (a module that answers
	/// LoggingIn, such as the LAN provider), looks for games, announces, joins and chats through it,
	/// and connects to the game chosen. When two games cannot reach each other directly, a NAT
	/// traversal is requested (NATTraversalRequested) and the addresses it finds are connected to.
	/// </summary>
	public static class Matchmaking
	{
		public delegate void LoggingInDelegate( string userName, string password, string service, string server, uint port, out Provider provider, out uint userID, out bool result );
		public delegate void NATTraversalRequestedDelegate( ulong timestamp );
		public delegate void ChatMessageDelegate( string channel, string message );

		public enum StatusValue
		{
			LoggedOut,
			LoggedIn,
			/// <summary>A way to the other game is being sought (NAT traversal).</summary>
			TryingToConnect,
			Connecting,
			Connected,
		}

		public enum ConnectionStatusValue
		{
			Connecting,
		}

		/// <summary>The chat channel that the player is on after logging in.</summary>
		public const string DefaultChannel = "Lobby";

		/// <summary>Raised to log in: the first handler that answers with a true result is the provider.</summary>
		public static event LoggingInDelegate LoggingIn;

		/// <summary>Raised when a NAT traversal is requested; the two games that are to meet ask with
		/// the same timestamp but for its lowest bit.</summary>
		public static event NATTraversalRequestedDelegate NATTraversalRequested;

		/// <summary>Raised for each chat message received, and for the player's own.</summary>
		public static event ChatMessageDelegate ChatMessageReceived;

		static readonly List<IPEndPoint> connecting = new List<IPEndPoint>();

		public static StatusValue Status { get; private set; }

		/// <summary>The state of the connection to the game joined.</summary>
		public static ConnectionStatusValue ConnectionStatus { get; set; }

		/// <summary>The provider logged in through; none when logged out.</summary>
		public static Provider CurrentProvider { get; private set; }

		/// <summary>Logs in through the first provider that accepts; returns whether one did.</summary>
		public static bool LogIn( string userName, string password, string service, string server, uint port )
		{
			if( LoggingIn == null )
				return false;
			foreach( LoggingInDelegate handler in LoggingIn.GetInvocationList() )
			{
				Provider provider;
				uint userID;
				bool result;
				handler( userName, password, service, server, port, out provider, out userID, out result );
				if( !result )
					continue;
				CurrentProvider = provider;
				Provider.UserName = userName;
				Status = StatusValue.LoggedIn;
				return true;
			}
			return false;
		}

		/// <summary>Asks the NAT traversal to find a way to the other game that asks with the same timestamp.</summary>
		public static void RequestNATTraversal( ulong timestamp )
		{
			Status = StatusValue.TryingToConnect;
			if( NATTraversalRequested != null )
				NATTraversalRequested( timestamp );
		}

		/// <summary>Connects to the game at that address ("address:port"); Status turns Connected
		/// once a connection asked for is made, or back to LoggedIn when none could be.</summary>
		public static void Connect( string address )
		{
			int colon = address.LastIndexOf( ':' );
			IPEndPoint endPoint = new IPEndPoint( IPAddress.Parse( address.Substring( 0, colon ).Trim( '[', ']' ) ), int.Parse( address.Substring( colon + 1 ) ) );
			( (NetPeer)Network.Peer ).Connect( endPoint, null );
			connecting.Add( endPoint );
			Status = StatusValue.Connecting;
			EngineApp.Instance.Tick -= OnTick;
			EngineApp.Instance.Tick += OnTick;
		}

		static void OnTick( float delta )
		{
			bool connected = false;
			bool pending = false;
			foreach( NetConnection connection in ( (NetServer)Network.Peer ).Connections )
			{
				if( !connecting.Contains( connection.RemoteEndpoint ) )
					continue;
				connected |= connection.Status == NetConnectionStatus.Connected;
				pending = true;
			}
			if( pending && !connected )
				return;
			Status = connected ? StatusValue.Connected : CurrentProvider != null ? StatusValue.LoggedIn : StatusValue.LoggedOut;
			connecting.Clear();
			EngineApp.Instance.Tick -= OnTick;
		}

		/// <summary>The outcome of the game played: no provider keeps scores.</summary>
		public static void AnnounceWon( bool won )
		{
		}

		/// <summary>A game that a provider announced or found.</summary>
		public class Game
		{
			internal Game( uint id, string name, uint type, string map, string hostName, int maxPlayers, int numPlayers, string version, string password, bool inProgress )
			{
				ID = id;
				Name = name;
				Type = type;
				Map = map;
				MaxPlayers = maxPlayers;
				NumPlayers = numPlayers;
				Password = password;
			}

			/// <summary>0 for no game.</summary>
			public uint ID { get; private set; }
			public string Name { get; private set; }
			public uint Type { get; private set; }
			public string Map { get; private set; }
			public int MaxPlayers { get; private set; }
			public int NumPlayers { get; private set; }
			public string Password { get; private set; }
		}

		/// <summary>A way to find and meet other players (a module answering LoggingIn).</summary>
		public abstract class Provider
		{
			/// <summary>The name the player logged in with.</summary>
			public static string UserName { get; internal set; }

			/// <summary>Whether the player has the chat open.</summary>
			public static bool ChatActive { get; }

			/// <summary>The games found, in order.</summary>
			public static Game[] Games { get; protected set; } = new Game[ 0 ];

			public abstract void LookForGames();

			/// <summary>Announces the game (a new one when gameID is 0); returns its ID.</summary>
			public abstract uint AnnounceGame( uint gameID, string gameName, string gamePassword, uint type, int map, string mapName, int minPlayers, int maxPlayers, ReadOnlyCollection<uint> players );

			public abstract bool JoinGame( uint id, string gamePassword );

			public abstract bool StartGame();

			public abstract bool CancelGame();

			public abstract bool StartChat();

			public abstract void SendChatMessage( string message, uint rgba );

			public abstract void SwitchChannel( string channel );

			/// <summary>Logs out of the provider: the game announced is cancelled.</summary>
			public virtual void Shutdown()
			{
				if( CurrentProvider != this )
					return;
				CancelGame();
				CurrentProvider = null;
				Status = StatusValue.LoggedOut;
			}

			/// <summary>A private message (its text a blank word, then the user it is for, then the
			/// words, as ProcessChatMessage of the LAN provider reads it) reaches only that user: for the
			/// others its text is emptied.</summary>
			protected static void CheckForPrivateChatMessage( ref string text )
			{
				string[] words = text.Split();
				if( words.Length > 1 && words[ 0 ] == "" && words[ 1 ] != UserName )
					text = null;
			}

			protected static void ReceiveChatMessage( string channel, string message )
			{
				if( ChatMessageReceived != null )
					ChatMessageReceived( channel, message );
			}

			/// <summary>Makes games for the providers.</summary>
			protected static class GamePrivateInterface
			{
				public static Game CreateGame( uint id, string name, uint type, string map, string hostName, int maxPlayers, int numPlayers, string version, string password, bool inProgress )
				{
					return new Game( id, name, type, map, hostName, maxPlayers, numPlayers, version, password, inProgress );
				}
			}
		}
	}
}
