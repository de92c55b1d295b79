// Engine stand-in: Engine.MathEx.Mat3, a 3x3 matrix kept as its three columns.
using System;

namespace Engine.MathEx
{
	public struct Mat3
	{
		public Vec3 Item0;
		public Vec3 Item1;
		public Vec3 Item2;

		public Mat3( Vec3 column0, Vec3 column1, Vec3 column2 )
		{
			Item0 = column0;
			Item1 = column1;
			Item2 = column2;
		}

		public static Vec3 operator *( Mat3 m, Vec3 v )
		{
			return m.Item0 * v.X + m.Item1 * v.Y + m.Item2 * v.Z;
		}

		public static Mat3 operator *( Mat3 a, Mat3 b )
		{
			return new Mat3( a * b.Item0, a * b.Item1, a * b.Item2 );
		}
	}
}
