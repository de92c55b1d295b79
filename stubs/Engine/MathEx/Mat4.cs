// Engine stand-in: Engine.MathEx.Mat4, a transform of rotation (Mat3) and translation; the callers
// build it only from those two.
using System;

namespace Engine.MathEx
{
	public struct Mat4
	{
		Mat3 rotation;
		Vec3 translation;

		public Mat4( Mat3 rotation, Vec3 translation )
		{
			this.rotation = rotation;
			this.translation = translation;
		}

		public static Mat4 operator *( Mat4 a, Mat4 b )
		{
			return new Mat4( a.rotation * b.rotation, a.rotation * b.translation + a.translation );
		}

		public static Vec3 operator *( Mat4 m, Vec3 v )
		{
			return m.rotation * v + m.translation;
		}
	}
}
