/*
 * Tests that event-serializer packets reach their handlers, both live between two games and from a
 * recorded replay. The live test hosts each game in its own application domain, so each has its
 * own engine, simulation and serializer, and its own copy of the static field that the receiving
 * handler writes. The test connects one game to the other's port over loopback. The replay tests
 * record packets on a launched map, exit the map, then play the file back on a fresh map. The
 * handlers log what they read, with its tick time, into a static list that RecordAndPlay clears at
 * the start of each run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using EventSerialization;
using GameEntities;
using Lidgren.Network;
using Xunit;
using Packet = EventSerialization.EventSerializer.IncomingPacket;

namespace Game.Tests
{
	/// <summary>A game in its own application domain, so with its own engine, network and serializer.</summary>
	public class GameInstance : MarshalByRefObject
	{
		/// <summary>
		/// Static, so each application domain keeps its own copy. It stays null until ShowText runs
		/// in that domain; the test relies on this to tell the receiving game from the sending one.
		/// </summary>
		static string received;

		/// <summary>
		/// Port 0 is set first so that it is in place when the engine, simulation and serializer
		/// are constructed. The port the peer really uses is read back afterwards, so the other
		/// game can connect to it.
		/// </summary>
		public int Start()
		{
			Network.Port = 0;
			new EngineApp();
			new Simulation();
			new EventSerializer();
			return Network.Peer.Configuration.Port;
		}

		public void Connect( int port )
		{
			( (NetPeer)Network.Peer ).Connect( new IPEndPoint( IPAddress.Loopback, port ), null );
		}

		public void LaunchMap()
		{
			Replays.LaunchMap();
		}

		/// <summary>
		/// Feeds the engine a one-line command script, the same step that Replays.Tick uses.
		/// </summary>
		public void Tick()
		{
			EngineApp.Instance.Run( new StringReader( "tick 0.1\n" ) );
		}

		public string Received { get { return received; } }

		/// <summary>
		/// The packet names the static ShowText as its handler. The game that receives the packet
		/// runs ShowText in its own domain and fills its own received.
		/// </summary>
		public void Send( string text )
		{
			EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket( ShowText );
			packet.Write( text );
			packet.Send();
		}

		static void ShowText( Packet packet )
		{
			packet.Read( ref received );
		}
	}

	public class NetworkTests
	{
		[Fact]
		public void APacketSentByOneGameReachesItsHandlerInTheOther()
		{
			// The three arrays are indexed by game. An element stays null if creating its domain
			// fails, and the finally block allows for that.
			AppDomain[] domains = new AppDomain[ 2 ];
			GameInstance[] games = new GameInstance[ 2 ];
			int[] ports = new int[ 2 ];
			try
			{
				for( int n = 0; n < 2; n++ )
				{
					domains[ n ] = AppDomain.CreateDomain( "Game" + n, null, AppDomain.CurrentDomain.SetupInformation );
					// GameInstance derives from MarshalByRefObject, so this returns a proxy, and
					// every call below runs inside that game's domain.
					games[ n ] = (GameInstance)domains[ n ].CreateInstanceAndUnwrap( typeof( GameInstance ).Assembly.FullName, typeof( GameInstance ).FullName );
					ports[ n ] = games[ n ].Start();
				}
				// Only game 0 connects. Both games then launch a map and tick in turn for ten
				// rounds before anything is sent.
				games[ 0 ].Connect( ports[ 1 ] );
				games[ 0 ].LaunchMap();
				games[ 1 ].LaunchMap();
				for( int n = 0; n < 10; n++ )
				{
					games[ 0 ].Tick();
					games[ 1 ].Tick();
				}

				games[ 0 ].Send( "hello" );
				// Bounded at ten ticks, so a lost packet fails the assertion instead of looping
				// forever.
				for( int n = 0; n < 10 && games[ 1 ].Received == null; n++ )
					games[ 1 ].Tick();

				Assert.Equal( "hello", games[ 1 ].Received );
				// Send does not run the handler in the game that sends.
				Assert.Null( games[ 0 ].Received );
			}
			finally
			{
				// Domains are unloaded even when an assertion fails. Unloading disposes each
				// game's engine along with it.
				foreach( AppDomain domain in domains )
					if( domain != null )
						AppDomain.Unload( domain );
			}
		}
	}

	public class Replays
	{
		/// <summary>
		/// Shared by the Played and PlayedText handlers. Each entry is the tick time followed by
		/// what was read.
		/// </summary>
		static List<string> played = new List<string>();

		/// <summary>Creates a map with a rock on it, as loading a map would.</summary>
		public static Map LaunchMap()
		{
			// The map entity is created with no parent and the rock with the map as its parent.
			// The rock is then Map.Instance.Children[0], which Played compares against.
			Map map = (Map)Entities.Instance.Create( EntityTypes.Instance.LoadType( Run.Block( "type TestMap\n{\n\tclass = Engine.MapSystem.Map\n}\n" ).Children[ 0 ] ), null );
			Entities.Instance.Create( EntityTypes.Instance.LoadType( Run.Block( "type Rock\n{\n\tclass = Engine.MapSystem.MapObject\n}\n" ).Children[ 0 ] ), map );
			return map;
		}

		static void Tick()
		{
			EngineApp.Instance.Run( new StringReader( "tick 0.1\n" ) );
		}

		/// <summary>
		/// Reads the fields in exactly the order the sender wrote them. An entity prints as "rock"
		/// only when it is the first child of the current map, and otherwise as "null"; a null type
		/// also prints as "null".
		/// </summary>
		static void Played( Packet packet )
		{
			string text = null;
			float number = 0;
			long count = 0;
			bool flag = false;
			Vec3 position = new Vec3();
			Entity entity = null;
			EntityType type = null;
			packet.Read( ref text );
			packet.Read( ref number );
			packet.Read( ref count );
			packet.Read( ref flag );
			packet.Read( ref position );
			packet.Read( ref entity );
			packet.Read( ref type );
			played.Add( string.Format( "{0} {1} {2} {3} {4} {5},{6},{7} {8} {9}", Simulation.TickTime, text ?? "null", number, count, flag,
				position.X, position.Y, position.Z, entity == Map.Instance.Children[ 0 ] ? "rock" : "null", type != null ? type.Name : "null" ) );
		}

		static void PlayedText( Packet packet )
		{
			string text = null;
			packet.Read( ref text );
			played.Add( Simulation.TickTime + " " + text );
		}

		/// <summary>
		/// Builds the packet but does not send it, so a test can send packets in an order other
		/// than the order it built them.
		/// </summary>
		static EventSerializer.OutgoingPacket Text( string text )
		{
			EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket( PlayedText );
			packet.Write( text );
			return packet;
		}

		/// <summary>Records a map on which the action sends its packets, then plays the replay back
		/// on a new map until the replay ends; returns what the recording said when it ended.</summary>
		static string RecordAndPlay( Action send, Action<string> replayEnded )
		{
			// Recording starts before LaunchMap, so the map and everything sent on it go into the
			// file. LastReplay is read straight after construction to get the file name; the
			// callback reads it again into recorded when the recording ends.
			Network.Port = 0;
			new EngineApp();
			new Simulation();
			played.Clear();
			string recorded = null;
			new Replay.Recording( "header\r\n", delegate { recorded = Replay.Recording.LastReplay; } );
			string file = Replay.Recording.LastReplay;
			LaunchMap();
			send();
			// Exiting the map and ticking once ends the recording and clears Map.Instance.
			GameWorld.Instance.ExitMap();
			Tick();
			Assert.Null( Map.Instance );

			// Playback is set up before the map is launched. The callback passes the file to the
			// test's replayEnded.
			new Replay.Playback( file, delegate { replayEnded( file ); } );
			Map map = LaunchMap();
			// Stops once the playback has left the map, or after 100 ticks. The file is deleted
			// only after that.
			for( int n = 0; n < 100 && Map.Instance == map; n++ )
				Tick();
			File.Delete( file );
			return recorded;
		}

		[Fact]
		public void ARecordedGameIsPlayedBackThroughTheHandlers()
		{
			List<string> sent = new List<string>();
			RecordAndPlay( delegate
			{
				Entity rock = Map.Instance.Children[ 0 ];
				// A tick passes first, so the first packet carries a time later than the map's
				// launch.
				Tick();
				EventSerializer.OutgoingPacket packet = new EventSerializer.OutgoingPacket( Played );
				packet.Write( "first" );
				packet.Write( 1.5f );
				packet.Write( 1L << 40 );
				packet.Write( true );
				packet.Write( new Vec3( 1, 2, 3 ) );
				packet.Write( rock );
				packet.Write( rock.Type );
				packet.Send();
				// Each expected line is built in Played's format, with the tick time read when the
				// packet was sent. For example, 1L << 40 prints as 1099511627776.
				sent.Add( Simulation.TickTime + " first 1.5 1099511627776 True 1,2,3 rock Rock" );
				Tick();
				packet = new EventSerializer.OutgoingPacket( Played );
				// Null and zero values must come back as the same nulls and zeros.
				packet.Write( (string)null );
				packet.Write( 0f );
				packet.Write( 0L );
				packet.Write( false );
				packet.Write( new Vec3() );
				packet.Write( (Entity)null );
				packet.Write( (EntityType)null );
				packet.Send();
				sent.Add( Simulation.TickTime + " null 0 0 False 0,0,0 null null" );
			}, delegate { } );

			// The entity is the one of the same number on the map played back.
			Assert.Equal( sent, played );
		}

		[Fact]
		public void PacketsArePlayedInTheOrderOfTheirTimes()
		{
			List<string> sent = new List<string>();
			RecordAndPlay( delegate
			{
				Tick();
				// early takes its time here, one tick before the packets sent next to it.
				EventSerializer.OutgoingPacket early = Text( "early" );
				sent.Add( Simulation.TickTime + " early" );
				Tick();
				EventSerializer.OutgoingPacket late = Text( "late" );
				late.Send();
				early.Send();
				// second is built before first but sent after it. The expected order follows the
				// sending.
				EventSerializer.OutgoingPacket second = Text( "second" );
				Text( "first" ).Send();
				second.Send();
				sent.Add( Simulation.TickTime + " late" );
				sent.Add( Simulation.TickTime + " first" );
				sent.Add( Simulation.TickTime + " second" );
			}, delegate { } );

			// Built earlier, sent later: played at its own time, before the later ones; packets of one
			// time are played in the order they were sent.
			Assert.Equal( sent, played );
		}

		[Fact]
		public void TheEndOfTheReplayLeavesTheMap()
		{
			float lastTime = 0;
			string ended = null;
			string recorded = RecordAndPlay( delegate
			{
				// The last packet goes one tick after launch, and one more tick follows before the
				// map is exited.
				Tick();
				Text( "last" ).Send();
				lastTime = Simulation.TickTime;
				Tick();
			}, delegate( string file )
			{
				// The file is closed: it may be opened for writing.
				using( new FileStream( file, FileMode.Open, FileAccess.ReadWrite, FileShare.None ) )
					ended = Simulation.TickTime + " " + string.Join( ",", played );
			} );

			Assert.NotNull( recorded );
			// Both the ending time and the packet's time equal lastTime, so the replay ends at the
			// time of its last packet, just after that packet has been played.
			Assert.Equal( lastTime + " " + lastTime + " last", ended );
			Assert.Null( Map.Instance );
		}
	}
}
