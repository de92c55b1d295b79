// Engine stand-in: Engine.MathEx.Vec4, written from the project's callers.
using System;
using System.Globalization;

namespace Engine.MathEx
{
	public struct Vec4
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public Vec4( float x, float y, float z, float w )
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} {1} {2} {3}", X, Y, Z, W );
		}
	}
}
