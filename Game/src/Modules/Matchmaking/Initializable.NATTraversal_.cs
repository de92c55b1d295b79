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
				if( (((NetConnection)packet.Sender).Tag as string) == EventSerialization.Network.Peer.Configuration.ApplicationIdentifier + typeof( NATTraversal ).FullName )
				{
					{
						byte[] msg = null;
						packet.Read( ref msg );

						{
							string datastr = Encoding.ASCII.GetString( msg );

							//read sent addresses
							string[] bits = datastr.Split( new char[] { '\0' } );

							string host = null;

							for( int n = 1; n < bits.Length; n++ )
							{
								if( bits[ n ].Replace( TextUtilities.DecodeBase64Unicode( "OgA6AA==" ), "" ) == bits[ n ] )
								{
									host = bits[ n ];
									break;
								}
								Matchmaking.Connect( bits[ n ] );
							}

							if( string.IsNullOrEmpty( host ) )
							{
								host = bits[ 1 ];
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
			EngineApp.Instance.Tick -= new EngineApp.TickDelegate( OnTick );
			EngineApp.Instance.Tick += new EngineApp.TickDelegate( OnTick );
			EventSerializer.Listen -= new EventSerializer.IncomingDelegate( OnIncomingPacket );
			EventSerializer.Listen += new EventSerializer.IncomingDelegate( OnIncomingPacket );

			object[] o = new object[] { EventSerialization.Network.Peer.Configuration.ApplicationIdentifier, typeof( NATTraversal ).FullName, TextUtilities.DecodeBase64Unicode( "AAA=" ), timestamp >> 1, TextUtilities.DecodeBase64Unicode( "AAA=" ), timestamp & 1 };
			string s = string.Concat( o );

			foreach( IPAddress i in Dns.GetHostAddresses( "" ) )
			{
				s = s + TextUtilities.DecodeBase64Unicode( "AAA=" ) + new IPEndPoint( i, EventSerialization.Network.Peer.Configuration.Port ).ToString();
			}

			bool anySuccessful = false;
			NetBuffer outBuffer = new NetBuffer();
			outBuffer.Write( s );
			foreach( NetConnection connection in ((NetServer)EventSerialization.Network.Peer).Connections )
			{
				if( connection.Status == NetConnectionStatus.Connected && connection.Tag as string == s.Substring( 0, s.IndexOf( TextUtilities.DecodeBase64Unicode( "AAA=" ), StringComparison.Ordinal ) ) )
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

					foreach( IPAddress i in addresses )
					{
						try
						{
							IPEndPoint endPoint = new IPEndPoint( i, 56565 );
							((NetPeer)EventSerialization.Network.Peer).Connect( endPoint, Encoding.ASCII.GetBytes( s ) );
							foreach( NetConnection connection in ((NetServer)EventSerialization.Network.Peer).Connections )
							{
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
