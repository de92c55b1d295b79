// Engine stand-in: Engine.MathEx.Bounds, an axis-aligned box (minimum, maximum).
using System;

namespace Engine.MathEx
{
	public struct Bounds
	{
		public Vec3 Minimum;
		public Vec3 Maximum;

		public Bounds( Vec3 minimum, Vec3 maximum )
		{
			Minimum = minimum;
			Maximum = maximum;
		}

		public Vec3 GetCenter() { return ( Minimum + Maximum ) * .5f; }
		public Vec3 GetSize() { return Maximum - Minimum; }

		/// <summary>Whether the two boxes overlap (touching counts).</summary>
		public bool IsIntersectsBounds( Bounds bounds )
		{
			return Minimum.X <= bounds.Maximum.X && bounds.Minimum.X <= Maximum.X &&
				Minimum.Y <= bounds.Maximum.Y && bounds.Minimum.Y <= Maximum.Y &&
				Minimum.Z <= bounds.Maximum.Z && bounds.Minimum.Z <= Maximum.Z;
		}

		/// <summary>Where the ray (origin + direction * scale, scale 0..1) enters the box: the scale
		/// and the normal of the face it enters by (zero when the origin is inside).</summary>
		public bool RayIntersection( Ray ray, out float scale, out Vec3 normal )
		{
			float enter = 0, exit = 1;
			normal = Vec3.Zero;
			for( int axis = 0; axis < 3; axis++ )
			{
				float origin = Get( ray.Origin, axis ), direction = Get( ray.Direction, axis );
				float min = Get( Minimum, axis ), max = Get( Maximum, axis );
				scale = 0;
				if( direction == 0 )
				{
					if( origin < min || origin > max )
						return false;
					continue;
				}
				float near = ( ( direction > 0 ? min : max ) - origin ) / direction;
				float far = ( ( direction > 0 ? max : min ) - origin ) / direction;
				if( near > enter )
				{
					enter = near;
					normal = Vec3.Zero;
					if( axis == 0 ) normal.X = -Math.Sign( direction );
					else if( axis == 1 ) normal.Y = -Math.Sign( direction );
					else normal.Z = -Math.Sign( direction );
				}
				if( far < exit )
					exit = far;
				if( enter > exit )
					return false;
			}
			scale = enter;
			return true;
		}

		static float Get( Vec3 v, int axis )
		{
			return axis == 0 ? v.X : axis == 1 ? v.Y : v.Z;
		}
	}
}
