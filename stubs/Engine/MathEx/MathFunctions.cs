// Engine stand-in: Engine.MathEx.MathFunctions, the constants and functions that the project calls.
using System;

namespace Engine.MathEx
{
	public static class MathFunctions
	{
		public const float PI = (float)Math.PI;
	}
}
