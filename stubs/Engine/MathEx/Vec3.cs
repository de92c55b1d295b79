// Engine stand-in: Engine.MathEx.Vec3, a three-component vector, written from the project's callers.
using System;
using System.Globalization;

namespace Engine.MathEx
{
	public struct Vec3
	{
		public float X;
		public float Y;
		public float Z;

		public static readonly Vec3 Zero = new Vec3( 0, 0, 0 );
		public static readonly Vec3 XAxis = new Vec3( 1, 0, 0 );
		public static readonly Vec3 ZAxis = new Vec3( 0, 0, 1 );

		public Vec3( float x, float y, float z )
		{
			X = x;
			Y = y;
			Z = z;
		}

		public Vec3( Vec3 source )
		{
			X = source.X;
			Y = source.Y;
			Z = source.Z;
		}

		public static Vec3 operator +( Vec3 a, Vec3 b ) { return new Vec3( a.X + b.X, a.Y + b.Y, a.Z + b.Z ); }
		public static Vec3 operator -( Vec3 a, Vec3 b ) { return new Vec3( a.X - b.X, a.Y - b.Y, a.Z - b.Z ); }
		public static Vec3 operator -( Vec3 v ) { return new Vec3( -v.X, -v.Y, -v.Z ); }
		public static Vec3 operator *( Vec3 v, float s ) { return new Vec3( v.X * s, v.Y * s, v.Z * s ); }
		public static Vec3 operator *( Vec3 a, Vec3 b ) { return new Vec3( a.X * b.X, a.Y * b.Y, a.Z * b.Z ); }
		public static Vec3 operator *( float s, Vec3 v ) { return v * s; }
		public static Vec3 operator /( Vec3 v, float s ) { return new Vec3( v.X / s, v.Y / s, v.Z / s ); }
		public static bool operator ==( Vec3 a, Vec3 b ) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
		public static bool operator !=( Vec3 a, Vec3 b ) { return !( a == b ); }

		public override bool Equals( object obj ) { return obj is Vec3 && this == (Vec3)obj; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() * 31 ^ Z.GetHashCode() * 961; }

		public float LengthSqr() { return X * X + Y * Y + Z * Z; }
		public float Length() { return (float)Math.Sqrt( LengthSqr() ); }
		public float LengthFast() { return Length(); }

		/// <summary>True when each component differs by no more than the epsilon.</summary>
		public bool Equals( Vec3 v, float epsilon )
		{
			return Math.Abs( X - v.X ) <= epsilon && Math.Abs( Y - v.Y ) <= epsilon && Math.Abs( Z - v.Z ) <= epsilon;
		}

		/// <summary>Makes the vector unit length; returns the length it had.</summary>
		public float Normalize()
		{
			float length = Length();
			if( length != 0 )
			{
				X /= length;
				Y /= length;
				Z /= length;
			}
			return length;
		}

		public Vec2 ToVec2() { return new Vec2( X, Y ); }

		public static void Cross( ref Vec3 a, ref Vec3 b, out Vec3 result )
		{
			result = new Vec3( a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X );
		}

		public static Vec3 Parse( string text )
		{
			string[] parts = text.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
			if( parts.Length != 3 )
				throw new FormatException( string.Format( "Cannot parse \"{0}\" as Vec3: three numbers expected.", text ) );
			return new Vec3( float.Parse( parts[ 0 ], CultureInfo.InvariantCulture ), float.Parse( parts[ 1 ], CultureInfo.InvariantCulture ),
				float.Parse( parts[ 2 ], CultureInfo.InvariantCulture ) );
		}

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} {1} {2}", X, Y, Z );
		}
	}
}
