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

		public static Degree Parse( string text )
		{
			return new Degree( float.Parse( text, CultureInfo.InvariantCulture ) );
		}

		public override string ToString()
		{
			return value.ToString( CultureInfo.InvariantCulture );
		}
	}

	public struct Radian
	{
		float value;

		public Radian( float value )
		{
			this.value = value;
		}

		public override string ToString()
		{
			return value.ToString( CultureInfo.InvariantCulture );
		}
	}
}
