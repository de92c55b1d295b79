// Engine stand-in: Engine.MathEx.Vec3, a three-component vector, written from the project's callers.
using System;

namespace Engine.MathEx
{
	public struct Vec3
	{
		public float X;
		public float Y;
		public float Z;

		public Vec3( float x, float y, float z )
		{
			X = x;
			Y = y;
			Z = z;
		}
	}
}
