/*
 * Describes a joint that links two bodies through a shared anchor point and two rotation axes,
 * with the physics-library behavior provided by derived classes. Public setters call
 * ReCreateInWorld so the joint is rebuilt in the simulation. UpdateDataFromLibrary lets derived
 * classes write back simulated values without a rebuild. The anchor and both axes round-trip
 * through text blocks and can be copied from another joint or placed from a model declaration
 * using a position and rotation.
 */
using System;
using System.ComponentModel;
using Engine.Utils;
using Engine.MathEx;

namespace Engine.PhysicsSystem
{
	public abstract class Hinge2Joint : Joint
	{
		RotationAxis axis1;
		RotationAxis axis2;

		/// <summary>
		/// Each axis is attached to this joint through _InitInternal.
		/// </summary>
		protected Hinge2Joint( Body body1, Body body2, RotationAxis axis1, RotationAxis axis2 )
			: base( Type.Hinge2, body1, body2 )
		{
			this.axis1 = axis1;
			axis1._InitInternal( this );

			this.axis2 = axis2;
			axis2._InitInternal( this );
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
		public RotationAxis Axis1
		{
			get { return axis1; }
		}

		[Category( "General" )]
		[TypeConverter( typeof( ExpandableObjectConverter ) )]
		public RotationAxis Axis2
		{
			get { return axis2; }
		}

		public override string ToString()
		{
			string s = "Hinge2";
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
		/// Writes the fields directly, bypassing the Anchor setter and the axis properties, so
		/// reading state back from the physics library does not re-create the joint.
		/// </summary>
		protected void UpdateDataFromLibrary( ref Vec3 anchor, ref Vec3 axis1Direction,
			ref Vec3 axis2Direction )
		{
			this.anchor = anchor;
			axis1.direction = axis1Direction;
			axis2.direction = axis2Direction;
		}

		/// <summary>
		/// The source must be a Hinge2Joint, otherwise the cast throws. Anchor is set through its
		/// setter and so re-creates the joint.
		/// </summary>
		protected internal override void OnCopyDataFrom( Joint source )
		{
			base.OnCopyDataFrom( source );

			Hinge2Joint s = (Hinge2Joint)source;
			Anchor = s.anchor;
			Axis1._CopyDataFromInternal( s.Axis1 );
			Axis2._CopyDataFromInternal( s.Axis2 );
		}

		/// <summary>
		/// Every entry is optional, and a missing anchor or axis block keeps the current value. An
		/// axis block that fails to load fails the whole load.
		/// </summary>
		protected internal override bool OnLoad( TextBlock block, string modelFileName )
		{
			if( !base.OnLoad( block, modelFileName ) )
				return false;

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

			// The attribute and child names here must match the ones OnLoad looks for: "anchor",
			// "axis1" and "axis2".
			block.SetAttribute( "anchor", Anchor.ToString() );

			TextBlock axis1Block = block.AddChild( "axis1" );
			Axis1._SaveInternal( axis1Block );

			TextBlock axis2Block = block.AddChild( "axis2" );
			Axis2._SaveInternal( axis2Block );
		}

		protected override void OnDebugRender( DebugGeometry debugGeometry, float timeInterpolate, float alpha,
			bool simpleGeometry )
		{
			base.OnDebugRender( debugGeometry, timeInterpolate, alpha, simpleGeometry );

			// Each axis is drawn as a segment centered on the anchor, reaching half the direction
			// vector to each side. A unit direction gives a line of length 1.
			if( !Broken )
			{
				Vec3 start = Anchor;
				Vec3 end;

				end = Axis1.Direction * 0.5f;
				debugGeometry.AddLine( start - end, start + end );

				end = Axis2.Direction * 0.5f;
				debugGeometry.AddLine( start - end, start + end );
			}
		}

		/// <summary>
		/// Axes are numbered from 1. Any other index returns null, and GetAxisIndex returns -1 for
		/// an axis that does not belong to this joint.
		/// </summary>
		public override BaseAxis GetAxisByIndex( int index )
		{
			if( index == 1 )
				return axis1;
			if( index == 2 )
				return axis2;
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

		/// <summary>
		/// For using in the ODE physics library only.
		/// </summary>
		public virtual void SetODESuspension( float erp, float cfm )
		{
			// The base version only reports the call as unimplemented for the current driver.
			// Derived classes may override it.
			Log.Fatal( "Hinge2Joint: SetODESuspension are not implemented for \"{0}\" physics library.", PhysicsWorld.Instance.DriverName );
		}

		protected internal override void OnResetTransformFromModelDeclaration( Joint declarationJoint, ref Vec3 position, ref Quat rotation )
		{
			base.OnResetTransformFromModelDeclaration( declarationJoint, ref position, ref rotation );

			Hinge2Joint joint = (Hinge2Joint)declarationJoint;
			// The declaration's anchor is a point, so it is rotated and then offset by position.
			// Axis directions are only rotated.
			Anchor = position + joint.Anchor * rotation;
			Axis1.Direction = joint.Axis1.Direction * rotation;
			Axis2.Direction = joint.Axis2.Direction * rotation;
		}
	}
}
