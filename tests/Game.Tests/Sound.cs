/*
 * Exercises the program's sound path from three sides: WAVE headers built in memory and fed to
 * WaveHeaderReader, the OpenAL procedure loader's static fields read by reflection, and GameMusic
 * driven through the running program. The wave tests share the Wave builder, whose fields can be
 * bent one at a time to reach each refusal. They also share the Read wrapper, which checks on
 * every call that the reported size matches the returned buffer. The music tests read the private
 * musicChannel field to see the current sound and its volume, and they advance time with tick
 * commands between calls.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Engine;
using Engine.FileSystem;
using Engine.SoundSystem;
using GameCommon;
using OpenALSoundSystem;
using Xunit;

namespace Game.Tests
{
	public class WaveHeaderTests
	{
		/// <summary>
		/// Wraps ReadHeader and, whatever it returns, checks that the size output agrees with the
		/// data buffer, counting a null buffer as 0, so every read in these tests also covers that
		/// rule.
		/// </summary>
		static bool Read( Stream stream, out int channels, out int frequency, out byte[] data, out string error )
		{
			int size;
			bool result = WaveHeaderReader.ReadHeader( stream, out channels, out frequency, out data, out size, out error );
			Assert.Equal( data != null ? data.Length : 0, size );
			return result;
		}

		/// <summary>A RIFF file of the given signatures with a fmt chunk and a data chunk that claims dataSize bytes.</summary>
		static Stream Wave( string riff, string wave, ushort format, ushort bits, int dataSize, int dataBytes )
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter( stream );
			writer.Write( Encoding.ASCII.GetBytes( riff ) );
			// The RIFF size counts everything after this field: 4 bytes of form type, the 8-byte
			// fmt header with its 16-byte body and the 8-byte data header make 36, plus the
			// claimed samples.
			writer.Write( 36 + dataSize );
			writer.Write( Encoding.ASCII.GetBytes( wave + "fmt " ) );
			writer.Write( 16 );
			writer.Write( format );
			// Always two channels at 22050 Hz; only the format tag and the bits vary between
			// calls.
			writer.Write( (ushort)2 );
			writer.Write( 22050 );
			// Byte rate and block align follow from the bits: 16 bits gives 22050 * 2 * 2 = 88200
			// bytes a second and a block of 4; 8 bits gives 44100 and 2.
			writer.Write( 22050 * 2 * bits / 8 );
			writer.Write( (ushort)( 2 * bits / 8 ) );
			writer.Write( bits );
			// A negative dataSize leaves out the data chunk, so the stream ends right after the
			// fmt chunk.
			if( dataSize >= 0 )
			{
				writer.Write( Encoding.ASCII.GetBytes( "data" ) );
				writer.Write( dataSize );
				// dataBytes zero bytes follow, which may be fewer than dataSize claims, to cut the
				// stream short.
				writer.Write( new byte[ dataBytes ] );
			}
			// Rewound so the reader starts at the signature.
			stream.Position = 0;
			return stream;
		}

		[Fact]
		public void TheProgramsSoundWorldReadsAWaveThroughItsHeaderAndRefusesAnEightBitOrNonRiffOne()
		{
			MenuTests.Start();
			// A real WAVE in the resources loads into a SoundObject under its virtual name.
			Assert.Equal( "Sounds/tone.wav", Assert.IsType<SoundObject>( SoundWorld.Instance.SoundCreate( "Sounds/tone.wav", 0 ) ).Name );
			string refused = VirtualFileSystem.GetRealPathByVirtual( "Sounds/refused.wav" );
			foreach( Stream wave in new Stream[] { Wave( "RIFF", "WAVE", 1, 8, 4, 4 ), Wave( "RIFX", "WAVE", 1, 16, 4, 4 ) } )
			{
				// Each refused variant overwrites the same file in turn: 8-bit samples, then a
				// RIFX signature.
				File.WriteAllBytes( refused, ( (MemoryStream)wave ).ToArray() );
				// Refusal gives null and a warning naming the file, not an exception.
				string output = Run.Captured( () => Assert.Null( SoundWorld.Instance.SoundCreate( "Sounds/refused.wav", 0 ) ) );
				Assert.StartsWith( "Warning: Sounds/refused.wav: ", output );
			}
		}

		[Fact]
		public void ReadHeaderRefusesOtherFormats()
		{
			int channels, frequency;
			byte[] data;
			string error;
			// A RIFF whose form type is not WAVE, then a WAVE whose format tag is 3 instead of 1,
			// each fails with its own message.
			Assert.False( Read( Wave( "RIFF", "AVI ", 1, 16, 4, 4 ), out channels, out frequency, out data, out error ) );
			Assert.Equal( "Internal invalid format", error );
			Assert.False( Read( Wave( "RIFF", "WAVE", 3, 16, 4, 4 ), out channels, out frequency, out data, out error ) );
			Assert.Equal( "Compressed Wave File", error );
		}

		[Fact]
		public void ReadHeaderFailsWhenTheStreamEndsBeforeTheSamples()
		{
			int channels, frequency;
			byte[] data;
			string error;
			// The data chunk claims 100 bytes but only 10 follow.
			Assert.False( Read( Wave( "RIFF", "WAVE", 1, 16, 100, 10 ), out channels, out frequency, out data, out error ) );
			Assert.NotNull( error );
			// With no data chunk at all the read fails, and channels comes back 0 even though the
			// fmt chunk gave 2.
			Assert.False( Read( Wave( "RIFF", "WAVE", 1, 16, -1, 0 ), out channels, out frequency, out data, out error ) );
			Assert.NotNull( error );
			Assert.Equal( 0, channels );
		}
	}

	public class OpenAlLoaderTests
	{
		[Fact]
		public void LoaderResolvesTheNamedProceduresOfOpenAl()
		{
			// The other 14 names are blank hidden strings: those loads stay null.
			FieldInfo[] loads = typeof( OpenAlLoader ).GetFields( BindingFlags.Static | BindingFlags.NonPublic );
			// Counts every static non-public field of the loader, resolved or not, then the ones
			// holding a value.
			Assert.Equal( 35, loads.Length );
			Assert.Equal( 21, loads.Count( field => field.GetValue( null ) != null ) );
			Assert.Null( OpenAlLoader.LoadedProc01 );
			// A resolved field holds a delegate; an unresolved one stays null.
			Assert.IsAssignableFrom<Delegate>( OpenAlLoader.LoadedProc03 );
		}
	}

	public class GameMusicTests
	{
		static VirtualChannel Channel()
		{
			// Reads GameMusic's private static musicChannel; after a file that failed to open it
			// is null, as the credits test checks.
			return (VirtualChannel)typeof( GameMusic ).GetField( "musicChannel", BindingFlags.Static | BindingFlags.NonPublic ).GetValue( null );
		}

		static float Volume()
		{
			return Channel().Volume;
		}

		[Fact]
		public void TheCreditsStreamTheirOggThroughItsDecoderAndGetNoMusicOfABrokenOne()
		{
			string credits = VirtualFileSystem.GetRealPathByVirtual( "Sounds/Music/Credits.ogg" );
			Directory.CreateDirectory( Path.GetDirectoryName( credits ) );
			// Credits.ogg is a copy of the tone, so the credits screen has real Ogg data to
			// stream; the finally block removes it again.
			File.Copy( VirtualFileSystem.GetRealPathByVirtual( "Sounds/tone.ogg" ), credits, true );
			try
			{
				MenuTests.Start();
				Assert.DoesNotContain( "Warning", MenuTests.Input( "click MainMenuWindow/MainMenu/Credits\ntick 1\n" ) );
				StreamingSound sound = Assert.IsType<StreamingSound>( Channel().CurrentSound );
				// A nonzero position on the underlying file stream shows the decoder has read from
				// it.
				Stream stream = Run.Field<Stream>( sound.StreamHandle, "fileStream" );
				Assert.NotEqual( 0, stream.Position );
				GameMusic.MusicStop();
				MenuTests.Input( "tick 2\n" );
				// Two seconds after MusicStop the stream is closed.
				Assert.False( stream.CanRead );

				// Same path with text instead of Ogg: starting the program again and opening the
				// credits now prints a warning and leaves no channel.
				File.WriteAllText( credits, "not music" );
				MenuTests.Start();
				Assert.Contains( "Warning: ", MenuTests.Input( "click MainMenuWindow/MainMenu/Credits\ntick 1\n" ) );
				Assert.Null( Channel() );
			}
			finally
			{
				File.Delete( credits );
			}
		}

		[Fact]
		public void MusicPlaysSwitchesWithAFadeAndStops()
		{
			EngineApp app = new EngineApp();
			Program.CreateModules();
			Directory.CreateDirectory( VirtualFileSystem.GetRealPathByVirtual( "Sounds/Music" ) );
			foreach( string music in new string[] { "First", "Second" } )
				File.Copy( VirtualFileSystem.GetRealPathByVirtual( "Sounds/tone.ogg" ), VirtualFileSystem.GetRealPathByVirtual( "Sounds/Music/" + music + ".ogg" ), true );
			// With nothing playing, the first track starts at full volume without a fade.
			GameMusic.MusicPlay( "Sounds/Music/First.ogg", true );
			Assert.Equal( "Sounds/Music/First.ogg", GameMusic.Music );
			Assert.Equal( 1, Volume() );

			// Asking for a second track starts a fade: one second in, the first is still current
			// at a lowered volume; by 1.5 seconds the second has taken over and is fading in, and
			// one more second brings it to full volume.
			GameMusic.MusicPlay( "Sounds/Music/Second.ogg", true );
			app.Run( new StringReader( "tick 1\n" ) );
			Assert.Equal( "Sounds/Music/First.ogg", GameMusic.Music );
			Assert.InRange( Volume(), 0.01f, 0.99f );
			app.Run( new StringReader( "tick 0.5\n" ) );
			Assert.Equal( "Sounds/Music/Second.ogg", GameMusic.Music );
			Assert.InRange( Volume(), 0.01f, 0.99f );
			app.Run( new StringReader( "tick 1\n" ) );
			Assert.Equal( 1, Volume() );

			// Stopping also takes time: after two seconds no track is current.
			GameMusic.MusicStop();
			app.Run( new StringReader( "tick 2\n" ) );
			Assert.Null( GameMusic.Music );
		}
	}
}
