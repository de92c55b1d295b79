// Engine stand-in: Engine.MathEx.Vec2, a two-component vector, written from the project's callers.
using System;
using System.Globalization;

namespace Engine.MathEx
{
	public struct Vec2
	{
		public float X;
		public float Y;

		public Vec2( float x, float y )
		{
			X = x;
			Y = y;
		}

		public static Vec2 operator +( Vec2 a, Vec2 b ) { return new Vec2( a.X + b.X, a.Y + b.Y ); }
		public static Vec2 operator -( Vec2 a, Vec2 b ) { return new Vec2( a.X - b.X, a.Y - b.Y ); }
		public static Vec2 operator *( Vec2 a, Vec2 b ) { return new Vec2( a.X * b.X, a.Y * b.Y ); }
		public static Vec2 operator /( Vec2 a, Vec2 b ) { return new Vec2( a.X / b.X, a.Y / b.Y ); }

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} {1}", X, Y );
		}
	}
}
