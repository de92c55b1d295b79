/*
 * Base class for joints that slide two bodies along one translation axis. The constructor passes
 * the axis back to its joint, and subclasses copy the library's axis direction back in through
 * UpdateDataFromLibrary. The axis is exposed as index 1, is saved and loaded as a child "axis"
 * block, and is drawn as a line through the joint's position.
 */
using System;
using System.Drawing.Design;
using Engine.MathEx;
using Engine.Utils;
using System.ComponentModel;

namespace Engine.PhysicsSystem
{
	/// <summary>
	/// Abstract class for sliding joint.
	/// </summary>
	public abstract class SliderJoint : Joint
	{
		TranslationAxis axis;

		//

		protected SliderJoint( Body body1, Body body2, TranslationAxis axis )
			: base( Type.Slider, body1, body2 )
		{
			this.axis = axis;

			// Gives the axis a back reference to this joint; this happens after the base Joint
			// constructor has run.
			axis._InitInternal( this );
		}

		/// <summary>
		/// Gets sliding axis.
		/// </summary>
		[TypeConverter( typeof( ExpandableObjectConverter ) )]
		[Category( "General" )]
		public TranslationAxis Axis
		{
			get { return axis; }
		}

		/// <summary>
		/// Returns a string that represents the Slider Joint.
		/// </summary>
		/// <returns>A string that represents the Slider Joint.</returns>
		public override string ToString()
		{
			string result = "Slider";
			if( !string.IsNullOrEmpty( Name ) )
				result += ": " + Name;
			return result;
		}

		public override Vec3 GetPosition()
		{
			// A broken joint reports Body1's position. Otherwise it reports the midpoint; for
			// example, bodies at (0,0,0) and (2,0,0) give (1,0,0).
			if( Broken )
				return Body1.Position;
			else
				return ( Body1.Position + Body2.Position ) * .5f;
		}

		protected void UpdateDataFromLibrary( ref Vec3 axisDirection )
		{
			// Writes the field directly, which bypasses any Direction setter on the axis.
			axis.direction = axisDirection;
		}

		protected internal override void OnCopyDataFrom( Joint source )
		{
			base.OnCopyDataFrom( source );

			//this
			SliderJoint s = (SliderJoint)source;
			Axis._CopyDataFromInternal( s.Axis );
		}

		protected internal override bool OnLoad( TextBlock block, string modelFileName )
		{
			if( !base.OnLoad( block, modelFileName ) )
				return false;

			//axis
			{
				TextBlock axisBlock = block.FindChild( "axis" );
				// The axis block is optional, but if it is present and fails to load, the whole
				// joint load fails.
				if( axisBlock != null )
				{
					if( !Axis._LoadInternal( axisBlock, modelFileName ) )
						return false;
				}
			}

			return true;
		}

		protected internal override void OnSave( TextBlock block )
		{
			base.OnSave( block );

			//axis
			{
				TextBlock axisBlock = block.AddChild( "axis" );
				Axis._SaveInternal( axisBlock );
			}
		}

		protected override void OnDebugRender( DebugGeometry debugGeometry, float timeInterpolate, float alpha, bool simpleGeometry )
		{
			base.OnDebugRender( debugGeometry, timeInterpolate, alpha, simpleGeometry );

			if( !Broken )
			{
				Vec3 pos = GetPosition();
				// The segment extends half the direction vector on each side of the position, so
				// its length equals the direction's length.
				Vec3 dir = Axis.Direction * .5f;
				debugGeometry.AddLine( pos - dir, pos + dir );
			}
		}

		public override BaseAxis GetAxisByIndex( int index )
		{
			// Only index 1 maps to the axis; any other index, including 0, returns null.
			if( index == 1 )
				return Axis;
			else
				return null;
		}

		public override int GetAxisIndex( BaseAxis axis )
		{
			if( Axis == axis )
				return 1;
			else
				return -1;
		}

		public override bool IsStability()
		{
			return true;
		}
	}
}
