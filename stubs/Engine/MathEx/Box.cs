// Engine stand-in: Engine.MathEx.Box, an oriented box (centre, half extents, axes).
using System;

namespace Engine.MathEx
{
	public struct Box
	{
		public Vec3 Center;
		public Vec3 Extents;
		public Mat3 Axis;

		/// <summary>The local bounds placed at the position, turned by the rotation.</summary>
		public Box( ref Bounds bounds, ref Vec3 position, ref Mat3 rotation )
		{
			Center = position + rotation * bounds.GetCenter();
			Extents = bounds.GetSize() * .5f;
			Axis = rotation;
		}

		public Bounds ToBounds()
		{
			Vec3 half = Abs( Axis.Item0 ) * Extents.X + Abs( Axis.Item1 ) * Extents.Y + Abs( Axis.Item2 ) * Extents.Z;
			return new Bounds( Center - half, Center + half );
		}

		static Vec3 Abs( Vec3 v )
		{
			return new Vec3( Math.Abs( v.X ), Math.Abs( v.Y ), Math.Abs( v.Z ) );
		}
	}
}
