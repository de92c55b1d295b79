/*
 * Sphere collision shape defined only by its radius, which has a default of 1. The radius setter
 * rebuilds the body and invalidates the cached volume, which in turn recalculates mass. The class
 * provides debug drawing as three circles, tests for whether a point is inside, distance to the
 * surface, world bounds, copying, and text-block load and save.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using Engine.MathEx;
using Engine.Utils;

namespace Engine.PhysicsSystem
{
	/// <summary>
	/// A sphere shape.
	/// </summary>
	public sealed class SphereShape : Shape
	{
		float radius = 1;

		internal SphereShape( Body body )
			: base( Type.Sphere, body )
		{
		}

		/// <summary>
		/// Gets or sets the radius.
		/// </summary>
		[DefaultValue( 1.0f )]
		[RefreshProperties( RefreshProperties.Repaint )]
		[Category( "Sphere" )]
		public float Radius
		{
			get { return radius; }
			set
			{
				// Negative radii are made positive and zero becomes 0.01; for example, -2 becomes
				// 2 and 0 becomes 0.01.
				value = Math.Abs( value );
				if( value == 0 )
					value = .01f;
				radius = value;
				Body._ReCreateInWorldInternal();
				// Marking the volume stale also triggers a mass recalculation through
				// NeedUpdateCachedVolume.
				NeedUpdateCachedVolume();
			}
		}

		/// <summary>
		/// Returns a string that represents the SphereShape.
		/// </summary>
		/// <returns>A string that represents the SphereShape.</returns>
		public override string ToString()
		{
			return "Sphere";
		}

		protected internal override void OnDebugRender( DebugGeometry debugGeometry, ref Mat4 bodyTransform, bool simpleGeometry )
		{
			Mat4 transform = bodyTransform;
			if( !IsIdentityTransform )
				transform *= GetTransform();

			// Draws 32 segments of pi/16 each per circle, with one circle in each of the XY, YZ
			// and XZ planes.
			for( float angle = 0; angle < MathFunctions.PI * 2; angle += MathFunctions.PI / 16 )
			{
				float sin = MathFunctions.Sin16( angle );
				float cos = MathFunctions.Cos16( angle );
				float sin2 = MathFunctions.Sin16( angle + MathFunctions.PI / 16 );
				float cos2 = MathFunctions.Cos16( angle + MathFunctions.PI / 16 );

				Vec3 from, to;

				from = new Vec3( cos, sin, 0 ) * Radius;
				to = new Vec3( cos2, sin2, 0 ) * Radius;
				debugGeometry.AddLine( transform * from, transform * to );

				from = new Vec3( 0, cos, sin ) * Radius;
				to = new Vec3( 0, cos2, sin2 ) * Radius;
				debugGeometry.AddLine( transform * from, transform * to );

				from = new Vec3( cos, 0, sin ) * Radius;
				to = new Vec3( cos2, 0, sin2 ) * Radius;
				debugGeometry.AddLine( transform * from, transform * to );
			}
		}

		protected internal override bool OnIsContainsPoint( ref Vec3 localPosition )
		{
			// Uses a strict comparison, so points exactly on the surface count as outside.
			return localPosition.LengthSqr() < radius * radius;
		}

		protected internal override float OnGetPointDistance( ref Vec3 localPosition )
		{
			// Distance from the surface, which is 0 for points inside; for example, a point 3
			// units from the centre with radius 1 gives 2.
			float result = localPosition.LengthFast() - radius;
			if( result < 0 )
				result = 0;
			return result;
		}

		public override void GetGlobalBounds( out Bounds bounds )
		{
			// Only the shape's local offset, rotated by the body, moves the centre; the shape's
			// own rotation does not change a sphere's bounds.
			Vec3 position = Body._positionInternal;
			if( !IsIdentityTransform )
				position += Body._rotationInternal * Position;

			// An axis-aligned cube with half-size radius; for example, radius 0.5 at (1,2,3) gives
			// min (0.5,1.5,2.5) and max (1.5,2.5,3.5).
			bounds = new Bounds( position - new Vec3( radius, radius, radius ), position + new Vec3( radius, radius, radius ) );
		}

		protected internal override void OnCopyDataFrom( Shape source )
		{
			base.OnCopyDataFrom( source );

			Radius = ( (SphereShape)source ).radius;
		}

		protected internal override bool OnLoad( TextBlock block, string modelFileName )
		{
			if( !base.OnLoad( block, modelFileName ) )
				return false;

			//load radius
			if( block.IsAttributeExist( "radius" ) )
				Radius = float.Parse( block.GetAttribute( "radius" ) );

			return true;
		}

		protected internal override void OnSave( TextBlock block )
		{
			base.OnSave( block );

			//radius
			if( Radius != 1 )
				block.SetAttribute( "radius", Radius.ToString() );
		}

		protected internal override float OnCalculateVolume()
		{
			// The constant is 4/3 times pi, so radius 2 gives about 33.51.
			return 4.188790204786391f * Radius * Radius * Radius;
		}
	}

}
