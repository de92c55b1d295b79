/*
 * Describes a ball joint by an anchor point and three rotation axes, and keeps them in step with
 * the physics library and with model files. Changing Anchor rebuilds the joint in the world, while
 * directions read back from the library come in through UpdateDataFromLibrary, where the third
 * axis is derived rather than read. Load and save use an "anchor" attribute and "axis1" to "axis3"
 * child blocks, and the axes are addressed by the indices 1 to 3.
 */
using System;
using System.ComponentModel;
using Engine.MathEx;
using Engine.Utils;

namespace Engine.PhysicsSystem
{
	public abstract class BallJoint : Joint
	{
		private Vec3 anchor;

		private RotationAxis axis1;

		private RotationAxis axis2;

		private RotationAxis axis3;

		[Category("General")]
		public Vec3 Anchor
		{
			get
			{
				return anchor;
			}
			set
			{
				anchor = value;
				ReCreateInWorld();
			}
		}

		[Category("General")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public RotationAxis Axis1 => axis1;

		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("General")]
		public RotationAxis Axis2 => axis2;

		[Category("General")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public RotationAxis Axis3 => axis3;

		/// <summary>
		/// Each axis is told its owning joint through _InitInternal before the joint uses it.
		/// </summary>
		protected BallJoint(Body body1, Body body2, RotationAxis axis1, RotationAxis axis2, RotationAxis axis3)
			: base(Joint.Type.Ball, body1, body2)
		{
			this.axis1 = axis1;
			axis1._InitInternal(this);
			this.axis2 = axis2;
			axis2._InitInternal(this);
			this.axis3 = axis3;
			axis3._InitInternal(this);
		}

		public override string ToString()
		{
			string text = "Ball";
			if (!string.IsNullOrEmpty(Name))
			{
				text = text + ": " + Name;
			}
			return text;
		}

		/// <summary>
		/// A broken joint reports Body1's position in place of its anchor.
		/// </summary>
		public override Vec3 GetPosition()
		{
			if (Broken)
			{
				return Body1.Position;
			}
			return Anchor;
		}

		/// <summary>
		/// Here axis3 is the cross product of the other two, e.g. X and Y give Z; the fields are
		/// set directly, so no ReCreateInWorld is triggered.
		/// </summary>
		protected void UpdateDataFromLibrary(ref Vec3 anchor, ref Vec3 axis1Direction, ref Vec3 axis2Direction)
		{
			this.anchor = anchor;
			axis1.direction = axis1Direction;
			axis2.direction = axis2Direction;
			Vec3.Cross(ref axis1.direction, ref axis2.direction, out axis3.direction);
		}

		protected internal override void OnCopyDataFrom(Joint source)
		{
			base.OnCopyDataFrom(source);
			BallJoint ballJoint = (BallJoint)source;
			// Goes through the Anchor setter, so the copy also rebuilds the joint in the world.
			Anchor = ballJoint.anchor;
			Axis1._CopyDataFromInternal(ballJoint.Axis1);
			Axis2._CopyDataFromInternal(ballJoint.Axis2);
			Axis3._CopyDataFromInternal(ballJoint.Axis3);
		}

		protected internal override bool OnLoad(TextBlock block, string modelFileName)
		{
			if (!base.OnLoad(block, modelFileName))
			{
				return false;
			}
			if (block.IsAttributeExist("anchor"))
			{
				Anchor = Vec3.Parse(block.GetAttribute("anchor"));
			}
			// A missing axis block leaves that axis as it is; a block that fails to load fails the
			// whole joint, and the later axes are not read.
			TextBlock axis1Block = block.FindChild("axis1");
			if (axis1Block != null && !Axis1._LoadInternal(axis1Block, modelFileName))
			{
				return false;
			}
			TextBlock axis2Block = block.FindChild("axis2");
			if (axis2Block != null && !Axis2._LoadInternal(axis2Block, modelFileName))
			{
				return false;
			}
			TextBlock axis3Block = block.FindChild("axis3");
			if (axis3Block != null && !Axis3._LoadInternal(axis3Block, modelFileName))
			{
				return false;
			}
			return true;
		}

		protected internal override void OnSave(TextBlock block)
		{
			base.OnSave(block);
			block.SetAttribute("anchor", Anchor.ToString());
			TextBlock axis1Block = block.AddChild("axis1");
			Axis1._SaveInternal(axis1Block);
			TextBlock axis2Block = block.AddChild("axis2");
			Axis2._SaveInternal(axis2Block);
			TextBlock axis3Block = block.AddChild("axis3");
			Axis3._SaveInternal(axis3Block);
		}

		protected override void OnDebugRender(DebugGeometry debugGeometry, float timeInterpolate, float alpha, bool simpleGeometry)
		{
			base.OnDebugRender(debugGeometry, timeInterpolate, alpha, simpleGeometry);
			// Draws axes 1 and 2 as unit-length lines centred on the anchor; axis 3 is not drawn,
			// and a broken joint draws neither.
			if (!Broken)
			{
				Vec3 anchor = Anchor;
				Vec3 halfAxis = Axis1.Direction * 0.5f;
				debugGeometry.AddLine(anchor - halfAxis, anchor + halfAxis);
				halfAxis = Axis2.Direction * 0.5f;
				debugGeometry.AddLine(anchor - halfAxis, anchor + halfAxis);
			}
		}

		/// <summary>
		/// Indices are 1-based; any other index gives null, as GetAxisIndex gives -1 for an axis
		/// not of this joint.
		/// </summary>
		public override Joint.BaseAxis GetAxisByIndex(int index)
		{
			if (index == 1)
			{
				return axis1;
			}
			if (index == 2)
			{
				return axis2;
			}
			if (index == 3)
			{
				return axis3;
			}
			return null;
		}

		public override int GetAxisIndex(Joint.BaseAxis axis)
		{
			if (axis == Axis1)
			{
				return 1;
			}
			if (axis == Axis2)
			{
				return 2;
			}
			if (axis == Axis3)
			{
				return 3;
			}
			return -1;
		}

		/// <summary>
		/// The declaration's local anchor is rotated, then offset by position, to give the world
		/// anchor; axis directions are only rotated, and Axis3 is left as it is.
		/// </summary>
		protected internal override void OnResetTransformFromModelDeclaration(Joint declarationJoint, ref Vec3 position, ref Quat rotation)
		{
			base.OnResetTransformFromModelDeclaration(declarationJoint, ref position, ref rotation);
			BallJoint ballJoint = (BallJoint)declarationJoint;
			Anchor = position + ballJoint.Anchor * rotation;
			Axis1.Direction = ballJoint.Axis1.Direction * rotation;
			Axis2.Direction = ballJoint.Axis2.Direction * rotation;
		}
	}
}
