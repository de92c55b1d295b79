/*
 * Runs a LAN matchmaking provider on top of the shared Lidgren peer in
 * EventSerialization.Network.Peer. OnLoggingIn hands this provider out at login. LookForGames and
 * its tick handler find games on nearby ports, AnnounceGame publishes the host's game, JoinGame
 * connects to a chosen game, and chat messages travel between the same peers. Every packet is a
 * NetBuffer with a fixed header (a float, two booleans, two strings), then an Int32 length and a
 * UTF-8 payload whose first character selects GameInfo or ChatMessage; an empty payload asks the
 * receiver for its game info. NetConnection.Tag marks connections: the prefix (application
 * identifier plus this type's full name) marks a LAN peer, and that prefix followed by game-info
 * text marks a peer whose game is known. The static current game, chat channel, broadcast timer
 * and read buffer are shared by every call.
 */
namespace Modules.Matchmaking
{
	public static partial class LAN
	{
		/// <summary>
		/// Лан провайдер.
		/// </summary>
		[GameCommon.Initializable]
		public partial class Provider : global::Matchmaking.Matchmaking.Provider
		{
			/// <summary>
			/// Иды пакетов.
			/// </summary>
			internal enum PacketType : byte
			{
				/// <summary>
				/// The payload is built as a string whose first character is '\0'. UTF-8 encodes
				/// that as a single 0 byte, so HandleMessage reads data[0] == 0 as GameInfo.
				/// </summary>
				GameInfo = 0,
				ChatMessage = 1
			}

			/// <summary>
			/// Текущая игра хоста.
			/// </summary>
			static global::Matchmaking.Matchmaking.Game currentGame;

			/// <summary>
			/// Буфер пакета.
			/// </summary>
			static readonly global::Lidgren.Network.NetBuffer packetBuffer = new global::Lidgren.Network.NetBuffer();

			/// <summary>
			/// Таймер.
			/// </summary>
			static float broadcastTimer = 0f;

			/// <summary>
			/// Канал чата.
			/// </summary>
			static string channel = "";

			/// <summary>
			/// Делегат входа в аккаунт.
			/// </summary>
			static global::Matchmaking.Matchmaking.LoggingInDelegate loggingInHandler;

			/// <summary>
			/// Конструктор.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static Provider()
			{
				// Static constructors run once per type, so this branch creates the handler on
				// that single run.
				if (loggingInHandler == null)
				{
					// A delegate to the static OnLoggingIn, kept in a field so the same instance
					// is used for the subscription.
					loggingInHandler = new global::Matchmaking.Matchmaking.LoggingInDelegate(OnLoggingIn);
				}
				// From here on, each login raised through Matchmaking.LoggingIn is answered by
				// OnLoggingIn with a new LAN provider.
				global::Matchmaking.Matchmaking.LoggingIn += loggingInHandler;
			}

			/// <summary>
			/// Лан провайдер.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public Provider()
			{
			}

			/// <summary>
			/// Пустой пакет.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static global::Lidgren.Network.NetBuffer CreateEmptyPacket()
			{
				// A fresh buffer per call, because the buffer goes to several sends and must not
				// share state with packetBuffer.
				global::Lidgren.Network.NetBuffer netBuffer;
				netBuffer = new global::Lidgren.Network.NetBuffer();
				// Writes the fixed header of 0f, false, "", false, "". ReadLanPacket reads and
				// discards exactly these five values, so every sender and reader must keep this
				// order.
				WriteSingle(netBuffer, 0f);
				WriteBoolean(netBuffer, false);
				WriteString(netBuffer, "");
				WriteBoolean(netBuffer, false);
				WriteString(netBuffer, "");
				// A payload length of 0 with no bytes after it. HandleMessage treats a zero-length
				// payload as a request and answers with its own game-info packet.
				WriteInt32(netBuffer, 0);
				return netBuffer;
			}

			/// <summary>
			/// Пакет с инфой о игре.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static global::Lidgren.Network.NetBuffer CreateGameInfoPacket()
			{
				global::Lidgren.Network.NetBuffer netBuffer;
				netBuffer = new global::Lidgren.Network.NetBuffer();
				// Writes the same five-value header as CreateEmptyPacket, so ReadLanPacket can
				// skip it.
				WriteSingle(netBuffer, 0f);
				WriteBoolean(netBuffer, false);
				WriteString(netBuffer, "");
				WriteBoolean(netBuffer, false);
				WriteString(netBuffer, "");

				// The payload is one string joined from the parts below and encoded as UTF-8.
				// Readers decode it, drop the first character and split the rest on '\0'.
				object encoding = GetUtf8Encoding();
				// The 21 parts alternate values with a decoded constant. The readers in
				// OnLookingForGamesTick and JoinGame use fields 0 to 8 as ID, name, type, map,
				// host text, max players, player count, version and password.
				object[] parts = new object[21];
				// Type marker for GameInfo. HandleMessage strips this character before it stores
				// the text in the connection tag.
				parts[0] = '\0';
				// The game ID goes first. The tick handler sorts the info strings, so the listed
				// games end up ordered by this text, and ID 0 is dropped there.
				parts[1] = currentGame.ID;
				parts[2] = TextUtilities.DecodeBase64Unicode("AAA=");
				parts[3] = currentGame.Name;
				parts[4] = TextUtilities.DecodeBase64Unicode("AAA=");
				parts[5] = currentGame.Type;
				parts[6] = TextUtilities.DecodeBase64Unicode("AAA=");
				parts[7] = currentGame.Map;
				parts[8] = TextUtilities.DecodeBase64Unicode("AAA=");
				parts[9] = IsChatActive() ? "" : ConcatObject('\u0001');
				parts[10] = GetUserName();
				parts[11] = TextUtilities.DecodeBase64Unicode("AAA=");
				parts[12] = currentGame.MaxPlayers;
				parts[13] = TextUtilities.DecodeBase64Unicode("AAA=");
				parts[14] = currentGame.NumPlayers;
				parts[15] = TextUtilities.DecodeBase64Unicode("AAA=");
				// The version comes from the entry assembly's AssemblyFileVersionAttribute, not
				// from currentGame. Indexing [0] throws if the assembly has no such attribute.
				parts[16] = GetFileVersion((global::System.Reflection.AssemblyFileVersionAttribute)((object[])GetCustomAttributes(GetEntryAssembly(), GetTypeFromHandle(typeof(global::System.Reflection.AssemblyFileVersionAttribute).TypeHandle), false))[0]);
				parts[17] = TextUtilities.DecodeBase64Unicode("AAA=");
				parts[18] = currentGame.Password;
				parts[19] = TextUtilities.DecodeBase64Unicode("AAA=");
				// The channel is the last field. SwitchChannel rebroadcasts this packet so peers
				// learn the new channel.
				parts[20] = channel;

				// data.Length counts UTF-8 bytes, not characters. The reader calls ReadBytes with
				// this count, so it must match the bytes written next.
				byte[] data = GetBytes(encoding, ConcatObjects(parts));
				WriteInt32(netBuffer, data.Length);
				WriteBytes(netBuffer, data);
				return netBuffer;
			}

			/// <summary>
			/// Обрабатывает входящий пакет.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static void OnIncomingPacket(EventSerialization.EventSerializer.IncomingPacket packet)
			{
				// Handles packets delivered through EventSerializer.Listen, which is used while
				// hosting or after joining instead of the tick loop.
				byte[] data = default(byte[]);
				try
				{
					// IncomingPacket.Read fills data with the payload bytes, without the header
					// that ReadLanPacket has to skip.
					ReadPacket(packet, ref data);
					// Tags the sender first, so a peer that just connected with the LAN hail
					// passes the tag check in HandleMessage on this same packet.
					TagLanPeer((global::Lidgren.Network.NetConnection)GetSender(packet));
					// Any exception while reading or handling is swallowed, so one bad packet only
					// drops that packet.
					CallHandleMessage(data, GetSender(packet));
				}
				catch (System.Exception)
				{
				}
			}

			/// <summary>
			/// Tags a connection that another game made with the LAN hail as a LAN peer.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static void TagLanPeer(global::Lidgren.Network.NetConnection connection)
			{
				// The prefix is the application identifier joined with this type's full name. For
				// a nested type that name has the form Modules.Matchmaking.LAN+Provider.
				object prefix = Concat2(GetApplicationIdentifier(GetConfiguration(EventSerialization.Network.Peer)), GetTypeFromHandle(typeof(LAN.Provider).TypeHandle).FullName);
				// Only untagged connections are tagged, so an existing tag that already holds game
				// info is never reset. The hail data must decode to exactly the prefix, which is
				// the text OnLookingForGamesTick sends when it connects.
				if (connection != null && connection.Tag == null && GetRemoteHailData(connection) != null && StringEquals(GetString(GetUtf8Encoding(), GetRemoteHailData(connection)), prefix))
				{
					// The bare prefix means "LAN peer, no game info yet". It lets SendToLanPeers
					// reach this connection but keeps it out of the game list.
					connection.Tag = prefix;
				}
			}

			/// <summary>
			/// Входящий пакет от игрока.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static void ReadLanPacket(global::Lidgren.Network.NetBuffer buffer, global::Lidgren.Network.NetConnection connection)
			{
				byte[] data = default(byte[]);
				try
				{
					// Discards the five header values in the order CreateEmptyPacket and the other
					// builders write them.
					ReadSingle(buffer);
					ReadBoolean(buffer);
					ReadString(buffer);
					ReadBoolean(buffer);
					ReadString(buffer);
					// Reads the Int32 length and then that many payload bytes. A length of 0 gives
					// an empty array, which HandleMessage treats as an info request.
					data = ReadBytes(buffer, ReadInt32(buffer));
					CallHandleMessage(data, connection);
				}
				catch (System.Exception)
				{
				}
			}

			/// <summary>
			/// Разбирает входящее сообщение.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static void ProcessChatMessage(string chatChannel, string message)
			{
				// An empty separator array makes string.Split split on whitespace, and consecutive
				// spaces give empty entries. For example, "a  b c d" yields "a", "", "b", "c",
				// "d".
				string[] words = (string[])Split(message, new char[0]);
				// Only a message whose second whitespace-split entry is empty is rewritten; any
				// other message is delivered unchanged.
				if (StringEquals(words[1], ""))
				{
					// Skips the first three entries by cutting their lengths and trimming
					// whitespace after each cut. For "a  b c d" the steps give "  b c d", then "b
					// c d", then " c d", then "c d". The result is a decoded constant, "a",
					// another decoded constant, then "c d".
					message = (string)Concat4(TextUtilities.DecodeBase64Unicode("LQAtAD4A"), words[0], TextUtilities.DecodeBase64Unicode("IAA="), TrimStart(Substring(TrimStart(Substring(TrimStart(Substring(message, GetLength(words[0])), new char[0]), GetLength(words[1])), new char[0]), GetLength(words[2])), new char[0]));
				}
				// Hands the text to Matchmaking.Provider.ReceiveChatMessage under the given
				// channel; SendChatMessage passes "" as the channel for its local echo.
				DeliverChatMessage(chatChannel, message);
			}

			/// <summary>
			/// Обрабатывает входящее сообщение.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static void HandleMessage(byte[] data, global::Lidgren.Network.NetConnection connection)
			{
				// Payload handler shared by OnIncomingPacket and ReadLanPacket. Exceptions inside
				// it, for example from a missing split field, are swallowed.
				PacketType packetType = default(PacketType);
				string[] parts = default(string[]);
				string text = default(string);
				try
				{
					// Connections with no string tag were never identified as LAN peers, so their
					// packets are ignored.
					if (!(connection.Tag is string))
					{
						return;
					}
					// The tag must begin with the LAN prefix; both the bare prefix and the prefix
					// followed by game info pass.
					if (!StartsWith(connection.Tag as string, Concat2(GetApplicationIdentifier(GetConfiguration(EventSerialization.Network.Peer)), GetTypeFromHandle(typeof(LAN.Provider).TypeHandle).FullName)))
					{
						return;
					}
					// An empty payload is the info request sent by LookForGames and the tick
					// handler. The reply is this side's current game-info packet, sent only to the
					// asking connection.
					if (data.Length == 0)
					{
						SendToConnection(EventSerialization.Network.Peer, GetGameInfoPacket(), connection, global::Lidgren.Network.NetChannel.ReliableInOrder1);
						return;
					}
					// The first byte chooses the packet kind. Any byte other than 0 or 1 falls
					// through to the return below.
					packetType = (PacketType)data[0];
					if (packetType == PacketType.GameInfo)
					{
						// Stores the game info in the tag as prefix plus the decoded text without
						// its type character. The tick handler and JoinGame read games back from
						// this tag, so the latest GameInfo packet replaces any earlier one.
						connection.Tag = Concat3(GetApplicationIdentifier(GetConfiguration(EventSerialization.Network.Peer)), GetTypeFromHandle(typeof(LAN.Provider).TypeHandle).FullName, Substring(GetString(GetUtf8Encoding(), data), 1));
					}
					// A GameInfo packet also ends here, after its tag update.
					if (packetType != PacketType.ChatMessage)
					{
						return;
					}
					// Splitting on new char[1], which holds '\0', gives the channel in parts[0]
					// and the message in parts[1], as SendChatMessage lays them out.
					parts = (string[])Split(Substring(GetString(GetUtf8Encoding(), data), 1), new char[1]);
					// Messages for any channel other than the local one are dropped.
					if (!StringEquals(parts[0], channel))
					{
						return;
					}
					// Takes the text after the first occurrence of the decoded marker constant.
					// SendChatMessage inserts that constant after the sender name, so this leaves
					// the typed text.
					text = (string)Substring(parts[1], IndexOf(parts[1], TextUtilities.DecodeBase64Unicode("XQA6ACAA")) + GetLength(TextUtilities.DecodeBase64Unicode("XQA6ACAA")));
					// CheckForPrivateChatMessage may change or empty the text; an empty result
					// stops the message here.
					global::Matchmaking.Matchmaking.Provider.CheckForPrivateChatMessage(ref text);
					if (IsNullOrEmpty(text))
					{
						return;
					}
					// The full message in parts[1], not the trimmed text, is what goes on for
					// display.
					CallProcessChatMessage(parts[0], parts[1]);
				}
				catch (System.Exception)
				{
				}
			}

			/// <summary>
			/// Рассылает пакет игрокам на лане.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static void SendToLanPeers(global::Lidgren.Network.NetBuffer buffer)
			{
				// Peer is cast to NetServer to list every connection, both the ones this side
				// opened and the ones it accepted.
				foreach (global::Lidgren.Network.NetConnection item in ((global::Lidgren.Network.NetServer)EventSerialization.Network.Peer).Connections)
				{
					// Disconnecting or handshaking connections are skipped, so a send goes only to
					// connections in the Connected state.
					if (GetStatus(item) != global::Lidgren.Network.NetConnectionStatus.Connected)
					{
						continue;
					}
					// Only tagged connections get LAN packets; other users of the shared peer are
					// left alone.
					if (!(item.Tag is string))
					{
						continue;
					}
					// The prefix check admits both bare LAN peers and peers with known game info.
					if (!StartsWith(item.Tag as string, Concat2(GetApplicationIdentifier(GetConfiguration(EventSerialization.Network.Peer)), GetTypeFromHandle(typeof(LAN.Provider).TypeHandle).FullName)))
					{
						continue;
					}
					// ReliableInOrder1 gives reliable, ordered delivery on Lidgren channel 1, so a
					// peer sees this side's info and chat updates in the order they were sent.
					SendToConnection(EventSerialization.Network.Peer, buffer, item, global::Lidgren.Network.NetChannel.ReliableInOrder1);
				}
			}

			/// <summary>
			/// Ищет сервера.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override void LookForGames()
			{
				try
				{
					// The engine app can be absent; then discovery and the broadcasts below still
					// run, but no tick handler reads replies.
					if (GetEngineApp() != null)
					{
						// Removing before adding keeps a single subscription. Delegates to the
						// same static method compare equal, so repeated calls do not stack
						// handlers.
						RemoveTickHandler(GetEngineApp(), new Engine.EngineApp.TickDelegate(OnLookingForGamesTick));
						AddTickHandler(GetEngineApp(), new Engine.EngineApp.TickDelegate(OnLookingForGamesTick));
					}
					// Stops OnIncomingPacket while looking, so the tick handler is the only reader
					// of incoming messages.
					RemoveListenHandler(new EventSerialization.EventSerializer.IncomingDelegate(OnIncomingPacket));
					// Sends discovery to the configured port and, below, to the ports one and two
					// above and below it. This lets several instances on the same machine, on
					// neighbouring ports, find each other.
					DiscoverLocalPeers(EventSerialization.Network.Peer, GetPort(GetConfiguration(EventSerialization.Network.Peer)));
					DiscoverLocalPeers(EventSerialization.Network.Peer, GetPort(GetConfiguration(EventSerialization.Network.Peer)) + 1);
					DiscoverLocalPeers(EventSerialization.Network.Peer, GetPort(GetConfiguration(EventSerialization.Network.Peer)) - 1);
					DiscoverLocalPeers(EventSerialization.Network.Peer, GetPort(GetConfiguration(EventSerialization.Network.Peer)) + 2);
					DiscoverLocalPeers(EventSerialization.Network.Peer, GetPort(GetConfiguration(EventSerialization.Network.Peer)) - 2);
					// An empty packet asks every tagged peer to resend its game info.
					CallSendToLanPeers(GetEmptyPacket());
					// Resets this side's game to one with ID 0 and empty texts. Readers drop games
					// with ID 0, so this takes any game this side announced off their lists.
					currentGame = (global::Matchmaking.Matchmaking.Game)NewGame(0u, "", 0u, "", "", 0, 0, "", "", false);
					// Broadcasts the blank game so peers update their tags straight away.
					CallSendToLanPeers(GetGameInfoPacket());
				}
				catch (System.Exception)
				{
				}
			}

			/// <summary>
			/// Seconds between two searches for the games on this machine's ports.
			/// </summary>
			const float BroadcastInterval = 1f;

			/// <summary>
			/// While looking for games: searches the ports again when the broadcast timer runs out;
			/// connects to the games found as a LAN peer and asks for their info (an empty packet);
			/// reads the LAN packets; keeps the games found, in order.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static void OnLookingForGamesTick(float delta)
			{
				// Tick handler subscribed by LookForGames and removed by AnnounceGame, JoinGame
				// and Shutdown. Exceptions are swallowed, so a failure only skips the rest of that
				// tick.
				try
				{
					// The same prefix used for the hail data and the tag checks.
					object prefix = Concat2(GetApplicationIdentifier(GetConfiguration(EventSerialization.Network.Peer)), GetTypeFromHandle(typeof(LAN.Provider).TypeHandle).FullName);
					// Decrements by the engine's Entity.TickDelta rather than the delta argument.
					// The timer starts at 0, so the first tick sends discovery straight away.
					broadcastTimer -= GetTickDelta();
					if (broadcastTimer <= 0f)
					{
						// Rearms for one second. With a 0.3 s tick, for example, discovery repeats
						// about every fourth tick.
						broadcastTimer = BroadcastInterval;
						// Covers the same five ports as LookForGames, from the configured port
						// minus 2 to plus 2.
						for (int n = -2; n <= 2; n++)
						{
							DiscoverLocalPeers(EventSerialization.Network.Peer, GetPort(GetConfiguration(EventSerialization.Network.Peer)) + n);
						}
					}

					global::Lidgren.Network.NetMessageType type;
					global::Lidgren.Network.NetConnection sender;
					// The shared buffer is reset before each read so every message starts from an
					// empty buffer.
					ResetBuffer(packetBuffer);
					// Drains every message queued on the peer during this tick.
					while (EventSerialization.Network.Peer.ReadMessage(packetBuffer, out type, out sender))
					{
						// A discovery reply carries the responder's endpoint in the buffer.
						if (type == global::Lidgren.Network.NetMessageType.ServerDiscovered)
						{
							// Connects to the responder with the prefix as UTF-8 hail data. The
							// other side's TagLanPeer compares that hail with its own prefix to
							// tag this connection.
							sender = (global::Lidgren.Network.NetConnection)ConnectPeer(EventSerialization.Network.Peer, ReadIPEndPoint(packetBuffer), GetBytes(GetUtf8Encoding(), prefix));
							// Keeps an existing tag, so a connection that already carries game
							// info does not lose it when discovered again.
							if (sender.Tag == null)
							{
								sender.Tag = prefix;
							}
							// Asks the new peer for its game info right away; the reply comes
							// through ReadLanPacket and HandleMessage.
							SendToConnection(EventSerialization.Network.Peer, GetEmptyPacket(), sender, global::Lidgren.Network.NetChannel.ReliableInOrder1);
						}
						else
						{
							// Tagging first lets a peer that connected in with the LAN hail pass
							// the tag check inside HandleMessage.
							TagLanPeer(sender);
							CallReadLanPacket(packetBuffer, sender);
						}
						// Clears the buffer before the next read; without this the next message
						// would follow leftover data.
						ResetBuffer(packetBuffer);
					}

					// Rebuilds the game list from connection tags on every tick, so games of
					// dropped connections vanish on the next tick.
					global::System.Collections.Generic.List<string> infos = new global::System.Collections.Generic.List<string>();
					foreach (global::Lidgren.Network.NetConnection item in ((global::Lidgren.Network.NetServer)EventSerialization.Network.Peer).Connections)
					{
						// Takes only connected LAN peers whose tag is longer than the bare prefix,
						// meaning a GameInfo packet has been received from them.
						if (GetStatus(item) == global::Lidgren.Network.NetConnectionStatus.Connected && item.Tag is string && StartsWith(item.Tag, prefix) && StringNotEquals(item.Tag, prefix))
						{
							// Cutting the prefix length leaves the game-info text as HandleMessage
							// stored it.
							infos.Add((string)Substring(item.Tag, GetLength(prefix)));
						}
					}
					// List<string>.Sort uses the default string comparer, so games are ordered by
					// the text of their info, whose first field is the ID.
					SortStrings(infos);
					global::System.Collections.Generic.List<global::Matchmaking.Matchmaking.Game> games = new global::System.Collections.Generic.List<global::Matchmaking.Matchmaking.Game>();
					foreach (string info in infos)
					{
						// Fields are split on '\0', as held by new char[1].
						string[] fields = (string[])Split(info, new char[1]);
						// Builds a game from fields 0 to 7, with an empty password and inProgress
						// false. uint.Parse and int.Parse throw on non-numeric text, which ends
						// this tick before Games is set.
						global::Matchmaking.Matchmaking.Game game = (global::Matchmaking.Matchmaking.Game)NewGame(ParseUInt32(fields[0]), fields[1], ParseUInt32(fields[2]), fields[3], fields[4], ParseInt32(fields[5]), ParseInt32(fields[6]), fields[7], "", false);
						// ID 0 is the blank game that LookForGames and CancelGame broadcast, so
						// hosts without an open game are not listed.
						if (game.ID != 0)
						{
							games.Add(game);
						}
					}
					// Replaces Games with the sorted list on every completed tick.
					Games = (global::Matchmaking.Matchmaking.Game[])GamesToArray(games);
				}
				catch (System.Exception)
				{
				}
			}

			/// <summary>
			/// Анонсирует игру.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override uint AnnounceGame(uint gameID, string gameName, string gamePassword, uint type, int map, string mapName, int minPlayers, int maxPlayers, global::System.Collections.ObjectModel.ReadOnlyCollection<uint> players)
			{
				try
				{
					// Stops the looking-for-games loop; from here on EventSerializer delivers
					// packets through OnIncomingPacket.
					Engine.EngineApp.Instance.Tick -= new Engine.EngineApp.TickDelegate(OnLookingForGamesTick);
					// Removing before adding leaves exactly one Listen subscription for
					// OnIncomingPacket.
					EventSerialization.EventSerializer.Listen -= new EventSerialization.EventSerializer.IncomingDelegate(OnIncomingPacket);
					EventSerialization.EventSerializer.Listen += new EventSerialization.EventSerializer.IncomingDelegate(OnIncomingPacket);
					// ID 0 means a new game. Random.Next(1, int.MaxValue) gives 1 to int.MaxValue
					// - 1, so the ID is never 0 and readers do not filter it out.
					if (gameID == 0)
					{
						// A new Random per call is seeded from the clock.
						gameID = (uint)new global::System.Random().Next(1, int.MaxValue);
					}
					// A null name or password keeps the value of the previous game. The host text,
					// version and the int map are not passed; mapName is used as the map, and
					// players.Count as the player count.
					currentGame = global::Matchmaking.Matchmaking.Provider.GamePrivateInterface.CreateGame(gameID, gameName ?? currentGame.Name, type, mapName, "", maxPlayers, players.Count, "", gamePassword ?? currentGame.Password, false);
					// Broadcasts the new game to every tagged peer; peers looking for games add it
					// to their lists on their next tick.
					SendToLanPeers(CreateGameInfoPacket());
				}
				catch (System.Exception)
				{
				}
				// Returns the ID even if a step above threw, including an ID that was just
				// generated.
				return gameID;
			}

			/// <summary>
			/// Делает запрос на подключение.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override bool JoinGame(uint id, string gamePassword)
			{
				bool result = false;
				try
				{
					// Broadcasts this side's current game info before leaving the search.
					CallSendToLanPeers(GetGameInfoPacket());
					// Stops the search tick and reinstalls OnIncomingPacket as the only packet
					// reader, as AnnounceGame does.
					RemoveTickHandler(GetEngineApp(), new Engine.EngineApp.TickDelegate(OnLookingForGamesTick));
					RemoveListenHandler(new EventSerialization.EventSerializer.IncomingDelegate(OnIncomingPacket));
					AddListenHandler(new EventSerialization.EventSerializer.IncomingDelegate(OnIncomingPacket));
					string[] fields;
					bool disconnected;
					foreach (global::Lidgren.Network.NetConnection item in ((global::Lidgren.Network.NetServer)EventSerialization.Network.Peer).Connections)
					{
						// Looks only at connected LAN peers that have sent game info, matching the
						// filter in OnLookingForGamesTick.
						if (GetStatus(item) == global::Lidgren.Network.NetConnectionStatus.Connected && item.Tag is string && StartsWith(item.Tag as string, Concat2(GetApplicationIdentifier(GetConfiguration(EventSerialization.Network.Peer)), GetTypeFromHandle(typeof(LAN.Provider).TypeHandle).FullName)) && StringNotEquals(item.Tag, Concat2(GetApplicationIdentifier(GetConfiguration(EventSerialization.Network.Peer)), GetTypeFromHandle(typeof(LAN.Provider).TypeHandle).FullName)))
						{
							// Splits the stored game-info text on '\0', the same layout
							// OnLookingForGamesTick parses.
							fields = (string[])Split(Substring(item.Tag as string, GetLength(Concat2(GetApplicationIdentifier(GetConfiguration(EventSerialization.Network.Peer)), GetTypeFromHandle(typeof(LAN.Provider).TypeHandle).FullName))), new char[1]);
							// The given password must equal field 8, the host's password; string
							// == is true when both are null.
							if (StringEquals(gamePassword, fields[8]))
							{
								// Builds the game the same way as the tick handler, so a
								// non-numeric field throws and ends the join with false.
								global::Matchmaking.Matchmaking.Game game = (global::Matchmaking.Matchmaking.Game)NewGame(ParseUInt32(fields[0]), fields[1], ParseUInt32(fields[2]), fields[3], fields[4], ParseInt32(fields[5]), ParseInt32(fields[6]), fields[7], "", false);
								// Besides matching the requested ID, the game must not be the
								// blank ID 0 game.
								if (game.ID != 0 && game.ID == id)
								{
									// Drops the LAN connection to the host before joining it, with
									// an empty reason and no linger time.
									DisconnectConnection(item, "", 0f);
									try
									{
										disconnected = false;
										// Polls every 100 ms until the host's connection is no
										// longer listed, blocking the calling thread for that
										// long.
										while (!disconnected)
										{
											disconnected = true;
											foreach (global::Lidgren.Network.NetConnection current in ((global::Lidgren.Network.NetServer)EventSerialization.Network.Peer).Connections)
											{
												if (current == item)
												{
													disconnected = false;
													// Sleeps and then rescans from the start, since the
													// connection list may change between scans.
													Sleep(100);
													break;
												}
											}
										}
									}
									catch (System.Exception)
									{
									}
									// Success is set once the wait ends, before the game
									// connection is started.
									result = true;
									// Joins through Matchmaking.Connect with the host endpoint as
									// text, which is the address the LAN connection used.
									ConnectToServer(GetRemoteEndpoint(item).ToString());
									break;
								}
							}
						}
					}
				}
				catch (System.Exception)
				{
				}
				// False when no matching game was found or a step threw.
				return result;
			}

			/// <summary>
			/// Старт игры.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override bool StartGame()
			{
				// Starting the game clears the LAN listing through CancelGame, so peers stop
				// showing a game that is already running. Returns true once CancelGame returns.
				CallCancelGame(this);
				return true;
			}

			/// <summary>
			/// Отменяет создание/вход в игру.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override bool CancelGame()
			{
				// Puts back the blank ID 0 game, which readers filter out of their lists.
				currentGame = (global::Matchmaking.Matchmaking.Game)NewGame(0u, "", 0u, "", "", 0, 0, "", "", false);
				// Pushes the blank info to every tagged peer straight away.
				CallSendToLanPeers(GetGameInfoPacket());
				return true;
			}

			/// <summary>
			/// Старт чата.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override bool StartChat()
			{
				// No setup is needed, since chat goes over the LAN connections that already exist.
				return true;
			}

			/// <summary>
			/// Отправляет сообщение в чат.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override void SendChatMessage(string message, uint rgba)
			{
				global::Lidgren.Network.NetBuffer netBuffer = default(global::Lidgren.Network.NetBuffer);
				byte[] data = default(byte[]);
				string[] fields = default(string[]);
				string text = default(string);

				// Wraps the text with the user name between two decoded constants. Receivers find
				// the typed text after the second constant.
				message = (string)Concat4(TextUtilities.DecodeBase64Unicode("WwA="), GetUserName(), TextUtilities.DecodeBase64Unicode("XQA6ACAA"), message);

				netBuffer = new global::Lidgren.Network.NetBuffer();
				// Writes the same five-value header as the other packets, so ReadLanPacket can
				// skip it.
				WriteSingle(netBuffer, 0f);
				WriteBoolean(netBuffer, false);
				WriteString(netBuffer, "");
				WriteBoolean(netBuffer, false);
				WriteString(netBuffer, "");

				object encoding = GetUtf8Encoding();
				object[] parts = new object[4];
				// Marks the payload as ChatMessage, which UTF-8 encodes as byte 1.
				parts[0] = '\u0001';
				// The channel comes first so receivers on other channels drop the message.
				parts[1] = channel;
				// Receivers split the payload text on '\0' to separate the channel from the
				// message.
				parts[2] = TextUtilities.DecodeBase64Unicode("AAA=");
				// The message as built above, with the sender name included.
				parts[3] = message;
				data = GetBytes(encoding, ConcatObjects(parts));
				WriteInt32(netBuffer, data.Length);
				WriteBytes(netBuffer, data);
				// Sends to every connected LAN peer; this side gets no copy over the network.
				CallSendToLanPeers(netBuffer);

				// Parses the encoded payload the same way HandleMessage does, so the local echo
				// passes the same private-message check.
				fields = (string[])Split(Substring(GetString(GetUtf8Encoding(), data), 1), new char[1]);
				// Takes the typed text after the decoded marker constant for the check below.
				text = (string)Substring(fields[1], IndexOf(fields[1], TextUtilities.DecodeBase64Unicode("XQA6ACAA")) + GetLength(TextUtilities.DecodeBase64Unicode("XQA6ACAA")));
				// May change or empty the text. An empty result stops the local echo, while the
				// broadcast has already gone out.
				global::Matchmaking.Matchmaking.Provider.CheckForPrivateChatMessage(ref text);
				// Nothing is shown locally when the check leaves no text.
				if (IsNullOrEmpty(text))
				{
					return;
				}
				// Echoes the full message under the empty channel name instead of the current
				// channel.
				CallProcessChatMessage("", message);
			}

			/// <summary>
			/// Сменяет канал.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override void SwitchChannel(string channel)
			{
				// The new channel filters incoming chat in HandleMessage and is sent as the last
				// game-info field.
				Provider.channel = channel;
				// Rebroadcasts game info so peers see the channel change.
				CallSendToLanPeers(GetGameInfoPacket());
			}

			/// <summary>
			/// Делает отключение.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public override void Shutdown()
			{
				// Removes the search tick only when the engine app exists; removing a handler that
				// is not subscribed does nothing.
				if (GetEngineApp() != null)
				{
					RemoveTickHandler(GetEngineApp(), new Engine.EngineApp.TickDelegate(OnLookingForGamesTick));
				}
				// Unsubscribes the packet handler so packets stop reaching this provider after
				// shutdown.
				RemoveListenHandler(new EventSerialization.EventSerializer.IncomingDelegate(OnIncomingPacket));
				// The base provider's own shutdown runs after the LAN handlers are gone.
				base.Shutdown();
			}

			/// <summary>
			/// Обрабатывает вход в аккаунт.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			static void OnLoggingIn(string userName, string password, string service, string server, uint port, out global::Matchmaking.Matchmaking.Provider provider, out uint userID, out bool result)
			{
				// Ignores the user name, password, service, server and port and always hands out a
				// new LAN provider.
				provider = new LAN.Provider();
				// LAN play has no accounts, so the user ID is 0.
				userID = 0u;
				// Each login resets the chat channel to Matchmaking.DefaultChannel.
				channel = (string)GetDefaultChannel();
				// Login always succeeds.
				result = true;
			}

			/// <summary>
			/// Пишет число.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void WriteSingle(object buffer, float value)
			{
				((global::Lidgren.Network.NetBuffer)buffer).Write(value);
			}

			/// <summary>
			/// Пишет флаг.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void WriteBoolean(object buffer, bool value)
			{
				((global::Lidgren.Network.NetBuffer)buffer).Write(value);
			}

			/// <summary>
			/// Пишет строку.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void WriteString(object buffer, object value)
			{
				((global::Lidgren.Network.NetBuffer)buffer).Write((string)value);
			}

			/// <summary>
			/// Возвращает кодировку UTF-8.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetUtf8Encoding()
			{
				// The one encoding for every payload, hail and tag text; senders and readers must
				// agree on it for lengths and the first type byte to match.
				return global::System.Text.Encoding.UTF8;
			}

			/// <summary>
			/// Проверяет, активен ли чат.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool IsChatActive()
			{
				return global::Matchmaking.Matchmaking.Provider.ChatActive;
			}

			/// <summary>
			/// Склеивает объект в строку.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConcatObject(object value)
			{
				return string.Concat(value);
			}

			/// <summary>
			/// Возвращает имя пользователя.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetUserName()
			{
				return global::Matchmaking.Matchmaking.Provider.UserName;
			}

			/// <summary>
			/// Возвращает запускаемую сборку.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetEntryAssembly()
			{
				return global::System.Reflection.Assembly.GetEntryAssembly();
			}

			/// <summary>
			/// Возвращает тип по хэндлу.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static global::System.Type GetTypeFromHandle(global::System.RuntimeTypeHandle handle)
			{
				return global::System.Type.GetTypeFromHandle(handle);
			}

			/// <summary>
			/// Возвращает атрибуты сборки.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetCustomAttributes(object assembly, global::System.Type attributeType, bool inherit)
			{
				return ((global::System.Reflection.Assembly)assembly).GetCustomAttributes(attributeType, inherit);
			}

			/// <summary>
			/// Возвращает версию файла.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetFileVersion(object attribute)
			{
				return ((global::System.Reflection.AssemblyFileVersionAttribute)attribute).Version;
			}

			/// <summary>
			/// Склеивает строки.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConcatObjects(object values)
			{
				return string.Concat((object[])values);
			}

			/// <summary>
			/// Кодирует строку в байты.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static byte[] GetBytes(object encoding, object text)
			{
				return ((global::System.Text.Encoding)encoding).GetBytes((string)text);
			}

			/// <summary>
			/// Пишет целое число.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void WriteInt32(object buffer, int value)
			{
				((global::Lidgren.Network.NetBuffer)buffer).Write(value);
			}

			/// <summary>
			/// Пишет байты.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void WriteBytes(object buffer, byte[] value)
			{
				((global::Lidgren.Network.NetBuffer)buffer).Write(value);
			}

			/// <summary>
			/// Получает значение.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static float GetTickDelta()
			{
				// The engine's tick time, used for the broadcast timer in place of the tick
				// argument.
				return Engine.EntitySystem.Entity.TickDelta;
			}

			/// <summary>
			/// Возвращает конфигурацию сети.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetConfiguration(object peer)
			{
				return ((global::Lidgren.Network.NetBase)peer).Configuration;
			}

			/// <summary>
			/// Возвращает идентификатор приложения.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetApplicationIdentifier(object configuration)
			{
				return ((global::Lidgren.Network.NetConfiguration)configuration).ApplicationIdentifier;
			}

			/// <summary>
			/// Складывает строки.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object Concat3(object first, object second, object third)
			{
				return string.Concat((string)first, (string)second, (string)third);
			}

			/// <summary>
			/// Сравнивает строки.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool StringEquals(object first, object second)
			{
				// Ordinal string equality; two nulls are equal and null differs from any string.
				return (string)first == (string)second;
			}

			/// <summary>
			/// Возвращает статус соединения.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static global::Lidgren.Network.NetConnectionStatus GetStatus(object connection)
			{
				return ((global::Lidgren.Network.NetConnection)connection).Status;
			}

			/// <summary>
			/// Складывает строки.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object Concat2(object first, object second)
			{
				return string.Concat((string)first, (string)second);
			}

			/// <summary>
			/// Создаёт пустой пакет.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetEmptyPacket()
			{
				return CreateEmptyPacket();
			}

			/// <summary>
			/// Отправляет пакет соединению.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void SendToConnection(object server, object buffer, object connection, global::Lidgren.Network.NetChannel netChannel)
			{
				((global::Lidgren.Network.NetServer)server).SendMessage((global::Lidgren.Network.NetBuffer)buffer, (global::Lidgren.Network.NetConnection)connection, netChannel);
			}

			/// <summary>
			/// Создаёт пакет с инфой о игре.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetGameInfoPacket()
			{
				return CreateGameInfoPacket();
			}

			/// <summary>
			/// Проверяет начало строки.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool StartsWith(object text, object prefix)
			{
				// Uses the current culture's comparison, as String.StartsWith(string) does without
				// a StringComparison argument.
				return ((string)text).StartsWith((string)prefix);
			}

			/// <summary>
			/// Ищет подстроку.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int IndexOf(object text, object value)
			{
				// Returns -1 when the text is absent. The callers then add the marker length and
				// cut from that position.
				return ((string)text).IndexOf((string)value);
			}

			/// <summary>
			/// Ищет подстроку с конца.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int LastIndexOf(object text, object value)
			{
				return ((string)text).LastIndexOf((string)value);
			}

			/// <summary>
			/// Разбивает строку.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object Split(object text, char[] separators)
			{
				// An empty array splits on whitespace, and new char[1] splits on '\0'. Both keep
				// empty entries.
				return ((string)text).Split(separators);
			}

			/// <summary>
			/// Проверяет строку на пустоту.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool IsNullOrEmpty(object text)
			{
				// Null and "" both count as empty, which is how the chat code drops cleared
				// private messages.
				return string.IsNullOrEmpty((string)text);
			}

			/// <summary>
			/// Сортирует список.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void SortStrings(object list)
			{
				((global::System.Collections.Generic.List<string>)list).Sort();
			}

			/// <summary>
			/// Преобразует список в массив.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object StringsToArray(object list)
			{
				return ((global::System.Collections.Generic.List<string>)list).ToArray();
			}

			/// <summary>
			/// Возвращает длину строки.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int GetLength(object text)
			{
				return ((string)text).Length;
			}

			/// <summary>
			/// Возвращает подстроку.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object Substring(object text, int startIndex)
			{
				// Throws when startIndex is past the end of the text; the callers catch it.
				return ((string)text).Substring(startIndex);
			}

			/// <summary>
			/// Сравнивает строки на неравенство.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool StringNotEquals(object first, object second)
			{
				return (string)first != (string)second;
			}

			/// <summary>
			/// Разбирает беззнаковое число.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static uint ParseUInt32(object text)
			{
				// Throws FormatException or OverflowException for text that is not a number in
				// range; every caller runs inside a try block.
				return uint.Parse((string)text);
			}

			/// <summary>
			/// Разбирает число.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int ParseInt32(object text)
			{
				// Same rules as ParseUInt32, for the signed player counts.
				return int.Parse((string)text);
			}

			/// <summary>
			/// Создаёт игру.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object NewGame(uint id, object name, uint type, object map, object hostName, int maxPlayers, int numPlayers, object version, object password, bool inProgress)
			{
				// Every game object goes through
				// Matchmaking.Provider.GamePrivateInterface.CreateGame, both blank games and games
				// parsed from tags.
				return global::Matchmaking.Matchmaking.Provider.GamePrivateInterface.CreateGame(id, (string)name, type, (string)map, (string)hostName, maxPlayers, numPlayers, (string)version, (string)password, inProgress);
			}

			/// <summary>
			/// Преобразует список игр в массив.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GamesToArray(object list)
			{
				return ((global::System.Collections.Generic.List<global::Matchmaking.Matchmaking.Game>)list).ToArray();
			}

			/// <summary>
			/// Читает адрес.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ReadIPEndPoint(object buffer)
			{
				// Reads the endpoint that a discovery reply carries.
				return ((global::Lidgren.Network.NetBuffer)buffer).ReadIPEndPoint();
			}

			/// <summary>
			/// Подключается к адресу.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ConnectPeer(object peer, object endPoint, byte[] hailData)
			{
				// Opens the connection with the given hail data, which the other side reads as
				// RemoteHailData in TagLanPeer.
				return ((global::Lidgren.Network.NetPeer)peer).Connect((global::System.Net.IPEndPoint)endPoint, hailData);
			}

			/// <summary>
			/// Возвращает удалённый адрес.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetRemoteEndpoint(object connection)
			{
				return ((global::Lidgren.Network.NetConnection)connection).RemoteEndpoint;
			}

			/// <summary>
			/// Возвращает данные приветствия.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static byte[] GetRemoteHailData(object connection)
			{
				// The hail data the remote side sent when it connected; used to tell LAN peers
				// from other connections.
				return ((global::Lidgren.Network.NetConnection)connection).RemoteHailData;
			}

			/// <summary>
			/// Декодирует байты в строку.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetString(object encoding, byte[] data)
			{
				// Decodes UTF-8 bytes. A first byte of 0 or 1 becomes the one character that later
				// Substring(…, 1) calls remove.
				return ((global::System.Text.Encoding)encoding).GetString(data);
			}

			/// <summary>
			/// Читает пакет от игрока.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void CallReadLanPacket(object buffer, object connection)
			{
				// Casts the untyped buffer and connection for ReadLanPacket.
				ReadLanPacket((global::Lidgren.Network.NetBuffer)buffer, (global::Lidgren.Network.NetConnection)connection);
			}

			/// <summary>
			/// Сбрасывает буфер.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void ResetBuffer(object buffer)
			{
				((global::Lidgren.Network.NetBuffer)buffer).Reset();
			}

			/// <summary>
			/// Читает данные пакета.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void ReadPacket(object packet, ref byte[] data)
			{
				((EventSerialization.EventSerializer.IncomingPacket)packet).Read(ref data);
			}

			/// <summary>
			/// Возвращает отправителя пакета.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetSender(object packet)
			{
				// The connection a packet came from, used for tagging and for answering info
				// requests.
				return ((EventSerialization.EventSerializer.IncomingPacket)packet).Sender;
			}

			/// <summary>
			/// Обрабатывает входящее сообщение.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void CallHandleMessage(byte[] data, object connection)
			{
				// Casts the untyped connection for HandleMessage.
				HandleMessage(data, (global::Lidgren.Network.NetConnection)connection);
			}

			/// <summary>
			/// Читает число.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static float ReadSingle(object buffer)
			{
				return ((global::Lidgren.Network.NetBuffer)buffer).ReadSingle();
			}

			/// <summary>
			/// Читает флаг.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool ReadBoolean(object buffer)
			{
				return ((global::Lidgren.Network.NetBuffer)buffer).ReadBoolean();
			}

			/// <summary>
			/// Читает строку.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object ReadString(object buffer)
			{
				return ((global::Lidgren.Network.NetBuffer)buffer).ReadString();
			}

			/// <summary>
			/// Читает целое число.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int ReadInt32(object buffer)
			{
				return ((global::Lidgren.Network.NetBuffer)buffer).ReadInt32();
			}

			/// <summary>
			/// Читает байты.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static byte[] ReadBytes(object buffer, int count)
			{
				// Reads the number of bytes given by the payload length prefix.
				return ((global::Lidgren.Network.NetBuffer)buffer).ReadBytes(count);
			}

			/// <summary>
			/// Обрезает начало строки.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object TrimStart(object text, char[] trimChars)
			{
				// An empty array trims leading whitespace, which ProcessChatMessage uses between
				// words.
				return ((string)text).TrimStart(trimChars);
			}

			/// <summary>
			/// Складывает строки.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object Concat4(object first, object second, object third, object fourth)
			{
				return string.Concat((string)first, (string)second, (string)third, (string)fourth);
			}

			/// <summary>
			/// Передаёт сообщение в чат.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void DeliverChatMessage(object chatChannel, object message)
			{
				// Passes the chat text on to Matchmaking.Provider.ReceiveChatMessage with its
				// channel.
				global::Matchmaking.Matchmaking.Provider.ReceiveChatMessage((string)chatChannel, (string)message);
			}

			/// <summary>
			/// Разбирает входящее сообщение.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void CallProcessChatMessage(object chatChannel, object message)
			{
				ProcessChatMessage((string)chatChannel, (string)message);
			}

			/// <summary>
			/// Возвращает приложение движка.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetEngineApp()
			{
				// May return null; callers check it before touching tick subscriptions.
				return Engine.EngineApp.Instance;
			}

			/// <summary>
			/// Отписывается от тика.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void RemoveTickHandler(object engineApp, object handler)
			{
				((Engine.EngineApp)engineApp).Tick -= (Engine.EngineApp.TickDelegate)handler;
			}

			/// <summary>
			/// Подписывается на тик.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void AddTickHandler(object engineApp, object handler)
			{
				((Engine.EngineApp)engineApp).Tick += (Engine.EngineApp.TickDelegate)handler;
			}

			/// <summary>
			/// Отписывается от входящих пакетов.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void RemoveListenHandler(object handler)
			{
				// Removing a delegate that is not subscribed leaves the event unchanged, so
				// callers can remove before they add.
				EventSerialization.EventSerializer.Listen -= (EventSerialization.EventSerializer.IncomingDelegate)handler;
			}

			/// <summary>
			/// Возвращает порт.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static int GetPort(object configuration)
			{
				// The base port for discovery; the provider also probes the two ports on either
				// side of it.
				return ((global::Lidgren.Network.NetConfiguration)configuration).Port;
			}

			/// <summary>
			/// Ищет пиров на лане.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void DiscoverLocalPeers(object peer, int port)
			{
				((global::Lidgren.Network.NetPeer)peer).DiscoverLocalPeers(port);
			}

			/// <summary>
			/// Рассылает пакет игрокам на лане.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void CallSendToLanPeers(object buffer)
			{
				// Casts the untyped buffer for SendToLanPeers.
				SendToLanPeers((global::Lidgren.Network.NetBuffer)buffer);
			}

			/// <summary>
			/// Подписывается на входящие пакеты.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void AddListenHandler(object handler)
			{
				// Callers remove the handler first, so OnIncomingPacket stays subscribed at most
				// once.
				EventSerialization.EventSerializer.Listen += (EventSerialization.EventSerializer.IncomingDelegate)handler;
			}

			/// <summary>
			/// Разрывает соединение.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void DisconnectConnection(object connection, object reason, float lingerSeconds)
			{
				((global::Lidgren.Network.NetConnection)connection).Disconnect((string)reason, lingerSeconds);
			}

			/// <summary>
			/// Ждёт заданное время.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void Sleep(int milliseconds)
			{
				// Blocks the calling thread; JoinGame uses it while waiting for the host
				// connection to close.
				global::System.Threading.Thread.Sleep(milliseconds);
			}

			/// <summary>
			/// Подключается к серверу.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void ConnectToServer(object address)
			{
				// Joins the game server at the given address text.
				global::Matchmaking.Matchmaking.Connect((string)address);
			}

			/// <summary>
			/// Отменяет игру.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static bool CallCancelGame(object provider)
			{
				// Dispatches through the virtual CancelGame, so StartGame runs this provider's
				// override.
				return ((global::Matchmaking.Matchmaking.Provider)provider).CancelGame();
			}

			/// <summary>
			/// Делает отключение.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static void CallShutdown(object provider)
			{
				((global::Matchmaking.Matchmaking.Provider)provider).Shutdown();
			}

			/// <summary>
			/// Возвращает канал по умолчанию.
			/// </summary>
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			internal static object GetDefaultChannel()
			{
				// The channel that OnLoggingIn sets at each login.
				return global::Matchmaking.Matchmaking.DefaultChannel;
			}
		}
	}
}
