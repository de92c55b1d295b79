// Engine stand-in: Engine.MathEx.Range, a span of two floats.
using System;
using System.Globalization;

namespace Engine.MathEx
{
	public struct Range
	{
		public float Minimum;
		public float Maximum;

		public Range( float minimum, float maximum )
		{
			Minimum = minimum;
			Maximum = maximum;
		}

		public static Range Parse( string text )
		{
			string[] parts = text.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
			if( parts.Length != 2 )
				throw new FormatException( "Range: two numbers expected: \"" + text + "\"." );
			return new Range( float.Parse( parts[ 0 ], CultureInfo.InvariantCulture ), float.Parse( parts[ 1 ], CultureInfo.InvariantCulture ) );
		}

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} {1}", Minimum, Maximum );
		}
	}
}
