// Engine stand-in: Engine.MathEx.ColorValue, a colour of four float components.
using System;
using System.Globalization;

namespace Engine.MathEx
{
	public struct ColorValue
	{
		public float Red;
		public float Green;
		public float Blue;
		public float Alpha;

		public ColorValue( float red, float green, float blue )
			: this( red, green, blue, 1 )
		{
		}

		public ColorValue( float red, float green, float blue, float alpha )
		{
			Red = red;
			Green = green;
			Blue = blue;
			Alpha = alpha;
		}

		/// <summary>Reads "r g b" or "r g b a".</summary>
		public static ColorValue Parse( string text )
		{
			string[] parts = text.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
			if( parts.Length != 3 && parts.Length != 4 )
				throw new FormatException( "ColorValue: three or four numbers expected: \"" + text + "\"." );
			float[] v = new float[ 4 ] { 0, 0, 0, 1 };
			for( int n = 0; n < parts.Length; n++ )
				v[ n ] = float.Parse( parts[ n ], CultureInfo.InvariantCulture );
			return new ColorValue( v[ 0 ], v[ 1 ], v[ 2 ], v[ 3 ] );
		}

		public static ColorValue operator *( ColorValue c, float s ) { return new ColorValue( c.Red * s, c.Green * s, c.Blue * s, c.Alpha ); }
		public static readonly ColorValue Zero = new ColorValue( 0, 0, 0, 0 );
		public static bool operator ==( ColorValue a, ColorValue b ) { return a.Red == b.Red && a.Green == b.Green && a.Blue == b.Blue && a.Alpha == b.Alpha; }
		public static bool operator !=( ColorValue a, ColorValue b ) { return !( a == b ); }
		public override bool Equals( object obj ) { return obj is ColorValue && this == (ColorValue)obj; }
		public override int GetHashCode() { return Red.GetHashCode() ^ Green.GetHashCode() * 31 ^ Blue.GetHashCode() * 961 ^ Alpha.GetHashCode() * 29791; }

		public Vec4 ToVec4()
		{
			return new Vec4( Red, Green, Blue, Alpha );
		}

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} {1} {2} {3}", Red, Green, Blue, Alpha );
		}
	}
}
