/*
 * Answers NAT traversal requests from matchmaking. On a request it builds a message from the
 * application identifier, the class name, two halves of the timestamp and every local endpoint,
 * joined by a fixed separator. It sends that message over any connected peer whose tag equals the
 * message prefix. If there is no such peer, it connects to each configured facilitator host with
 * the message as hail data and tags the new connection. Packets later arriving on a tagged
 * connection supply addresses to connect to. A tick handler detaches both listeners once
 * matchmaking stops connecting.
 */
using System;
using System.Text;
using System.Net;
using GameCommon;
using Engine;
using Lidgren.Network;
using EventSerialization;

namespace Modules.Matchmaking
{
	using Matchmaking = global::Matchmaking.Matchmaking;

	[Initializable]
	public class NATTraversal
	{
		/// <summary>
		/// A comma-separated list of facilitator hosts read from configuration; it defaults to
		/// empty, so no facilitator is contacted until one is configured.
		/// </summary>
		[Config("Environment", "natFacilitatorURI")]
		static string natFacilitatorURIs;

		static NATTraversal()
		{
			natFacilitatorURIs = "";

			//add hook
			Matchmaking.NATTraversalRequested += OnNATTraversalRequested;

			//register class config values
			EngineApp.Instance.Config.RegisterClassParameters( typeof( NATTraversal ) );
		}

		static void OnTick( float delta )
		{
			// Once the status leaves both connecting states, both per-request handlers are
			// detached until the next request attaches them again.
			if( Matchmaking.Status != Matchmaking.StatusValue.Connecting && Matchmaking.Status != Matchmaking.StatusValue.TryingToConnect )
			{
				EngineApp.Instance.Tick -= new EngineApp.TickDelegate( OnTick );
				EventSerializer.Listen -= new EventSerializer.IncomingDelegate( OnIncomingPacket );
			}
		}

		static void OnIncomingPacket( EventSerializer.IncomingPacket packet )
		{
			try
			{
				// Only packets on connections tagged with the application identifier plus this
				// class's full name are read, which is the tag set when a facilitator connection
				// is opened.
				if( (((NetConnection)packet.Sender).Tag as string) == EventSerialization.Network.Peer.Configuration.ApplicationIdentifier + typeof( NATTraversal ).FullName )
				{
					{
						byte[] msg = null;
						packet.Read( ref msg );

						{
							string datastr = Encoding.ASCII.GetString( msg );

							//read sent addresses
							string[] parts = datastr.Split( new char[] { '\0' } );

							string host = null;

							// The first part is skipped. A part without the fixed marker string
							// becomes the host and ends the loop, while each part containing it is
							// connected to directly.
							for( int n = 1; n < parts.Length; n++ )
							{
								if( parts[ n ].Replace( TextUtilities.DecodeBase64Unicode( "OgA6AA==" ), "" ) == parts[ n ] )
								{
									host = parts[ n ];
									break;
								}
								Matchmaking.Connect( parts[ n ] );
							}

							// With no host chosen, parts[1] is used; a packet with no second part
							// throws here, and the empty catch drops it.
							if( string.IsNullOrEmpty( host ) )
							{
								host = parts[ 1 ];
							}

							Matchmaking.Connect( host );
							Matchmaking.ConnectionStatus = Matchmaking.ConnectionStatusValue.Connecting;
						}

					}
				}
			}
			catch( Exception )
			{
			}
		}

		static void OnNATTraversalRequested( ulong timestamp )
		{
			// Each delegate is removed before it is added, so repeated requests never subscribe
			// twice.
			EngineApp.Instance.Tick -= new EngineApp.TickDelegate( OnTick );
			EngineApp.Instance.Tick += new EngineApp.TickDelegate( OnTick );
			EventSerializer.Listen -= new EventSerializer.IncomingDelegate( OnIncomingPacket );
			EventSerializer.Listen += new EventSerializer.IncomingDelegate( OnIncomingPacket );

			// The timestamp is split in two: 7 becomes 3 (shifted right by one) and 1 (the low
			// bit).
			object[] parts = new object[] { EventSerialization.Network.Peer.Configuration.ApplicationIdentifier, typeof( NATTraversal ).FullName, TextUtilities.DecodeBase64Unicode( "AAA=" ), timestamp >> 1, TextUtilities.DecodeBase64Unicode( "AAA=" ), timestamp & 1 };
			string message = string.Concat( parts );

			foreach( IPAddress address in Dns.GetHostAddresses( "" ) )
			{
				// Each local address is appended together with the peer's configured port.
				message = message + TextUtilities.DecodeBase64Unicode( "AAA=" ) + new IPEndPoint( address, EventSerialization.Network.Peer.Configuration.Port ).ToString();
			}

			bool anySuccessful = false;
			NetBuffer outBuffer = new NetBuffer();
			outBuffer.Write( message );
			foreach( NetConnection connection in ((NetServer)EventSerialization.Network.Peer).Connections )
			{
				// The text up to the first separator is the application identifier plus the class
				// name, which matches the tag of connections opened below.
				if( connection.Status == NetConnectionStatus.Connected && connection.Tag as string == message.Substring( 0, message.IndexOf( TextUtilities.DecodeBase64Unicode( "AAA=" ), StringComparison.Ordinal ) ) )
				{
					anySuccessful = true;
					((NetServer)EventSerialization.Network.Peer).SendMessage( outBuffer, connection, NetChannel.ReliableInOrder1 );
				}
			}

			if( anySuccessful == false )
			{
				//multiple NAT facilitators support
				foreach( string uri in natFacilitatorURIs.Split( new char[] { ',' } ) )
				{
					if( string.IsNullOrEmpty( uri ) )
					{
						continue;
					}

					IPAddress[] addresses;
					try
					{
						addresses = Dns.GetHostAddresses( uri.Trim() );
					}
					catch( Exception )
					{
						continue;
					}

					foreach( IPAddress address in addresses )
					{
						try
						{
							// Facilitators are always contacted on port 56565.
							IPEndPoint endPoint = new IPEndPoint( address, 56565 );
							((NetPeer)EventSerialization.Network.Peer).Connect( endPoint, Encoding.ASCII.GetBytes( message ) );
							foreach( NetConnection connection in ((NetServer)EventSerialization.Network.Peer).Connections )
							{
								// Only untagged connections to this endpoint are tagged, so
								// packets from it pass the check in OnIncomingPacket.
								if( connection.Tag == null && connection.RemoteEndpoint.Equals( endPoint ) )
								{
									connection.Tag = EventSerialization.Network.Peer.Configuration.ApplicationIdentifier + typeof( NATTraversal ).FullName;
								}
							}
						}
						catch( Exception )
						{
						}
					}
				}
			}
		}
	}
}
