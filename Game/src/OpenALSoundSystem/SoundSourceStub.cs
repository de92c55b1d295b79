/*
 * Sound object that adds a sound reference and a state code, and whose two static checks always
 * return constant values.
 */
namespace OpenALSoundSystem
{
	using Tao.OpenAl;

	using Engine;
	using Engine.SoundSystem;

	internal sealed class SoundSourceStub:SoundObject
	{
		internal object SoundRef;
		internal int StateCode;

		internal static bool IsEnabled()
		{
			return true;
		}

		internal static bool IsSoundLocked()
		{
			return false;
		}
	}
}
