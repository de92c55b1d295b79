using System;
using System.IO;
using System.Text;
using EventSerialization;
using GameEntities;
using ICSharpCode.SharpZipLib.GZip;

namespace GameSpecific
{
	public partial class ReplaysWindow : MapLaunchWindow
	{
		/// <summary>Called when a recorded map is left: the replay (Replay.Recording.LastReplay, a
		/// temporary file) moves into the replays' folder, named after its map and the time, with a
		/// number from 2 on when that name is taken.</summary>
		static void OnRecordingActivity()
		{
			string replay = Replay.Recording.LastReplay;
			Directory.CreateDirectory( ReplaysDirectory );
			string name = Path.Combine( ReplaysDirectory, Path.GetFileNameWithoutExtension( new ReplayInfo( replay ).map ) + DateTime.Now.ToString( " yyyy-MM-dd HH-mm-ss" ) );
			string file = name + "." + ReplaysExtension;
			for( int n = 2; File.Exists( file ); n++ )
				file = name + " " + n + "." + ReplaysExtension;
			File.Move( replay, file );
		}

		/// <summary>Called when the map played back is left.</summary>
		static void OnPlaybackActivity()
		{
		}

		/// <summary>A replay's header: the map and the players; read from a replay file (its
		/// length in seconds first, then the header text in the compressed part).</summary>
		private partial class ReplayInfo
		{
			public ReplayInfo( string map, int capsToWin, string player0Name, string player1Name, int player0Color, int player1Color, int player0Faction )
			{
				this.map = map;
				this.capsToWin = capsToWin.ToString();
				this.player0Name = player0Name;
				this.player1Name = player1Name;
				this.player0Color = player0Color;
				this.player1Color = player1Color;
				this.player0Faction = player0Faction;
				code = SkirmishExtendedWindow.Code;
			}

			public ReplayInfo( string file )
			{
				using( FileStream stream = File.OpenRead( file ) )
				{
					byte[] time = new byte[ sizeof( float ) ];
					stream.Read( time, 0, time.Length );
					TimeDuration = BitConverter.ToSingle( time, 0 );
					MemoryStream header = new MemoryStream();
					GZipInputStream data = new GZipInputStream( stream );
					int b;
					while( ( b = data.ReadByte() ) > 0 )
						header.WriteByte( (byte)b );
					string[] lines = Encoding.UTF8.GetString( header.ToArray() ).Split( new string[] { StringCodec.DecodeBase64Text( "DQAKAA==" ) }, StringSplitOptions.None );
					map = lines[ 0 ];
					capsToWin = lines[ 1 ];
					player0Name = lines[ 2 ];
					player1Name = lines[ 3 ];
					player0Color = int.Parse( lines[ 4 ] );
					player1Color = int.Parse( lines[ 5 ] );
					player0Faction = int.Parse( lines[ 6 ] );
					code = lines[ 7 ];
				}
			}
		}

		private sealed partial class MapLaunchedHandler
		{
			public void OnMapLaunched( GameMap map )
			{
				GameMap.Launched -= Handler;
			}
		}
	}
}
