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
		public static readonly Vec2 Zero = new Vec2( 0, 0 );
		public static readonly Vec2 YAxis = new Vec2( 0, 1 );
		public static Vec2 operator *( Vec2 v, float s ) { return new Vec2( v.X * s, v.Y * s ); }
		public static Vec2 operator *( float s, Vec2 v ) { return new Vec2( v.X * s, v.Y * s ); }
		public static Vec2 operator -( Vec2 v ) { return new Vec2( -v.X, -v.Y ); }
		public static Vec2 operator /( Vec2 v, float s ) { return new Vec2( v.X / s, v.Y / s ); }
		public static Vec2 operator /( float s, Vec2 v ) { return new Vec2( s / v.X, s / v.Y ); }
		public static bool operator ==( Vec2 a, Vec2 b ) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=( Vec2 a, Vec2 b ) { return !( a == b ); }

		/// <summary>The vector made unit length (a zero vector stays zero).</summary>
		public Vec2 GetNormalizeFast()
		{
			float length = (float)Math.Sqrt( X * X + Y * Y );
			return length != 0 ? new Vec2( X / length, Y / length ) : this;
		}

		/// <summary>The component of this index: 0 is X, 1 is Y.</summary>
		public float this[ int index ] { get { return index == 0 ? X : Y; } }

		public override bool Equals( object obj ) { return obj is Vec2 && this == (Vec2)obj; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() * 31; }

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} {1}", X, Y );
		}
	}
}
