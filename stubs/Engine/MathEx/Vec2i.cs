// Engine stand-in: Engine.MathEx.Vec2i, a two-component integer vector.
using System;

namespace Engine.MathEx
{
	public struct Vec2i
	{
		public int X;
		public int Y;

		public Vec2i( int x, int y )
		{
			X = x;
			Y = y;
		}
	}
}
