// Engine stand-in: Engine.MathEx.Sphere, a centre and a radius.
using System;

namespace Engine.MathEx
{
	public struct Sphere
	{
		public Vec3 Origin;
		public float Radius;

		public Sphere( Vec3 origin, float radius )
		{
			Origin = origin;
			Radius = radius;
		}
	}
}
