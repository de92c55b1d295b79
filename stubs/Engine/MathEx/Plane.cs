// Engine stand-in: Engine.MathEx.Plane, the points whose distance along the normal is the plane's
// distance.
using System;

namespace Engine.MathEx
{
	public struct Plane
	{
		public Vec3 Normal;
		public float Distance;

		public Plane( Vec3 normal, float distance )
		{
			Normal = normal;
			Distance = distance;
		}

		/// <summary>Where the line through the two points meets the plane: the scale of the way from
		/// start to end (0 at start, 1 at end); false when the line runs parallel to the plane.</summary>
		public bool LineIntersection( Vec3 start, Vec3 end, out float scale )
		{
			Vec3 way = end - start;
			float along = Normal.X * way.X + Normal.Y * way.Y + Normal.Z * way.Z;
			scale = 0;
			if( along == 0 )
				return false;
			scale = ( Distance - ( Normal.X * start.X + Normal.Y * start.Y + Normal.Z * start.Z ) ) / along;
			return true;
		}
	}
}
