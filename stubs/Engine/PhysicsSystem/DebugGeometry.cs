// Engine stand-in: Engine.PhysicsSystem.DebugGeometry, where the physics shapes and joints draw their
// debug lines (nothing is drawn).
using System;
using Engine.MathEx;

namespace Engine.PhysicsSystem
{
	public class DebugGeometry
	{
		public void AddLine( Vec3 start, Vec3 end )
		{
		}

		public void AddVertexIndexBuffer( Vec3[] vertices, int[] indices, Mat4 transform, bool wireframe, bool depthTest, bool depthWrite )
		{
		}
	}
}
