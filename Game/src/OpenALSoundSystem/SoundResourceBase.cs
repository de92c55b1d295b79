namespace OpenALSoundSystem
{
	using Engine.SoundSystem;

	/// <summary>
	/// Base of the sound system's resources (sounds, buffers, capture devices), each released in its OnDispose.
	/// </summary>
	internal abstract class SoundResourceBase : Sound
	{
	}
}
