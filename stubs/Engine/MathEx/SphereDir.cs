// Engine stand-in: Engine.MathEx.SphereDir, a direction given by two angles in radians: Horizontal
// turns about the Z axis from the X axis, Vertical rises from the XY plane towards Z.
using System;

namespace Engine.MathEx
{
	public struct SphereDir
	{
		public float Horizontal;
		public float Vertical;

		public SphereDir( float horizontal, float vertical )
		{
			Horizontal = horizontal;
			Vertical = vertical;
		}

		/// <summary>The unit vector of the direction.</summary>
		public Vec3 GetVector()
		{
			float cosVertical = (float)Math.Cos( Vertical );
			return new Vec3( (float)Math.Cos( Horizontal ) * cosVertical, (float)Math.Sin( Horizontal ) * cosVertical, (float)Math.Sin( Vertical ) );
		}

		public static SphereDir FromVector( Vec3 direction )
		{
			return new SphereDir( (float)Math.Atan2( direction.Y, direction.X ),
				(float)Math.Atan2( direction.Z, Math.Sqrt( direction.X * direction.X + direction.Y * direction.Y ) ) );
		}
	}
}
