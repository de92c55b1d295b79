// Engine stand-in: Engine.MathEx.Vec2i, a two-component integer vector.
using System;
using System.Globalization;

namespace Engine.MathEx
{
	public struct Vec2i
	{
		public int X;
		public int Y;

		public static readonly Vec2i Zero = new Vec2i( 0, 0 );

		public Vec2i( int x, int y )
		{
			X = x;
			Y = y;
		}

		/// <summary>The component of the index: 0 is X, 1 is Y.</summary>
		public int this[ int index ]
		{
			get
			{
				if( index == 0 )
					return X;
				if( index == 1 )
					return Y;
				throw new ArgumentOutOfRangeException( "index" );
			}
		}

		public static bool operator ==( Vec2i a, Vec2i b ) { return a.X == b.X && a.Y == b.Y; }
		public static bool operator !=( Vec2i a, Vec2i b ) { return !( a == b ); }

		public override bool Equals( object obj ) { return obj is Vec2i && this == (Vec2i)obj; }

		public override int GetHashCode() { return X ^ ( Y * 397 ); }

		public Vec2 ToVec2()
		{
			return new Vec2( X, Y );
		}

		public static Vec2i Parse( string text )
		{
			string[] parts = text.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
			if( parts.Length != 2 )
				throw new FormatException( "Vec2i: two integers expected: \"" + text + "\"." );
			return new Vec2i( int.Parse( parts[ 0 ], CultureInfo.InvariantCulture ), int.Parse( parts[ 1 ], CultureInfo.InvariantCulture ) );
		}

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} {1}", X, Y );
		}
	}
}
