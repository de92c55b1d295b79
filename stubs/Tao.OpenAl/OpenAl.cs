// Stand-in for the OpenAL binding: only the calls that the sound plug-in (Game/src/OpenALSoundSystem) makes, bound by
// DllImport to the system's OpenAL library (Debian's libopenal1).
using System;
using System.Runtime.InteropServices;

namespace Tao.OpenAl
{
	public static class Al
	{
		const string Library = "libopenal.so.1";

		public const int AL_NO_ERROR = 0;

		[DllImport( Library )]
		public static extern void alDeleteBuffers( int n, ref int buffers );

		[DllImport( Library )]
		public static extern int alGetError();

		[DllImport( Library )]
		public static extern IntPtr alGetProcAddress( string procName );
	}

	public static class Alc
	{
		const string Library = "libopenal.so.1";

		[DllImport( Library )]
		[return: MarshalAs( UnmanagedType.I1 )]
		public static extern bool alcCaptureCloseDevice( IntPtr device );
	}
}
