/*
 * Holds a grid of 16-bit height samples with per-sample hole flags and turns it into a triangle
 * mesh for collision and debug drawing. GetVerticesAndIndices builds the mesh lazily and caches it
 * in two variants: one with every cell, one without hole cells. Each setter that changes the grid
 * clears both caches and asks the body to re-create itself in the world. Bounds come from the grid
 * size and scale, not from the mesh. Loading, saving and point queries are not supported for this
 * shape.
 */
using System;
using System.Runtime.InteropServices;
using Engine.Utils;
using Engine.MathEx;

namespace Engine.PhysicsSystem
{
	public sealed class HeightFieldShape : Shape
	{
		/// <summary>
		/// Cached meshes built by GetVerticesAndIndices. The WithHoles pair covers every cell and
		/// the other pair skips hole cells. Any setter that changes the grid nulls all four, so the
		/// next request rebuilds them.
		/// </summary>
		Vec3[] verticesWithHoles;
		int[] indicesWithHoles;
		Vec3[] vertices;
		int[] indices;

		internal HeightFieldShape( Body body )
			: base( Type.HeightField, body )
		{
		}

		Vec3 samplesScale = new Vec3( 1, 1, 1 );
		public Vec3 SamplesScale
		{
			get { return samplesScale; }
			set
			{
				samplesScale = value;
				vertices = null;
				indices = null;
				verticesWithHoles = null;
				indicesWithHoles = null;
				Body._ReCreateInWorldInternal();
			}
		}

		/// <summary>
		/// X is the row length and Samples is indexed y * X + x, so Samples must hold at least X *
		/// Y entries.
		/// </summary>
		Vec2i sampleCount;
		public Vec2i SampleCount
		{
			get { return sampleCount; }
			set
			{
				sampleCount = value;
				vertices = null;
				indices = null;
				verticesWithHoles = null;
				indicesWithHoles = null;
				Body._ReCreateInWorldInternal();
			}
		}

		/// <summary>
		/// Explicit layout packs each sample into 3 bytes with no padding: a 16-bit height at
		/// offset 0 and the hole flag at offset 2.
		/// </summary>
		[StructLayout( LayoutKind.Explicit, Size = 3 )]
		public struct Sample
		{
			[FieldOffset( 0 )]
			ushort height;

			[FieldOffset( 2 )]
			bool hole;

			public ushort Height
			{
				get { return height; }
				set { height = value; }
			}

			public bool Hole
			{
				get { return hole; }
				set { hole = value; }
			}
		}

		Sample[] samples;
		public Sample[] Samples
		{
			get { return samples; }
			set
			{
				samples = value;
				vertices = null;
				indices = null;
				verticesWithHoles = null;
				indicesWithHoles = null;
				Body._ReCreateInWorldInternal();
			}
		}

		float verticalExtent;
		public float VerticalExtent
		{
			get { return verticalExtent; }
			set
			{
				verticalExtent = value;
				Body._ReCreateInWorldInternal();
			}
		}

		public override string ToString()
		{
			return "HeightField";
		}

		/// <summary>
		/// Returns the cached arrays for the requested variant and builds them on first use. The
		/// returned arrays are the cache itself, so later calls return the same instances until a
		/// setter clears them.
		/// </summary>
		public void GetVerticesAndIndices( bool addHoleTriangles,
			out Vec3[] vertices, out int[] indices )
		{
			if( addHoleTriangles )
			{
				vertices = verticesWithHoles;
				indices = indicesWithHoles;
			}
			else
			{
				vertices = this.vertices;
				indices = this.indices;
			}

			// A null vertex array means this variant has not been built since the last change.
			if( vertices == null )
			{
				// The first pass counts cells so the index array can be sized exactly, at six
				// indices per included cell. A cell is skipped only when holes are excluded and
				// the sample at its corner (x, y) is flagged as a hole.
				int indexCount = 0;
				for( int y = 0; y < sampleCount.Y - 1; y++ )
				{
					for( int x = 0; x < sampleCount.X - 1; x++ )
					{
						if( addHoleTriangles || !samples[ y * sampleCount.X + x ].Hole )
							indexCount += 6;
					}
				}

				// Every sample becomes a vertex, including hole samples, so vertex numbering stays
				// y * X + x and the index math holds.
				vertices = new Vec3[ sampleCount.X * sampleCount.Y ];
				indices = new int[ indexCount ];

				int verticesIndex = 0;
				for( int y = 0; y < sampleCount.Y; y++ )
				{
					for( int x = 0; x < sampleCount.X; x++ )
					{
						Sample sample = samples[ y * sampleCount.X + x ];

						// Heights map 0..65535 onto 0..SamplesScale.Z. For example, with a Z scale
						// of 10, a height of 32768 gives about 5.0.
						float height = sample.Height * samplesScale.Z * ( 1.0f / ushort.MaxValue );

						// The grid lies in the XY plane at (x * scale.X, y * scale.Y), and height
						// goes along Z.
						Vec2 pos = new Vec2( x, y ) * samplesScale.ToVec2();
						vertices[ verticesIndex ] = new Vec3( pos.X, pos.Y, height );
						verticesIndex++;
					}
				}

				int indicesIndex = 0;
				for( int y = 0; y < sampleCount.Y - 1; y++ )
				{
					for( int x = 0; x < sampleCount.X - 1; x++ )
					{
						if( addHoleTriangles || !samples[ y * sampleCount.X + x ].Hole )
						{
							// Each cell is split along the diagonal from (x, y) to (x+1, y+1) into
							// two triangles. In a 3x3 grid, cell (0,0) yields 0,4,3 and 0,1,4.
							indices[ indicesIndex ] = y * sampleCount.X + x;
							indicesIndex++;
							indices[ indicesIndex ] = ( y + 1 ) * sampleCount.X + ( x + 1 );
							indicesIndex++;
							indices[ indicesIndex ] = ( y + 1 ) * sampleCount.X + ( x );
							indicesIndex++;

							indices[ indicesIndex ] = y * sampleCount.X + x;
							indicesIndex++;
							indices[ indicesIndex ] = y * sampleCount.X + ( x + 1 );
							indicesIndex++;
							indices[ indicesIndex ] = ( y + 1 ) * sampleCount.X + ( x + 1 );
							indicesIndex++;
						}
					}
				}

				// Both arrays must be filled exactly. A mismatch means the counting pass and the
				// filling pass disagree on which cells are included.
				System.Diagnostics.Trace.Assert( vertices.Length == verticesIndex );
				System.Diagnostics.Trace.Assert( indices.Length == indicesIndex );

				if( addHoleTriangles )
				{
					verticesWithHoles = vertices;
					indicesWithHoles = indices;
				}
				else
				{
					this.vertices = vertices;
					this.indices = indices;
				}
			}
		}

		/// <summary>
		/// Debug drawing uses the mesh without hole cells, so holes show as gaps. The shape's own
		/// transform is applied on top of the body transform only when it is not identity.
		/// </summary>
		protected internal override void OnDebugRender( DebugGeometry debugGeometry,
			ref Mat4 bodyTransform, bool simpleGeometry )
		{
			Vec3[] vertices;
			int[] indices;
			GetVerticesAndIndices( false, out vertices, out indices );

			Mat4 localTransform = bodyTransform;
			if( !IsIdentityTransform )
				localTransform *= GetTransform();

			debugGeometry.AddVertexIndexBuffer( vertices, indices, localTransform, false, true, false );
		}

		protected internal override bool OnIsContainsPoint( ref Vec3 localPosition )
		{
			// Point queries are not supported for this shape and are reported through Log.Fatal.
			Log.Fatal( "HeightFieldShape.IsContainsPoint() is not supported." );
			return false;
		}

		protected internal override float OnGetPointDistance( ref Vec3 localPosition )
		{
			Log.Fatal( "HeightFieldShape.GetPointDistance() is not supported." );
			return 0;
		}

		/// <summary>
		/// Builds an oriented box from the shape's world pose and returns its axis-aligned bounds.
		/// The local box spans from the origin to SampleCount times SamplesScale in X and Y, and to
		/// SamplesScale.Z in height, which covers the largest possible sample.
		/// </summary>
		public override void GetGlobalBounds( out Bounds bounds )
		{
			Vec3 globalPosition = Body.Position;
			Quat globalRotation = Body.Rotation;

			if( !IsIdentityTransform )
			{
				// The shape's local offset is rotated by the body rotation before it is added. The
				// rotations are then composed, body first and shape second.
				Vec3 localOffset = Position * Body.Rotation;
				globalPosition.X += localOffset.X;
				globalPosition.Y += localOffset.Y;
				globalPosition.Z += localOffset.Z;

				Quat localRotation = Rotation;
				Quat globalRotation2;
				Quat.Multiply( ref globalRotation, ref localRotation, out globalRotation2 );
				globalRotation = globalRotation2;
			}

			Mat3 globalRotationMat;
			globalRotation.ToMat3( out globalRotationMat );

			Bounds boundsLocal = new Bounds( Vec3.Zero,
				SamplesScale * new Vec3( sampleCount.X, sampleCount.Y, 1 ) );

			Box box = new Box( ref boundsLocal, ref globalPosition, ref globalRotationMat );
			bounds = box.ToBounds();
		}

		/// <summary>
		/// Each assignment goes through the property setters, so the caches are cleared and the
		/// body is re-created. Samples gets a new array of its own, so the two shapes do not share
		/// sample storage.
		/// </summary>
		protected internal override void OnCopyDataFrom( Shape source )
		{
			base.OnCopyDataFrom( source );

			SamplesScale = ( (HeightFieldShape)source ).SamplesScale;
			SampleCount = ( (HeightFieldShape)source ).SampleCount;

			Sample[] samplesNew = ( (HeightFieldShape)source ).Samples;
			if( samplesNew != null )
			{
				Samples = new Sample[ samplesNew.Length ];
				for( int n = 0; n < samplesNew.Length; n++ )
					Samples[ n ] = samplesNew[ n ];
			}
			else
				Samples = null;
		}

		protected internal override bool OnLoad( TextBlock block,
			string modelFileName )
		{
			if( !base.OnLoad( block, modelFileName ) )
				return false;

			// After the base shape data is loaded, loading the height field itself is reported as
			// unsupported.
			Log.Fatal( "HeightFieldShape.Load() is not supported." );

			return true;
		}

		protected internal override void OnSave( TextBlock block )
		{
			base.OnSave( block );

			Log.Fatal( "HeightFieldShape.Save() is not supported." );
		}

		protected internal override float OnCalculateVolume()
		{
			return 0;
		}
	}
}
