using System;
using System.Reflection;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities;
using Lidgren.Network;

namespace EventSerialization
{
	/// <summary>
	/// Sends the game's events to the other games as packets and hands the packets received to their
	/// handlers. A packet names its handler, a static method taking the IncomingPacket; its header is
	/// the map time it was sent at, then the handler's class and name (written as strings), and the
	/// values written follow. A packet that names no handler goes to the Listen handlers. The
	/// serializer starts up when a map is created and shuts down when the map is deleted; the one
	/// constructed last sends the packets (a Recording also writes them to a replay file).
	/// </summary>
	[GameCommon.Initializable]
	public class EventSerializer
	{
		public delegate void DefaultEventDelegate();
		public delegate void IncomingDelegate( IncomingPacket packet );

		static EventSerializer instance = new EventSerializer();
		static IncomingDelegate listen;
		static bool started;

		DefaultEventDelegate activity;

		public static event DefaultEventDelegate StartingUp;
		public static event DefaultEventDelegate ShuttingDown;

		/// <summary>Raised for each packet received that names no handler, read from after its header.</summary>
		public static event IncomingDelegate Listen
		{
			add
			{
				listen += value;
				ReceiveOnTicks();
			}
			remove { listen -= value; }
		}

		static EventSerializer()
		{
			Entities.Instance.CreateEntity += delegate( Entity entity )
			{
				if( !( entity is Map ) )
					return;
				entity.Destroying += delegate( Entity sender )
				{
					ShutDown();
				};
				StartUp();
			};
		}

		public EventSerializer()
			: this( null )
		{
		}

		/// <param name="activity">Called when the map is left: the serializer's activity is over.</param>
		public EventSerializer( DefaultEventDelegate activity )
		{
			this.activity = activity;
			instance = this;
		}

		static void StartUp()
		{
			started = true;
			Network.ReadyTime = float.PositiveInfinity;
			foreach( NetConnection connection in ( (NetServer)Network.Peer ).Connections )
				if( connection.Status == NetConnectionStatus.Connected )
					Network.ReadyTime = Simulation.TickTime;
			ReceiveOnTicks();
			if( StartingUp != null )
				StartingUp();
		}

		static void ShutDown()
		{
			started = false;
			Network.ReadyTime = float.PositiveInfinity;
			if( ShuttingDown != null )
				ShuttingDown();
			DefaultEventDelegate ended = instance.activity;
			instance.activity = null;
			if( ended != null )
				ended();
		}

		static void ReceiveOnTicks()
		{
			if( EngineApp.Instance == null )
				return;
			EngineApp.Instance.Tick -= Receive;
			EngineApp.Instance.Tick += Receive;
		}

		/// <summary>Processes the packets that the other games sent, while a map runs or someone listens.</summary>
		static void Receive( float delta )
		{
			if( !started && listen == null )
				return;
			NetBuffer buffer = new NetBuffer();
			NetMessageType type;
			NetConnection sender;
			while( Network.Peer.ReadMessage( buffer, out type, out sender ) )
			{
				if( type == NetMessageType.Data )
					ProcessPacket( new IncomingPacket( buffer, sender ) );
				buffer = new NetBuffer();
			}
		}

		/// <summary>Sends the packet to every game connected.</summary>
		protected virtual void OnSend( NetBuffer buffer, float time )
		{
			NetServer server = (NetServer)Network.Peer;
			foreach( NetConnection connection in server.Connections )
				if( connection.Status == NetConnectionStatus.Connected )
					server.SendMessage( buffer, connection, NetChannel.ReliableInOrder1 );
		}

		/// <summary>Hands the packet to the handler that it names or, naming none, to the Listen handlers.</summary>
		public static void ProcessPacket( IncomingPacket packet )
		{
			float time = 0;
			string typeName = null;
			string methodName = null;
			packet.Read( ref time );
			packet.Read( ref typeName );
			packet.Read( ref methodName );

			MethodInfo handler = null;
			if( typeName != null && methodName != null )
			{
				Type type = Type.GetType( typeName, FindLoadedAssembly, null, false );
				if( type != null )
					handler = type.GetMethod( methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof( IncomingPacket ) }, null );
			}
			if( handler != null )
			{
				( (IncomingDelegate)Delegate.CreateDelegate( typeof( IncomingDelegate ), handler ) )( packet );
				return;
			}

			if( listen == null )
				return;
			int start = packet.buffer.Position;
			foreach( IncomingDelegate listener in listen.GetInvocationList() )
			{
				packet.buffer.Position = start;
				listener( packet );
			}
		}

		static Assembly FindLoadedAssembly( AssemblyName name )
		{
			foreach( Assembly assembly in AppDomain.CurrentDomain.GetAssemblies() )
				if( assembly.FullName == name.FullName )
					return assembly;
			return null;
		}

		public class OutgoingPacket
		{
			readonly NetBuffer buffer = new NetBuffer();
			readonly float time = Simulation.TickTime;

			public OutgoingPacket( IncomingDelegate handler )
			{
				buffer.Write( time );
				Write( handler.Method.DeclaringType.AssemblyQualifiedName );
				Write( handler.Method.Name );
			}

			public void Write( long value )
			{
				buffer.Write( value );
			}

			public void Write( float value )
			{
				buffer.Write( value );
			}

			public void Write( bool value )
			{
				buffer.Write( value );
			}

			/// <summary>Writes whether there is a string, then the string ("" for none).</summary>
			public void Write( string value )
			{
				buffer.Write( value != null );
				buffer.Write( value ?? "" );
			}

			public void Write( Vec3 value )
			{
				buffer.Write( value.X );
				buffer.Write( value.Y );
				buffer.Write( value.Z );
			}

			/// <summary>Writes the entity by reference: its number in the world (0 for none).</summary>
			public void Write( Entity value )
			{
				buffer.Write( (long)( value != null ? value.Identifier : 0 ) );
			}

			/// <summary>Writes the entity type by reference: its name.</summary>
			public void Write( EntityType value )
			{
				Write( value != null ? value.Name : null );
			}

			/// <summary>Sends the packet to the other games; its handler is not run here.</summary>
			public void Send()
			{
				instance.OnSend( buffer, time );
			}
		}

		public class IncomingPacket
		{
			internal readonly NetBuffer buffer;
			readonly NetConnection sender;

			internal IncomingPacket( NetBuffer buffer, NetConnection sender )
			{
				this.buffer = buffer;
				this.sender = sender;
			}

			/// <summary>The connection that the packet came from; none for a packet played back.</summary>
			public NetConnection Sender { get { return sender; } }

			public void Read( ref long value )
			{
				value = buffer.ReadInt64();
			}

			public void Read( ref float value )
			{
				value = buffer.ReadSingle();
			}

			public void Read( ref bool value )
			{
				value = buffer.ReadBoolean();
			}

			public void Read( ref string value )
			{
				bool exists = buffer.ReadBoolean();
				string text = buffer.ReadString();
				value = exists ? text : null;
			}

			public void Read( ref Vec3 value )
			{
				value = new Vec3( buffer.ReadSingle(), buffer.ReadSingle(), buffer.ReadSingle() );
			}

			/// <summary>Reads a byte count, then the bytes.</summary>
			public void Read( ref byte[] value )
			{
				value = buffer.ReadBytes( buffer.ReadInt32() );
			}

			public void Read( ref Entity value )
			{
				value = Entities.Instance.GetByIdentifier( (uint)buffer.ReadInt64() );
			}

			public void Read( ref EntityType value )
			{
				string name = null;
				Read( ref name );
				value = name != null ? EntityTypes.Instance.GetByName( name ) : null;
			}
		}

		/// <summary>Makes packets that are filled from elsewhere than the network (a replay file).</summary>
		public static class IncomingPacketFactory
		{
			public static IncomingPacket CreateIncomingPacket()
			{
				return new IncomingPacket( new NetBuffer(), null );
			}

			public static object GetIncomingPacketBuffer( IncomingPacket packet )
			{
				return packet.buffer;
			}
		}
	}
}
