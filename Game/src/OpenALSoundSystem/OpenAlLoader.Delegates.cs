/*
 * Thirty-five parameterless, void-returning delegate types, each paired with one LoadedProc field
 * in the loader's static constructor. The numbers do not line up: for example, LoadedProc01 is
 * loaded as ProcDelegate31 and LoadedProc20 as ProcDelegate01.
 */
namespace OpenALSoundSystem
{
	/// <summary>
	/// The delegate types of the OpenAL procedures that OpenAlLoader loads. Nothing calls a loaded procedure,
	/// so none has a known signature.
	/// </summary>
	internal static partial class OpenAlLoader
	{
		/// <summary>
		/// Marshal.GetDelegateForFunctionPointer binds a native address to this shape, so the
		/// declared signature decides how arguments and results would cross into native code.
		/// </summary>
		internal delegate void ProcDelegate01();
		internal delegate void ProcDelegate02();
		internal delegate void ProcDelegate03();
		internal delegate void ProcDelegate04();
		internal delegate void ProcDelegate05();
		internal delegate void ProcDelegate06();
		internal delegate void ProcDelegate07();
		internal delegate void ProcDelegate08();
		internal delegate void ProcDelegate09();
		internal delegate void ProcDelegate10();
		internal delegate void ProcDelegate11();
		internal delegate void ProcDelegate12();
		internal delegate void ProcDelegate13();
		internal delegate void ProcDelegate14();
		internal delegate void ProcDelegate15();
		internal delegate void ProcDelegate16();
		internal delegate void ProcDelegate17();
		internal delegate void ProcDelegate18();
		internal delegate void ProcDelegate19();
		internal delegate void ProcDelegate20();
		internal delegate void ProcDelegate21();
		internal delegate void ProcDelegate22();
		internal delegate void ProcDelegate23();
		internal delegate void ProcDelegate24();
		internal delegate void ProcDelegate25();
		internal delegate void ProcDelegate26();
		internal delegate void ProcDelegate27();
		internal delegate void ProcDelegate28();
		internal delegate void ProcDelegate29();
		internal delegate void ProcDelegate30();
		internal delegate void ProcDelegate31();
		internal delegate void ProcDelegate32();
		internal delegate void ProcDelegate33();
		internal delegate void ProcDelegate34();
		internal delegate void ProcDelegate35();
	}
}
