/*
 * Plays back a replay file that the recording side wrote, feeding its stored packets to
 * EventSerializer.ProcessPacket as the simulation clock reaches each one's time. The constructor
 * only registers a one-shot StartingUp handler; when the next map starts, that handler opens the
 * file, skips the uncompressed time header and the zero-terminated header text, and reads the
 * first record time. It then hooks EngineApp's Tick. Each throttled tick replays every due record
 * of the form float time, int bit length, payload bytes. Playback stops, closes the streams and
 * exits the map when the data runs out or the tick time moves backwards.
 */
using System;
using System.Text;
using System.IO;
using Engine;
using GameEntities;
using Engine.EntitySystem;
using ICSharpCode.SharpZipLib.GZip;
using Lidgren.Network;

namespace EventSerialization
{
    public static partial class Replay
    {
        public class Playback : EventSerializer
        {
			/// <summary>
			/// Plays the replay file back once the next map starts up.
			/// </summary>
			public Playback(string file, EventSerializer.DefaultEventDelegate activity) : base(activity)
			{
				PlaybackStarter starter = new PlaybackStarter();
				starter.fileName = file;
				// The handler keeps a reference to its own delegate so it can unsubscribe itself
				// on first use.
				starter.startingUpHandler = new EventSerializer.DefaultEventDelegate(starter.OnStartingUp);
				EventSerializer.StartingUp += starter.startingUpHandler;
			}
			
            private sealed class PlaybackStarter
            {
				public string fileName;
				public EventSerializer.DefaultEventDelegate startingUpHandler;
				
                public void OnStartingUp()
                {
					EventSerializer.StartingUp -= startingUpHandler;
					
					FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
					// Skips the plain four-byte float that precedes the gzip data; it is not part
					// of the compressed stream.
					fileStream.Position = BitConverter.GetBytes(0f).Length;
					
					GZipInputStream stream = new GZipInputStream(fileStream);
					
					try
					{
						int readByte;
						// Read forward to the first zero byte or end of data; a read error stops
						// playback before it begins, and the file is closed.
						do {
							readByte = stream.ReadByte();
						} while (readByte > 0);
					} catch (Exception) {
						stream.Close();
						fileStream.Close();
						return;
					}
					
					EventSerializer.IncomingPacket packet = EventSerializer.IncomingPacketFactory.CreateIncomingPacket();
					NetBuffer eventBuffer = (NetBuffer) EventSerializer.IncomingPacketFactory.GetIncomingPacketBuffer(packet);
					
					int readLength;
					
					// EnsureBufferSize takes a size in bits, so four bytes need 32.
					eventBuffer.EnsureBufferSize(BitConverter.GetBytes(0f).Length * 8);
					readLength = stream.Read(eventBuffer.Data, 0, BitConverter.GetBytes(0f).Length);
					
					if (readLength != BitConverter.GetBytes(0f).Length) {
						stream.Close();
						fileStream.Close();
						return;
					}
					
					float nextTime = BitConverter.ToSingle(eventBuffer.Data, 0);
					float elapsed = 0;
					float lastTickTime = 0;
					
					EngineApp.TickDelegate onTick = null;
					
					onTick = delegate(float delta) 
					{
						elapsed += delta;
						
						// Events are only pumped once the accumulated frame time reaches one
						// entity tick; any excess is dropped when elapsed resets to zero.
						if (elapsed < Entity.TickDelta)
							return;
						
						elapsed = 0;
						
						// Replays every record whose time is due, and stops replaying if the
						// simulation clock has gone back below the last tick seen.
						while (nextTime <= Simulation.TickTime && lastTickTime <= Simulation.TickTime) 
						{
							eventBuffer.EnsureBufferSize(BitConverter.GetBytes(0).Length * 8);
							readLength = stream.Read(eventBuffer.Data, 0, BitConverter.GetBytes(0).Length);
							
							if (readLength == BitConverter.GetBytes(0).Length) {
								int lengthBits = BitConverter.ToInt32(eventBuffer.Data, 0);
								
								// A negative length stops playback: readLength 0 triggers the
								// shutdown check after the loop.
								if (lengthBits < 0) {
									readLength = 0;
									break;
								}
								
								// Rounds the bit count up to whole bytes, e.g. 13 bits gives 1 + 1
								// = 2 bytes.
								int size = lengthBits / 8 + (lengthBits % 8 == 0 ? 0 : 1);
								
								eventBuffer.Reset();
								eventBuffer.EnsureBufferSize(lengthBits);
								// Sets the buffer's written length to lengthBits so the bytes read
								// next count as the packet's content.
								eventBuffer.WritePadBits(lengthBits);
								
								readLength = stream.Read(eventBuffer.Data, 0, size);
								
								if (readLength == size)
									EventSerializer.ProcessPacket(packet);
							}
							
							// Reading the next time after each record also consumes the trailing
							// time at the end of the data, so playback runs until that time. At
							// end of data the time becomes infinity and the loop exits.
							readLength = stream.Read(eventBuffer.Data, 0, BitConverter.GetBytes(0f).Length);
							if (readLength == BitConverter.GetBytes(0f).Length) {
								nextTime = BitConverter.ToSingle(eventBuffer.Data, 0);
							} else {
								nextTime = Single.PositiveInfinity;
							}
						}
						
						// readLength comes from the last read, so reaching the end of the data
						// ends playback here.
						if (readLength == 0 || lastTickTime > Simulation.TickTime) {
							EngineApp.Instance.Tick -= onTick;
							stream.Close();
							fileStream.Close();
                            if (GameWorld.Instance != null)
							    GameWorld.Instance.ExitMap();
						}
						
						lastTickTime = Simulation.TickTime;
					};
					
					EngineApp.Instance.Tick += onTick;
                }
            }
        }
    }
}
