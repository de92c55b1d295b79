/*
 * Sound resource that keeps OpenAL buffer ids, with static helpers that route error checks,
 * critical-section entry and exit, and sound disposal through non-inlined calls.
 * EnterCriticalSection and LeaveCriticalSection must be called in pairs on the same object.
 */
namespace OpenALSoundSystem
{
	using System.Runtime.CompilerServices;
	using Tao.OpenAl;

	using Engine;
	using Engine.Utils;
	using Engine.SoundSystem;

	internal class SoundObject:SoundResourceBase
	{
		/// <summary>
		/// The OpenAL buffer ids owned by this sound.
		/// </summary>
		internal int[]BufferIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool CheckError()
		{
			return LockRegistry.CheckError();
		}

		internal static bool IsAvailable()
		{
			return true;
		}

		internal static bool IsUnavailable()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnterCriticalSection(object criticalSection)
		{
			((CriticalSection)criticalSection).Enter();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void LeaveCriticalSection(object criticalSection)
		{
			((CriticalSection)criticalSection).Leave();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeSound(object sound)
		{
			((Sound)sound).Dispose();
		}
	}
}
