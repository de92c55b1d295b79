using Engine.MathEx;

namespace Engine.PhysicsSystem
{
	/// <summary>
	/// Result of a ray cast.
	/// </summary>
	public struct RayCastResult
	{
		/// <summary>
		/// Plain value holder; a default instance has a null shape, zero vectors, zero distance and
		/// triangle index zero, so callers must check Shape before trusting the other fields.
		/// </summary>
		Shape shape;
		Vec3 position;
		Vec3 normal;
		float distance;
		int triangleID;

		/// <summary>
		/// Gets or sets the shape that was hit.
		/// </summary>
		public Shape Shape
		{
			get { return shape; }
			set { shape = value; }
		}

		/// <summary>
		/// Gets or sets the hit position.
		/// </summary>
		public Vec3 Position
		{
			get { return position; }
			set { position = value; }
		}

		/// <summary>
		/// Gets or sets the hit normal.
		/// </summary>
		public Vec3 Normal
		{
			get { return normal; }
			set { normal = value; }
		}

		/// <summary>
		/// Gets or sets the distance to the hit.
		/// </summary>
		public float Distance
		{
			get { return distance; }
			set { distance = value; }
		}

		/// <summary>
		/// Gets or sets the index of the triangle that was hit.
		/// </summary>
		public int TriangleID
		{
			get { return triangleID; }
			set { triangleID = value; }
		}
	}
}
