namespace OpenALSoundSystem
{
	using Engine.Utils;
	using Tao.OpenAl;

	/// <summary>
	/// The sound system's global lock, held while OpenAL resources are released, and its OpenAL error check.
	/// </summary>
	internal static class LockRegistry
	{
		internal static object Lock = new CriticalSection();

		/// <summary>
		/// Takes the OpenAL error state; returns true when an error was set.
		/// </summary>
		internal static bool CheckError()
		{
			return Al.alGetError() != Al.AL_NO_ERROR;
		}
	}
}
