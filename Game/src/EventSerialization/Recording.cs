/*
 * Records outgoing event packets into a gzip replay file in the system temp folder, for the
 * Playback class to read. All state is static, so only one recording is open at a time. The static
 * constructor hooks StartingUp, which enables recording, and ShuttingDown, which finishes it.
 * OnSend keeps packets in a list sorted by time and writes only those more than 10 time units
 * older than the current tick. Shutdown writes out the rest, then a final time, and stores that
 * time again in the file's plain leading float.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using GameEntities;
using ICSharpCode.SharpZipLib.GZip;
using Lidgren.Network;

namespace EventSerialization
{
    public static partial class Replay
    {
        public partial class Recording : EventSerializer
        {
			private static FileStream fileStream = null;
			private static Stream stream = null;
			private static string lastReplay = null;
			private static float lastTime = 0;
			private static List<LocalTickMassage> tickMessageBuffer = new List<LocalTickMassage>();
			private static bool started = false;
			
			static Recording()
			{
				EventSerializer.StartingUp += OnStartingUp;
				EventSerializer.ShuttingDown += OnShuttingDown;
			}
			
			/// <summary>
			/// Starts a replay file (LastReplay): room for the plain time header, then the compressed
			/// data: the header text ending in a zero byte, then the records that OnSend writes.
			/// </summary>
			public Recording(string header, EventSerializer.DefaultEventDelegate activity) : base(activity)
			{
				lastReplay = Path.GetTempFileName();
				fileStream = new FileStream(lastReplay, FileMode.Create, FileAccess.Write);
				// Placeholder for the uncompressed float header, overwritten with the final time
				// on shutdown.
				fileStream.Write(BitConverter.GetBytes(0f), 0, sizeof(float));
				stream = new GZipOutputStream(fileStream);
				byte[] headerBytes = Encoding.UTF8.GetBytes(header);
				stream.Write(headerBytes, 0, headerBytes.Length);
				stream.WriteByte(0);
			}
			
			public static string LastReplay { 
				get {
					return lastReplay;
				}
			}
			
			private partial class LocalTickMassage {
				public readonly float tickTime;
				public readonly NetBuffer buffer;
				
				public LocalTickMassage(float tickTime, NetBuffer buffer)
				{
					this.tickTime = tickTime;
					this.buffer = buffer;
				}
			}
			
            protected override void OnSend(NetBuffer buffer, float time)
            {
                int i;
				
				base.OnSend(buffer, time);
				
				// Packets sent before StartingUp or after ShuttingDown are not recorded.
				if (stream == null || !started)
					return;
				
				if (Simulation.TickTime > 0)
					lastTime = Simulation.TickTime;
				
				List<LocalTickMassage> tickMessage = tickMessageBuffer;
				
				// Finds the last entry not later than time so the insert keeps the list sorted and
				// equal times keep arrival order, e.g. times [1, 2, 4] with 3 inserts at index 2.
				for (i = tickMessage.Count - 1; i >= 0; i--)
				{
					if (tickMessage[i].tickTime <= time)
						break;
				}
				
				tickMessage.Insert(i + 1, new LocalTickMassage(time, buffer));
				
				// Entries older than ten time units are written, e.g. at tick time 25 everything
				// before 15.
				while (tickMessage.Count > 0 && tickMessage[0].tickTime < (Simulation.TickTime - 10)) {
					stream.Write(BitConverter.GetBytes(tickMessage[0].tickTime), 0, sizeof(float));
					stream.Write(BitConverter.GetBytes(tickMessage[0].buffer.LengthBits), 0, sizeof(int));
					stream.Write(tickMessage[0].buffer.Data, 0, tickMessage[0].buffer.LengthBytes);
                    tickMessage.RemoveAt(0);
				}
            }
			
			private static void OnStartingUp()
			{
				started = true;
			}
			
			private static void OnShuttingDown()
			{
				string fileName;
				
				started = false;
				
				if (stream == null)
					return;
				
				List<LocalTickMassage> tickMessage = tickMessageBuffer;
				
				while (tickMessage.Count > 0) {
					stream.Write(BitConverter.GetBytes(tickMessage[0].tickTime), 0, sizeof(float));
					stream.Write(BitConverter.GetBytes(tickMessage[0].buffer.LengthBits), 0, sizeof(int));
					stream.Write(tickMessage[0].buffer.Data, 0, tickMessage[0].buffer.LengthBytes);
					tickMessage.RemoveAt(0);
				}
				
				// The trailing time with no length after it tells Playback to keep running until
				// that time.
				stream.Write(BitConverter.GetBytes(lastTime), 0, sizeof(float));
				
				fileName = fileStream.Name;
				
				stream.Close();
				stream = null;
				fileStream.Close();
				
				// Opening with FileMode.Open writes at position 0, over the four-byte placeholder,
				// outside the compressed data.
				fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Write);
				fileStream.Write(BitConverter.GetBytes(lastTime), 0, sizeof(float));
				fileStream.Close();
				fileStream = null;
				
				lastTime = 0;
			}
        }
    }
}
