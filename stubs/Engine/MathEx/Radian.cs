// Engine stand-in: Engine.MathEx.Radian, an angle in radians, and the property-grid converter
// that shows it in degrees.
using System;
using System.ComponentModel;

namespace Engine.MathEx
{
	public struct Radian
	{
		float value;

		public Radian( float value )
		{
			this.value = value;
		}

		public static explicit operator Radian( float value ) { return new Radian( value ); }
		public static explicit operator float( Radian angle ) { return angle.value; }
		public static explicit operator Radian( Degree angle ) { return angle.InRadians(); }

		public static Radian operator -( Radian a, Radian b ) { return new Radian( a.value - b.value ); }
		public static Radian operator *( Radian a, float s ) { return new Radian( a.value * s ); }
		public static bool operator ==( Radian a, Radian b ) { return a.value == b.value; }
		public static bool operator !=( Radian a, Radian b ) { return a.value != b.value; }
		public static bool operator <( Radian a, Radian b ) { return a.value < b.value; }
		public static bool operator >( Radian a, Radian b ) { return a.value > b.value; }

		public override bool Equals( object obj ) { return obj is Radian && this == (Radian)obj; }
		public override int GetHashCode() { return value.GetHashCode(); }

		public override string ToString()
		{
			return value.ToString( System.Globalization.CultureInfo.InvariantCulture );
		}

		public Degree InDegrees()
		{
			return new Degree( value * 180 / MathFunctions.PI );
		}
	}

	/// <summary>Shows a Radian property in degrees in the property grid.</summary>
	public class RadianAsDegreeConverter : TypeConverter
	{
	}
}
