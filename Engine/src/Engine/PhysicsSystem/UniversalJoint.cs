using System;
using System.ComponentModel;
using Engine.MathEx;
using Engine.Utils;

namespace Engine.PhysicsSystem
{
	/// <summary>
	/// An universal joint constrains two points of two objects to coincide. No order is associated with the objects.
	/// </summary>
	public abstract class UniversalJoint : Joint
	{
		// variables
		Vec3 anchor;
		/// <summary>
		/// Both axes are registered with this joint in the constructor; the object references never
		/// change afterwards, only their data is copied in.
		/// </summary>
		RotationAxis axis1;
		RotationAxis axis2;

		/// <summary>
		/// Creates an instance of the <see cref="UniversalJoint"/> class.
		/// </summary>
		/// <param name="body1">The first body.Cannot be null.</param>
		/// <param name="body2">The second body or null.</param>
		/// <param name="axis1">First rotation axis.</param>
		/// <param name="axis2">Second rotation axis.</param>
		protected UniversalJoint( Body body1, Body body2, RotationAxis axis1, RotationAxis axis2 )
			: base( Type.Universal, body1, body2 )
		{
			this.axis1 = axis1;
			// Each axis is bound to this joint right after it is stored, so it can report back to
			// its owner.
			axis1._InitInternal( this );
			this.axis2 = axis2;
			axis2._InitInternal( this );
		}

		/// <summary>
		/// Gets or sets the anchor.
		/// </summary>
		[Category( "General" )]
		public Vec3 Anchor
		{
			get { return anchor; }
			set
			{
				anchor = value;
				// Any anchor change rebuilds the joint in the physics world; setting it in a loop
				// rebuilds each time.
				ReCreateInWorld();
			}
		}

		/// <summary>
		/// Gets the first rotation axis.
		/// </summary>
		[Category( "General" )]
		[TypeConverter( typeof( ExpandableObjectConverter ) )]
		public RotationAxis Axis1
		{
			get { return axis1; }
		}

		/// <summary>
		/// Gets the second rotation axis.
		/// </summary>
		[Category( "General" )]
		[TypeConverter( typeof( ExpandableObjectConverter ) )]
		public RotationAxis Axis2
		{
			get { return axis2; }
		}

		/// <summary>
		/// Returns a <see cref="string"/> that represents the current <see cref="UniversalJoint"/>.
		/// </summary>
		/// <returns>A string that represents the current <see cref="UniversalJoint"/>.</returns>
		public override string ToString()
		{
			string str = "Universal";
			if( !string.IsNullOrEmpty( Name ) )
				str += ": " + Name;
			return str;
		}

		public override Vec3 GetPosition()
		{
			// A broken joint has no meaningful anchor, so the first body's position is reported
			// instead.
			if( Broken )
				return Body1.Position;
			return Anchor;
		}

		protected void UpdateDataFromLibrary( ref Vec3 anchor, ref Vec3 axis1Direction, ref Vec3 axis2Direction )
		{
			// Writes the fields directly, bypassing the Anchor setter, so values read back from
			// the library cause no rebuild in the world.
			this.anchor = anchor;
			axis1.direction = axis1Direction;
			axis2.direction = axis2Direction;
		}

		protected internal override void OnCopyDataFrom( Joint source )
		{
			base.OnCopyDataFrom( source );

			UniversalJoint sourceJoint = (UniversalJoint)source;

			// Goes through the setter, so a copy triggers one world rebuild for the anchor.
			Anchor = sourceJoint.anchor;
			Axis1._CopyDataFromInternal( sourceJoint.Axis1 );
			Axis2._CopyDataFromInternal( sourceJoint.Axis2 );
		}

		protected internal override bool OnLoad( TextBlock block, string modelFileName )
		{
			if( !base.OnLoad( block, modelFileName ) )
				return false;

			// A missing anchor or axis block keeps the current value; only a failed axis load
			// aborts the whole load.
			if( block.IsAttributeExist( "anchor" ) )
				Anchor = Vec3.Parse( block.GetAttribute( "anchor" ) );

			TextBlock axis1Block = block.FindChild( "axis1" );
			if( axis1Block != null )
			{
				if( !Axis1._LoadInternal( axis1Block, modelFileName ) )
					return false;
			}

			TextBlock axis2Block = block.FindChild( "axis2" );
			if( axis2Block != null )
			{
				if( !Axis2._LoadInternal( axis2Block, modelFileName ) )
					return false;
			}

			return true;
		}

		protected internal override void OnSave( TextBlock block )
		{
			base.OnSave( block );

			block.SetAttribute( "anchor", Anchor.ToString() );

			TextBlock axis1Block = block.AddChild( "axis1" );
			Axis1._SaveInternal( axis1Block );

			TextBlock axis2Block = block.AddChild( "axis2" );
			Axis2._SaveInternal( axis2Block );
		}

		protected override void OnDebugRender( DebugGeometry debugGeometry, float timeInterpolate, float alpha, bool simpleGeometry )
		{
			base.OnDebugRender( debugGeometry, timeInterpolate, alpha, simpleGeometry );

			if( !Broken )
			{
				//render joint
				Vec3 point = Anchor;
				// Each axis is drawn as a unit-length line centred on the anchor, 0.5 to either
				// side when the direction is normalized.
				Vec3 offset = Axis1.Direction * .5f;
				debugGeometry.AddLine( point - offset, point + offset );

				offset = Axis2.Direction * .5f;
				debugGeometry.AddLine( point - offset, point + offset );
			}
		}

		public override BaseAxis GetAxisByIndex( int index )
		{
			// Axis indices are 1-based; any other index yields null, matching -1 from
			// GetAxisIndex.
			switch( index )
			{
			case 1: return axis1;
			case 2: return axis2;
			}
			return null;
		}

		public override int GetAxisIndex( BaseAxis axis )
		{
			if( axis == axis1 )
				return 1;
			if( axis == axis2 )
				return 2;
			return -1;
		}

		protected internal override void OnResetTransformFromModelDeclaration( Joint declarationJoint, ref Vec3 position, ref Quat rotation )
		{
			base.OnResetTransformFromModelDeclaration( declarationJoint, ref position, ref rotation );

			UniversalJoint declarationUniversal = (UniversalJoint)declarationJoint;
			// The declared anchor is rotated and then offset by position, so a local anchor
			// (1,0,0) rotated 90 degrees about Z and placed at (5,0,0) lands near (5,1,0).
			Anchor = position + declarationUniversal.anchor * rotation;
			// Directions are only rotated, never translated.
			Axis1.Direction = declarationUniversal.Axis1.Direction * rotation;
			Axis2.Direction = declarationUniversal.Axis2.Direction * rotation;
		}

	}
}
