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
