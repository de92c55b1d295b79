// Engine stand-in: Engine.MathEx.Ray, a segment from its origin along its direction (whose length
// is the ray's length).
using System;

namespace Engine.MathEx
{
	public struct Ray
	{
		public Vec3 Origin;
		public Vec3 Direction;

		public Ray( Vec3 origin, Vec3 direction )
		{
			Origin = origin;
			Direction = direction;
		}

		public Vec3 GetPointOnRay( float scale )
		{
			return Origin + Direction * scale;
		}
	}
}
