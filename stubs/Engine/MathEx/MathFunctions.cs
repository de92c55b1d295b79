// Engine stand-in: Engine.MathEx.MathFunctions, the maths helpers the project calls.
using System;

namespace Engine.MathEx
{
	public static class MathFunctions
	{
		public const float PI = (float)Math.PI;

		public static float Sin16( float angle ) { return (float)Math.Sin( angle ); }
		public static float Cos16( float angle ) { return (float)Math.Cos( angle ); }
		public static float Pow( float x, float y ) { return (float)Math.Pow( x, y ); }
		public static float DegToRad( float degrees ) { return degrees * PI / 180; }

		/// <summary>The angle brought into 0 (included) to 2 PI (excluded).</summary>
		public static float RadiansNormalize360( float angle )
		{
			angle %= 2 * PI;
			return angle < 0 ? angle + 2 * PI : angle;
		}

		public static void Clamp( ref float value, float min, float max )
		{
			if( value < min )
				value = min;
			else if( value > max )
				value = max;
		}

		public static void Clamp( ref Radian value, Radian min, Radian max )
		{
			if( value < min )
				value = min;
			else if( value > max )
				value = max;
		}
	}
}
