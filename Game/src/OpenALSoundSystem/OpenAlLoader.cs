/*
 * Resolves OpenAL procedures by name when the class is first used and keeps each one as a
 * marshalled delegate. The static constructor decodes each procedure name and passes it with a
 * delegate type to LoadProcDelegate. LoadProcDelegate asks alGetProcAddress for the native
 * address, returns null when that address is zero, and otherwise wraps the address through
 * MarshalDelegate. Every result is stored in an object-typed field, so any caller must cast it
 * back to the paired delegate type and check it for null first. The small helpers split pointer
 * comparison and marshalling into separate non-inlined calls.
 */
namespace OpenALSoundSystem
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using Tao.OpenAl;
	using Engine;
	using Engine.Utils;


	internal static partial class OpenAlLoader
	{
		/// <summary>
		/// Each field is null when the procedure was not found; otherwise it holds a delegate of
		/// the type named in its assignment below.
		/// </summary>
		internal static object LoadedProc01;
		internal static object LoadedProc02;
		internal static object LoadedProc03;
		internal static object LoadedProc04;
		internal static object LoadedProc05;
		internal static object LoadedProc06;
		internal static object LoadedProc07;
		internal static object LoadedProc08;
		internal static object LoadedProc09;
		internal static object LoadedProc10;
		internal static object LoadedProc11;
		internal static object LoadedProc12;
		internal static object LoadedProc13;
		internal static object LoadedProc14;
		internal static object LoadedProc15;
		internal static object LoadedProc16;
		internal static object LoadedProc17;
		internal static object LoadedProc18;
		internal static object LoadedProc19;
		internal static object LoadedProc20;
		internal static object LoadedProc21;
		internal static object LoadedProc22;
		internal static object LoadedProc23;
		internal static object LoadedProc24;
		internal static object LoadedProc25;
		internal static object LoadedProc26;
		internal static object LoadedProc27;
		internal static object LoadedProc28;
		internal static object LoadedProc29;
		internal static object LoadedProc30;
		internal static object LoadedProc31;
		internal static object LoadedProc32;
		internal static object LoadedProc33;
		internal static object LoadedProc34;
		internal static object LoadedProc35;

		/// <summary>
		/// This runs once, on first use of the class, and performs all 35 lookups in a row. Casting
		/// a null result to a delegate type succeeds, so a missing procedure leaves its field null
		/// instead of throwing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static OpenAlLoader()
		{
			LoadedProc01=(ProcDelegate31)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate31));
			LoadedProc02=(ProcDelegate05)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate05));
			LoadedProc03=(ProcDelegate32)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEcAZQBuAEUAZgBmAGUAYwB0AHMA"),typeof(ProcDelegate32));
			LoadedProc04=(ProcDelegate17)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEQAZQBsAGUAdABlAEUAZgBmAGUAYwB0AHMA"),typeof(ProcDelegate17));
			LoadedProc05=(ProcDelegate11)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEkAcwBFAGYAZgBlAGMAdAA="),typeof(ProcDelegate11));
			LoadedProc06=(ProcDelegate12)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate12));
			LoadedProc07=(ProcDelegate08)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate08));
			LoadedProc08=(ProcDelegate25)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEUAZgBmAGUAYwB0AGYA"),typeof(ProcDelegate25));
			LoadedProc09=(ProcDelegate20)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEUAZgBmAGUAYwB0AGYAdgA="),typeof(ProcDelegate20));
			LoadedProc10=(ProcDelegate34)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate34));
			LoadedProc11=(ProcDelegate02)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate02));
			LoadedProc12=(ProcDelegate15)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEcAZQB0AEUAZgBmAGUAYwB0AGYA"),typeof(ProcDelegate15));
			LoadedProc13=(ProcDelegate13)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEcAZQB0AEUAZgBmAGUAYwB0AGYAdgA="),typeof(ProcDelegate13));
			LoadedProc14=(ProcDelegate18)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEcAZQBuAEYAaQBsAHQAZQByAHMA"),typeof(ProcDelegate18));
			LoadedProc15=(ProcDelegate24)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEQAZQBsAGUAdABlAEYAaQBsAHQAZQByAHMA"),typeof(ProcDelegate24));
			LoadedProc16=(ProcDelegate22)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEkAcwBGAGkAbAB0AGUAcgA="),typeof(ProcDelegate22));
			LoadedProc17=(ProcDelegate30)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate30));
			LoadedProc18=(ProcDelegate27)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate27));
			LoadedProc19=(ProcDelegate28)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEYAaQBsAHQAZQByAGYA"),typeof(ProcDelegate28));
			LoadedProc20=(ProcDelegate01)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEYAaQBsAHQAZQByAGYAdgA="),typeof(ProcDelegate01));
			LoadedProc21=(ProcDelegate19)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate19));
			LoadedProc22=(ProcDelegate26)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEcAZQB0AEYAaQBsAHQAZQByAGkAdgA="),typeof(ProcDelegate26));
			LoadedProc23=(ProcDelegate35)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEcAZQB0AEYAaQBsAHQAZQByAGYA"),typeof(ProcDelegate35));
			LoadedProc24=(ProcDelegate04)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEcAZQB0AEYAaQBsAHQAZQByAGYAdgA="),typeof(ProcDelegate04));
			LoadedProc25=(ProcDelegate33)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEcAZQBuAEEAdQB4AGkAbABpAGEAcgB5AEUAZgBmAGUAYwB0AFMAbABvAHQAcwA="),typeof(ProcDelegate33));
			LoadedProc26=(ProcDelegate21)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate21));
			LoadedProc27=(ProcDelegate10)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate10));
			LoadedProc28=(ProcDelegate09)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEEAdQB4AGkAbABpAGEAcgB5AEUAZgBmAGUAYwB0AFMAbABvAHQAaQA="),typeof(ProcDelegate09));
			LoadedProc29=(ProcDelegate16)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEEAdQB4AGkAbABpAGEAcgB5AEUAZgBmAGUAYwB0AFMAbABvAHQAaQB2AA=="),typeof(ProcDelegate16));
			LoadedProc30=(ProcDelegate07)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate07));
			LoadedProc31=(ProcDelegate23)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate23));
			LoadedProc32=(ProcDelegate06)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEcAZQB0AEEAdQB4AGkAbABpAGEAcgB5AEUAZgBmAGUAYwB0AFMAbABvAHQAaQA="),typeof(ProcDelegate06));
			LoadedProc33=(ProcDelegate14)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEcAZQB0AEEAdQB4AGkAbABpAGEAcgB5AEUAZgBmAGUAYwB0AFMAbABvAHQAaQB2AA=="),typeof(ProcDelegate14));
			LoadedProc34=(ProcDelegate29)LoadProcDelegate(StringCodec.DecodeBase64Unicode(""),typeof(ProcDelegate29));
			LoadedProc35=(ProcDelegate03)LoadProcDelegate(StringCodec.DecodeBase64Unicode("YQBsAEcAZQB0AEEAdQB4AGkAbABpAGEAcgB5AEUAZgBmAGUAYwB0AFMAbABvAHQAZgB2AA=="),typeof(ProcDelegate03));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Delegate LoadProcDelegate(string procName, Type delegateType)
		{
			IntPtr address=Al.alGetProcAddress(procName);
			// A zero address means the procedure was not found, so null is returned and nothing is
			// marshalled.
			if(IsEqualPointer(address,IntPtr.Zero))
			{
				return null;
			}
			return (Delegate)MarshalDelegate(address,delegateType);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsEqualPointer(IntPtr left,IntPtr right)
		{
			return left==right;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object MarshalDelegate(IntPtr address,Type delegateType)
		{
			return Marshal.GetDelegateForFunctionPointer(address,delegateType);
		}
		/// <summary>
		/// Always returns true.
		/// </summary>
		internal static bool ReturnTrue()
		{
			return true;
		}
		/// <summary>
		/// Always returns false.
		/// </summary>
		internal static bool ReturnFalse()
		{
			return false;
		}
	}
}
