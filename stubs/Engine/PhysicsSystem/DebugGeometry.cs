// Engine stand-in: Engine.PhysicsSystem.DebugGeometry, the debug lines of the physics shapes and
// joints, kept as data (nothing is drawn).
using System;
using System.Collections.Generic;
using Engine.MathEx;

namespace Engine.PhysicsSystem
{
	public class DebugGeometry
	{
		List<Vec3> lines = new List<Vec3>();

		public void AddLine( Vec3 start, Vec3 end )
		{
			lines.Add( start );
			lines.Add( end );
		}

		/// <summary>Adds the edges of the triangles, transformed.</summary>
		public void AddVertexIndexBuffer( Vec3[] vertices, int[] indices, Mat4 transform, bool wireframe, bool depthTest, bool depthWrite )
		{
			for( int n = 0; n + 2 < indices.Length; n += 3 )
			{
				for( int corner = 0; corner < 3; corner++ )
					AddLine( transform * vertices[ indices[ n + corner ] ], transform * vertices[ indices[ n + ( corner + 1 ) % 3 ] ] );
			}
		}
	}
}
