// Engine stand-in: Engine.MathEx angle types (Degree), written from the project's callers.
using System;
using System.Globalization;

namespace Engine.MathEx
{
	public struct Degree
	{
		float value;

		public Degree( float value )
		{
			this.value = value;
		}

		public static explicit operator float( Degree degree )
		{
			return degree.value;
		}

		public static explicit operator Degree( float value )
		{
			return new Degree( value );
		}

		public static bool operator ==( Degree a, Degree b ) { return a.value == b.value; }
		public static bool operator !=( Degree a, Degree b ) { return a.value != b.value; }

		public override bool Equals( object obj ) { return obj is Degree && this == (Degree)obj; }
		public override int GetHashCode() { return value.GetHashCode(); }

		public Radian InRadians()
		{
			return new Radian( value * MathFunctions.PI / 180 );
		}

		public static Degree Parse( string text )
		{
			return new Degree( float.Parse( text, CultureInfo.InvariantCulture ) );
		}

		public override string ToString()
		{
			return value.ToString( CultureInfo.InvariantCulture );
		}
	}
}
