// Stand-in for the old networking library: peers over a UDP socket of System.Net, bound to this
// machine (loopback). Written from the project's callers. A NetPeer is a NetServer (it accepts
// connections and keeps them) that also connects and discovers the peers on this machine. The
// network is pumped in the calling thread when a message is read; each connection carries its
// data reliably and in order (see NetConnection).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Lidgren.Network
{
	public class NetConfiguration
	{
		public NetConfiguration( string applicationIdentifier )
		{
			ApplicationIdentifier = applicationIdentifier;
		}

		/// <summary>Only peers of the same application connect and discover each other.</summary>
		public string ApplicationIdentifier { get; private set; }

		/// <summary>The port to listen on; 0 takes a free one, which Start writes here.</summary>
		public int Port { get; set; }
	}

	public enum NetMessageType
	{
		/// <summary>Data sent by a connection.</summary>
		Data,
		/// <summary>A peer answered DiscoverLocalPeers; the data holds its end point (ReadIPEndPoint).</summary>
		ServerDiscovered,
	}

	public enum NetChannel
	{
		ReliableInOrder1,
	}

	public abstract class NetBase
	{
		internal enum Packet : byte
		{
			Connect,
			ConnectResponse,
			Data,
			Ack,
			Disconnect,
			Discovery,
			DiscoveryResponse,
		}

		struct Message
		{
			public NetMessageType Type;
			public NetBuffer Data;
			public NetConnection Sender;
		}

		readonly NetConfiguration configuration;
		Socket socket;
		internal readonly List<NetConnection> connections = new List<NetConnection>();
		readonly Queue<Message> messages = new Queue<Message>();
		readonly byte[] datagram = new byte[ 65536 ];

		protected NetBase( NetConfiguration configuration )
		{
			this.configuration = configuration;
		}

		public NetConfiguration Configuration { get { return configuration; } }

		/// <summary>Binds the socket to the configured port on this machine.</summary>
		public void Start()
		{
			socket = new Socket( AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp );
			// One peer a port: Mono lets sockets share their address unless told not to.
			socket.SetSocketOption( SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false );
			socket.Bind( new IPEndPoint( IPAddress.Loopback, configuration.Port ) );
			configuration.Port = ( (IPEndPoint)socket.LocalEndPoint ).Port;
		}

		/// <summary>Pumps the network, then takes the next message received, if any.</summary>
		public bool ReadMessage( NetBuffer into, out NetMessageType type, out NetConnection sender )
		{
			Heartbeat();
			type = NetMessageType.Data;
			sender = null;
			if( messages.Count == 0 )
				return false;
			Message message = messages.Dequeue();
			type = message.Type;
			sender = message.Sender;
			Fill( into, message.Data.Data, message.Data.LengthBits );
			return true;
		}

		static void Fill( NetBuffer buffer, byte[] bytes, int lengthBits )
		{
			buffer.Reset();
			buffer.EnsureBufferSize( lengthBits );
			buffer.WritePadBits( lengthBits );
			Buffer.BlockCopy( bytes, 0, buffer.Data, 0, buffer.LengthBytes );
		}

		internal void Enqueue( NetMessageType type, NetBuffer data, NetConnection sender )
		{
			Message message;
			message.Type = type;
			message.Data = data;
			message.Sender = sender;
			messages.Enqueue( message );
		}

		internal static byte[] Datagram( Packet kind, Action<BinaryWriter> write )
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter( stream );
			writer.Write( (byte)kind );
			if( write != null )
				write( writer );
			return stream.ToArray();
		}

		internal void SendTo( IPEndPoint endPoint, byte[] bytes )
		{
			socket.SendTo( bytes, endPoint );
		}

		void Heartbeat()
		{
			EndPoint from = new IPEndPoint( IPAddress.Any, 0 );
			while( socket.Available > 0 )
			{
				int length = socket.ReceiveFrom( datagram, ref from );
				Receive( new BinaryReader( new MemoryStream( datagram, 0, length ) ), (IPEndPoint)from );
			}
			foreach( NetConnection connection in connections.ToArray() )
				connection.Resend();
		}

		void Receive( BinaryReader reader, IPEndPoint from )
		{
			NetConnection connection = connections.Find( c => c.RemoteEndpoint.Equals( from ) );
			switch( (Packet)reader.ReadByte() )
			{
			case Packet.Connect:
				if( reader.ReadString() != configuration.ApplicationIdentifier )
					return;
				if( connection == null )
				{
					connection = new NetConnection( this, from, null );
					int hailLength = reader.ReadInt32();
					connection.RemoteHailData = hailLength < 0 ? null : reader.ReadBytes( hailLength );
					connection.Status = NetConnectionStatus.Connected;
					connections.Add( connection );
				}
				SendTo( from, Datagram( Packet.ConnectResponse, null ) );
				break;
			case Packet.ConnectResponse:
				if( connection != null && connection.Status == NetConnectionStatus.Connecting )
					connection.Status = NetConnectionStatus.Connected;
				break;
			case Packet.Data:
				if( connection != null && connection.Status == NetConnectionStatus.Connected )
				{
					int sequence = reader.ReadInt32();
					int lengthBits = reader.ReadInt32();
					NetBuffer data = new NetBuffer();
					Fill( data, reader.ReadBytes( ( lengthBits + 7 ) / 8 ), lengthBits );
					connection.ReceiveData( sequence, data );
				}
				break;
			case Packet.Ack:
				if( connection != null )
					connection.Acknowledge( reader.ReadInt32() );
				break;
			case Packet.Disconnect:
				if( connection != null )
					connection.Drop();
				break;
			case Packet.Discovery:
				if( reader.ReadString() == configuration.ApplicationIdentifier && !from.Equals( socket.LocalEndPoint ) )
					SendTo( from, Datagram( Packet.DiscoveryResponse, null ) );
				break;
			case Packet.DiscoveryResponse:
				NetBuffer endPoint = new NetBuffer();
				endPoint.Write( from );
				Enqueue( NetMessageType.ServerDiscovered, endPoint, null );
				break;
			}
		}
	}

	public class NetServer : NetBase
	{
		public NetServer( NetConfiguration configuration )
			: base( configuration )
		{
		}

		/// <summary>The connections, connecting and connected; a copy, so that it may be walked while sending.</summary>
		public IList<NetConnection> Connections { get { return connections.ToArray(); } }

		public void SendMessage( NetBuffer data, NetConnection connection, NetChannel channel )
		{
			connection.SendData( data );
		}
	}

	public class NetPeer : NetServer
	{
		public NetPeer( NetConfiguration configuration )
			: base( configuration )
		{
		}

		/// <summary>Connects to the peer at that end point, handing it the hail data; the connection
		/// is Connecting until the peer answers.</summary>
		public NetConnection Connect( IPEndPoint remoteEndpoint, byte[] hailData )
		{
			NetConnection connection = connections.Find( c => c.RemoteEndpoint.Equals( remoteEndpoint ) );
			if( connection != null )
				return connection;
			connection = new NetConnection( this, remoteEndpoint, Datagram( Packet.Connect, delegate( BinaryWriter writer )
			{
				writer.Write( Configuration.ApplicationIdentifier );
				writer.Write( hailData != null ? hailData.Length : -1 );
				if( hailData != null )
					writer.Write( hailData );
			} ) );
			connections.Add( connection );
			connection.Resend();
			return connection;
		}

		/// <summary>Asks the peers of this application listening on that port of this machine to answer
		/// (ServerDiscovered messages).</summary>
		public void DiscoverLocalPeers( int port )
		{
			SendTo( new IPEndPoint( IPAddress.Loopback, port ), Datagram( Packet.Discovery, delegate( BinaryWriter writer )
			{
				writer.Write( Configuration.ApplicationIdentifier );
			} ) );
		}
	}
}
