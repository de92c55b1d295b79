namespace GameCommon
{
	/// <summary>The base of the classes whose names name a sound usage (a type's sound for that use).</summary>
	public abstract class SoundUsages
	{
	}
}
