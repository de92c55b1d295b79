// Stand-in for the old networking library: Lidgren.Network.NetConnection, one connection of a peer.
// Its data is reliable and in order: each message is numbered and sent again until the other end
// acknowledges it; the receiver hands the messages on in their order, once each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Lidgren.Network
{
	public enum NetConnectionStatus
	{
		Connecting,
		Connected,
		Disconnected,
	}

	public class NetConnection
	{
		const int ResendMilliseconds = 250;
		const int ConnectTries = 20;

		readonly NetBase owner;
		readonly IPEndPoint remoteEndpoint;
		readonly byte[] connectDatagram;
		int connectTries;
		int lastSend = Environment.TickCount - ResendMilliseconds;
		int nextSendSequence;
		int nextReceiveSequence;
		readonly SortedDictionary<int, byte[]> unacknowledged = new SortedDictionary<int, byte[]>();
		readonly Dictionary<int, NetBuffer> early = new Dictionary<int, NetBuffer>();

		internal NetConnection( NetBase owner, IPEndPoint remoteEndpoint, byte[] connectDatagram )
		{
			this.owner = owner;
			this.remoteEndpoint = remoteEndpoint;
			this.connectDatagram = connectDatagram;
			Status = connectDatagram != null ? NetConnectionStatus.Connecting : NetConnectionStatus.Connected;
		}

		public object Tag { get; set; }

		public NetConnectionStatus Status { get; internal set; }

		public IPEndPoint RemoteEndpoint { get { return remoteEndpoint; } }

		/// <summary>The hail data that the other end sent when it connected to this peer.</summary>
		public byte[] RemoteHailData { get; internal set; }

		public void Disconnect( string reason, float lingerSeconds )
		{
			owner.SendTo( remoteEndpoint, NetBase.Datagram( NetBase.Packet.Disconnect, delegate( BinaryWriter writer )
			{
				writer.Write( reason ?? "" );
			} ) );
			Drop();
		}

		internal void Drop()
		{
			Status = NetConnectionStatus.Disconnected;
			owner.connections.Remove( this );
		}

		internal void SendData( NetBuffer data )
		{
			int sequence = nextSendSequence++;
			byte[] bytes = NetBase.Datagram( NetBase.Packet.Data, delegate( BinaryWriter writer )
			{
				writer.Write( sequence );
				writer.Write( data.LengthBits );
				writer.Write( data.Data, 0, data.LengthBytes );
			} );
			unacknowledged[ sequence ] = bytes;
			if( Status == NetConnectionStatus.Connected )
				owner.SendTo( remoteEndpoint, bytes );
		}

		internal void ReceiveData( int sequence, NetBuffer data )
		{
			owner.SendTo( remoteEndpoint, NetBase.Datagram( NetBase.Packet.Ack, delegate( BinaryWriter writer )
			{
				writer.Write( sequence );
			} ) );
			if( sequence < nextReceiveSequence )
				return;
			early[ sequence ] = data;
			NetBuffer next;
			while( early.TryGetValue( nextReceiveSequence, out next ) )
			{
				early.Remove( nextReceiveSequence++ );
				owner.Enqueue( NetMessageType.Data, next, this );
			}
		}

		internal void Acknowledge( int sequence )
		{
			unacknowledged.Remove( sequence );
		}

		/// <summary>Sends again what the other end has not answered: the connect request (giving up
		/// after ConnectTries), or the data not yet acknowledged.</summary>
		internal void Resend()
		{
			if( Environment.TickCount - lastSend < ResendMilliseconds )
				return;
			lastSend = Environment.TickCount;
			if( Status == NetConnectionStatus.Connecting )
			{
				if( connectTries++ == ConnectTries )
					Drop();
				else
					owner.SendTo( remoteEndpoint, connectDatagram );
				return;
			}
			foreach( byte[] bytes in unacknowledged.Values )
				owner.SendTo( remoteEndpoint, bytes );
		}
	}
}
