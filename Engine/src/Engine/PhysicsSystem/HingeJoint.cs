/*
 * Describes a single-axis hinge between two bodies: an anchor point plus one rotation axis, with
 * the physics-library behavior provided by derived classes. Setters call ReCreateInWorld to
 * rebuild the joint, while UpdateDataFromLibrary writes back simulated values without a rebuild.
 * The data is saved as an "anchor" attribute with an "axis" child block, and it can be copied from
 * another hinge or placed from a model declaration.
 */
using System;
using System.ComponentModel;
using Engine.Utils;
using Engine.MathEx;

namespace Engine.PhysicsSystem
{
	public abstract class HingeJoint : Joint
	{
		RotationAxis axis;

		/// <summary>
		/// The given axis is attached to this joint through _InitInternal.
		/// </summary>
		protected HingeJoint( Body body1, Body body2, RotationAxis axis )
			: base( Type.Hinge, body1, body2 )
		{
			this.axis = axis;
			axis._InitInternal( this );
		}

		Vec3 anchor;
		[Category( "General" )]
		public Vec3 Anchor
		{
			get { return anchor; }
			set
			{
				anchor = value;
				ReCreateInWorld();
			}
		}

		[Category( "General" )]
		[TypeConverter( typeof( ExpandableObjectConverter ) )]
		public RotationAxis Axis
		{
			get { return axis; }
		}

		public override string ToString()
		{
			string s = "Hinge";
			if( !string.IsNullOrEmpty( Name ) )
				s += ": " + Name;
			return s;
		}

		/// <summary>
		/// Once the joint is broken, the position falls back to the first body's position instead
		/// of the stored anchor.
		/// </summary>
		public override Vec3 GetPosition()
		{
			if( Broken )
				return Body1.Position;
			return Anchor;
		}

		/// <summary>
		/// Writes the fields directly instead of using the setters, so reading state back from the
		/// library does not re-create the joint.
		/// </summary>
		protected void UpdateDataFromLibrary( ref Vec3 anchor, ref Vec3 axisDirection )
		{
			this.anchor = anchor;
			axis.direction = axisDirection;
		}

		protected internal override void OnCopyDataFrom( Joint source )
		{
			base.OnCopyDataFrom( source );

			// The source must be a HingeJoint, otherwise the cast throws.
			HingeJoint s = (HingeJoint)source;
			Anchor = s.anchor;
			Axis._CopyDataFromInternal( s.Axis );
		}

		/// <summary>
		/// Both entries are optional and keep their current values when missing. An axis block that
		/// fails to load fails the whole load.
		/// </summary>
		protected internal override bool OnLoad( TextBlock block, string modelFileName )
		{
			if( !base.OnLoad( block, modelFileName ) )
				return false;

			if( block.IsAttributeExist( "anchor" ) )
				Anchor = Vec3.Parse( block.GetAttribute( "anchor" ) );

			TextBlock axisBlock = block.FindChild( "axis" );
			if( axisBlock != null )
			{
				if( !Axis._LoadInternal( axisBlock, modelFileName ) )
					return false;
			}
			return true;
		}

		protected internal override void OnSave( TextBlock block )
		{
			base.OnSave( block );

			block.SetAttribute( "anchor", Anchor.ToString() );

			TextBlock axis = block.AddChild( "axis" );
			Axis._SaveInternal( axis );
		}

		protected override void OnDebugRender( DebugGeometry debugGeometry, float timeInterpolate, float alpha,
			bool simpleGeometry )
		{
			base.OnDebugRender( debugGeometry, timeInterpolate, alpha, simpleGeometry );

			// The axis is drawn as a segment centered on the anchor, half the direction vector to
			// each side.
			if( !Broken )
			{
				Vec3 start = Anchor;
				Vec3 end = Axis.Direction * 0.5f;
				debugGeometry.AddLine( start - end, start + end );
			}
		}

		/// <summary>
		/// The single axis has index 1. Any other index returns null, and GetAxisIndex returns -1
		/// for a foreign axis.
		/// </summary>
		public override BaseAxis GetAxisByIndex( int index )
		{
			if( index == 1 )
				return axis;
			return null;
		}

		public override int GetAxisIndex( BaseAxis axis )
		{
			if( this.axis == axis )
				return 1;
			return -1;
		}

		protected internal override void OnResetTransformFromModelDeclaration( Joint declarationJoint, ref Vec3 position, ref Quat rotation )
		{
			base.OnResetTransformFromModelDeclaration( declarationJoint, ref position, ref rotation );

			HingeJoint joint = (HingeJoint)declarationJoint;
			// The anchor is rotated and then offset by position, while the axis direction is only
			// rotated.
			Anchor = position + joint.Anchor * rotation;
			Axis.Direction = joint.Axis.Direction * rotation;
		}
	}
}
