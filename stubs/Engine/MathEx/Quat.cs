// Engine stand-in: Engine.MathEx.Quat, a rotation quaternion, written from the project's callers.
using System;
using System.Globalization;

namespace Engine.MathEx
{
	public struct Quat
	{
		public float X;
		public float Y;
		public float Z;
		public float W;

		public static readonly Quat Identity = new Quat( 0, 0, 0, 1 );

		public Quat( float x, float y, float z, float w )
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public static Quat Parse( string text )
		{
			string[] parts = text.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
			if( parts.Length != 4 )
				throw new FormatException( "Quat: four numbers expected: \"" + text + "\"." );
			return new Quat( float.Parse( parts[ 0 ], CultureInfo.InvariantCulture ), float.Parse( parts[ 1 ], CultureInfo.InvariantCulture ),
				float.Parse( parts[ 2 ], CultureInfo.InvariantCulture ), float.Parse( parts[ 3 ], CultureInfo.InvariantCulture ) );
		}

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} {1} {2} {3}", X, Y, Z, W );
		}
	}
}
