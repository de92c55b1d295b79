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

		public static ColorValue operator *( ColorValue c, float s ) { return new ColorValue( c.Red * s, c.Green * s, c.Blue * s, c.Alpha ); }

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
