using System;
using System.Net.Sockets;
using Lidgren.Network;

namespace EventSerialization
{
	/// <summary>
	/// The game's network: one peer that listens on this machine and keeps the connections to the
	/// other games.
	/// </summary>
	public class Network
	{
		const int PortsTried = 5;

		/// <summary>The port that the game listens on; when another game has it, the next free one of
		/// the following ports (0: any free port).</summary>
		public static int Port = 56560;

		static NetBase peer;
		static float readyTime = float.PositiveInfinity;

		/// <summary>The peer (a NetPeer), started when first asked for.</summary>
		public static NetBase Peer
		{
			get
			{
				for( int n = 0; peer == null; n++ )
				{
					NetConfiguration configuration = new NetConfiguration( typeof( Network ).Assembly.GetName().Name );
					configuration.Port = Port == 0 ? 0 : Port + n;
					NetPeer candidate = new NetPeer( configuration );
					try
					{
						candidate.Start();
						peer = candidate;
					}
					catch( SocketException )
					{
						if( n == PortsTried - 1 )
							throw;
					}
				}
				return peer;
			}
		}

		/// <summary>The map time from which the network game runs: infinite when no other game was
		/// connected as the map started.</summary>
		public static float ReadyTime
		{
			get { return readyTime; }
			internal set { readyTime = value; }
		}
	}
}
