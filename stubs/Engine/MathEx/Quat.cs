// Engine stand-in: Engine.MathEx.Quat, a rotation quaternion, written from the project's callers.
// "v * q" and "q * v" both rotate the vector v by q.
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

		public static void Multiply( ref Quat a, ref Quat b, out Quat result )
		{
			result = new Quat(
				a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
				a.W * b.Y + a.Y * b.W + a.Z * b.X - a.X * b.Z,
				a.W * b.Z + a.Z * b.W + a.X * b.Y - a.Y * b.X,
				a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z );
		}

		public static Quat operator *( Quat a, Quat b )
		{
			Quat result;
			Multiply( ref a, ref b, out result );
			return result;
		}

		public static Vec3 operator *( Quat q, Vec3 v )
		{
			// v + 2w(u x v) + 2u x (u x v), u being the vector part
			Vec3 u = new Vec3( q.X, q.Y, q.Z );
			Vec3 uv, uuv;
			Vec3.Cross( ref u, ref v, out uv );
			Vec3.Cross( ref u, ref uv, out uuv );
			return v + uv * ( 2 * q.W ) + uuv * 2;
		}

		public static Vec3 operator *( Vec3 v, Quat q )
		{
			return q * v;
		}

		/// <summary>The direction the rotation turns the X axis to (the way an object faces).</summary>
		public Vec3 GetForward()
		{
			return this * Vec3.XAxis;
		}

		/// <summary>The rotation that turns the X axis along the direction, the Z axis kept upward.</summary>
		public static Quat FromDirectionZAxisUp( Vec3 direction )
		{
			float yaw = (float)Math.Atan2( direction.Y, direction.X ) / 2;
			float pitch = -(float)Math.Atan2( direction.Z, Math.Sqrt( direction.X * direction.X + direction.Y * direction.Y ) ) / 2;
			return new Quat( 0, 0, (float)Math.Sin( yaw ), (float)Math.Cos( yaw ) ) * new Quat( 0, (float)Math.Sin( pitch ), 0, (float)Math.Cos( pitch ) );
		}

		public static bool operator ==( Quat a, Quat b ) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
		public static bool operator !=( Quat a, Quat b ) { return !( a == b ); }

		public override bool Equals( object obj ) { return obj is Quat && this == (Quat)obj; }
		public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() * 31 ^ Z.GetHashCode() * 961 ^ W.GetHashCode() * 29791; }

		public void ToMat3( out Mat3 result )
		{
			result = new Mat3( this * new Vec3( 1, 0, 0 ), this * new Vec3( 0, 1, 0 ), this * new Vec3( 0, 0, 1 ) );
		}

		public static Quat Parse( string text )
		{
			string[] parts = text.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
			if( parts.Length != 4 )
				throw new FormatException( string.Format( "Cannot parse \"{0}\" as Quat: four numbers expected.", text ) );
			return new Quat( float.Parse( parts[ 0 ], CultureInfo.InvariantCulture ), float.Parse( parts[ 1 ], CultureInfo.InvariantCulture ),
				float.Parse( parts[ 2 ], CultureInfo.InvariantCulture ), float.Parse( parts[ 3 ], CultureInfo.InvariantCulture ) );
		}

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} {1} {2} {3}", X, Y, Z, W );
		}
	}
}
