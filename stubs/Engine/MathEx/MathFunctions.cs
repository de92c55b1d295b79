// Engine stand-in: Engine.MathEx.MathFunctions, written from the project's callers.
namespace Engine.MathEx
{
	public static class MathFunctions
	{
		public static void Clamp( ref float value, float min, float max )
		{
			if( value < min )
				value = min;
			else if( value > max )
				value = max;
		}
	}
}
