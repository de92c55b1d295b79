/*
 * Holds the decoder and the source stream of a sound that is played by streaming, and rebuilds or
 * frees them. CreateStream discards any earlier decoder, rewinds the stream and opens a new Vorbis
 * decoder on it; when that fails it logs a warning with the sound's name and returns false.
 * OnDispose frees the decoder and then the stream while holding the shared LockRegistry lock, and
 * calls the base disposal only after that. Each static helper casts its object arguments to the
 * single type it expects and makes one call, so an argument of any other type throws
 * InvalidCastException.
 */
namespace OpenALSoundSystem
{
	using System.Runtime.CompilerServices;
	using System.Text;
	using Tao.OpenAl;
	using Engine;
	using Engine.Utils;
	using Engine.SoundSystem;

	internal sealed class StreamingSound:SoundObject
	{
		/// <summary>
		/// Null until CreateStream runs and null again after OnDispose; each call to CreateStream
		/// replaces it with a new decoder.
		/// </summary>
		internal object Decoder;
		internal object StreamHandle;
		internal bool IsClosed;

		[MethodImpl(MethodImplOptions.NoInlining)]
		override protected void OnDispose()
		{
			EnterLock(LockRegistry.Lock);
			if(Decoder!=null)
			{
				DisposeDecoder(Decoder);
				Decoder=null;
			}
			if(StreamHandle!=null)
			{
				DisposeHandle(StreamHandle);
				StreamHandle=null;
			}
			LeaveLock(LockRegistry.Lock);
			base.OnDispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CreateStream()
		{
			if(Decoder!=null)
			{
				DisposeDecoder(Decoder);
				Decoder=null;
			}
			// The stream is rewound first so the new decoder reads it from its start.
			RewindStream(StreamHandle);
			Decoder=new OggVorbisTheora.VorbisFile.File();
			if(!TryAttachDecoder(StreamHandle,Decoder))
			{
				LogWarning(StringCodec.DecodeBase64Unicode("TwBwAGUAbgBBAEwAUwBvAHUAbgBkAFMAeQBzAHQAZQBtADoAIABDAHIAZQBhAHQAaQBuAGcAIABzAG8AdQBuAGQAIABmAGEAaQBsAGUAZAAgACIAewAwAH0AIgAuAA=="),GetSoundName(this));
				return false;
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnterLock(object criticalSection)
		{
			((CriticalSection)criticalSection).Enter();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeDecoder(object decoder)
		{
			((OggVorbisTheora.VorbisFile.File)decoder).Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeHandle(object stream)
		{
			((OggVorbisStream)stream).Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LeaveLock(object criticalSection)
		{
			((CriticalSection)criticalSection).Leave();
		}

		internal static bool CanDispose()
		{
			return true;
		}

		internal static bool HasNoSource()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RewindStream(object stream)
		{
			((OggVorbisStream)stream).Rewind();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool TryAttachDecoder(object stream,object decoder)
		{
			return ((OggVorbisStream)stream).Open((OggVorbisTheora.VorbisFile.File)decoder);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSoundName(object sound)
		{
			return ((Sound)sound).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LogWarning(object format,object argument)
		{
			Engine.Log.Warning((string)format,argument);
		}
	}
}
