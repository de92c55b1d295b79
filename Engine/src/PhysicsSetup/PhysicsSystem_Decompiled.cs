using System;
using System.ComponentModel;
using Engine.MathEx;
using Engine.Utils;

namespace PhysicsSetup
{
	internal static class ContactGroupSetup
	{
		public static void ConfigureContactGroups()
		{
			// Clear all 32 groups first so only the pairs enabled below can contact.
			for (int i = 0; i < 32; i++)
			{
				Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroup(i, false);
			}
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(0, "castAll");
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroup(0, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(1, "collision");
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(2, "dynamic");
			// The dynamic group touches itself and the collision group; the castOnly groups set
			// below touch only one or both of those.
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(2, 2, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(2, 1, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.DefaultDynamicContactGroup = 2;
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(3, "noContact");
			Engine.PhysicsSystem.PhysicsWorld.Instance.NoContactGroup = 3;
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(4, "castOnlyCollision");
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(4, 1, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(5, "castOnlyDynamic");
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(5, 2, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetContactGroupName(6, "castOnlyContact");
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(6, 1, true);
			Engine.PhysicsSystem.PhysicsWorld.Instance.SetupContactGroups(6, 2, true);
		}
	}
}
namespace Engine.PhysicsSystem
{
	public sealed class AttractorMotor : Motor
	{
		private Body body1;

		private Body body2;

		private float strength = 1f;

		private float exponent = 1f;

		[Category("General")]
		public Body Body1 => body1;

		[Category("General")]
		public Body Body2 => body2;

		[DefaultValue(1f)]
		[Category("General")]
		public float Strength
		{
			get
			{
				return strength;
			}
			set
			{
				strength = value;
			}
		}

		[DefaultValue(1f)]
		[Category("General")]
		public float Exponent
		{
			get
			{
				return exponent;
			}
			set
			{
				exponent = value;
			}
		}

		internal AttractorMotor(Body body1, Body body2)
			: base(Motor.Type.Attractor)
		{
			this.body1 = body1;
			this.body2 = body2;
			// Both bodies hold a reference to this motor; Dispose removes it from each and nulls
			// the fields so a second Dispose does nothing.
			body1._AddMotorInternal(this);
			body2._AddMotorInternal(this);
		}

		public override void Dispose()
		{
			if (body1 != null)
			{
				body1._RemoveMotorInternal(this);
				body1 = null;
			}
			if (body2 != null)
			{
				body2._RemoveMotorInternal(this);
				body2 = null;
			}
			base.Dispose();
		}

		public override string ToString()
		{
			string text = "Attractor";
			if (!string.IsNullOrEmpty(Name))
			{
				text = text + ": " + Name;
			}
			return text;
		}

		protected internal override void OnCopyDataFrom(Motor source)
		{
			base.OnCopyDataFrom(source);
			AttractorMotor attractorMotor = (AttractorMotor)source;
			Strength = attractorMotor.strength;
			Exponent = attractorMotor.exponent;
		}

		protected internal override bool OnLoad(TextBlock block, string modelFileName)
		{
			if (!base.OnLoad(block, modelFileName))
			{
				return false;
			}
			if (block.IsAttributeExist("strength"))
			{
				Strength = float.Parse(block.GetAttribute("strength"));
			}
			if (block.IsAttributeExist("exponent"))
			{
				Exponent = float.Parse(block.GetAttribute("exponent"));
			}
			return true;
		}

		protected internal override void OnSave(TextBlock block)
		{
			base.OnSave(block);
			// Values equal to the default 1 are omitted; OnLoad keeps the field initializer value
			// when the attribute is absent, so the round trip holds.
			if (Strength != 1f)
			{
				block.SetAttribute("strength", Strength.ToString());
			}
			if (Exponent != 1f)
			{
				block.SetAttribute("exponent", Exponent.ToString());
			}
		}

		protected internal override void OnLoadWorldSerialization(TextBlock block)
		{
			base.OnLoadWorldSerialization(block);
			if (block.IsAttributeExist("strength"))
			{
				Strength = float.Parse(block.GetAttribute("strength"));
			}
			if (block.IsAttributeExist("exponent"))
			{
				Exponent = float.Parse(block.GetAttribute("exponent"));
			}
		}

		protected internal override void OnSaveWorldSerialization(Motor motorDeclaration, TextBlock block)
		{
			base.OnSaveWorldSerialization(motorDeclaration, block);
			AttractorMotor attractorMotor = (AttractorMotor)motorDeclaration;
			// Only values that differ from the declaration are written, keeping world saves to the
			// instance's changes.
			if (Strength != attractorMotor.Strength)
			{
				block.SetAttribute("strength", Strength.ToString());
			}
			if (Exponent != attractorMotor.Exponent)
			{
				block.SetAttribute("exponent", Exponent.ToString());
			}
		}

		protected internal override void OnUpdate()
		{
			base.OnUpdate();
			// Force scales with the sum of both masses, not each body's own mass, so both bodies
			// receive the same magnitude.
			float num = Body1.Mass + Body2.Mass;
			float num2 = num * Strength;
			Vec3 vec = Body1.Position - Body2.Position;
			// Coincident bodies would give a zero squared distance and divide by zero below; 0.001
			// keeps the force finite, though the force direction is then the zero vector anyway.
			float num3 = vec.LengthSqr();
			if (num3 == 0f)
			{
				num3 = 0.001f;
			}
			Vec3 vec2 = vec;
			// With exponent 2 the squared length is already at hand, so the Pow and square root
			// are skipped. The result is the offset times combinedMass*Strength/d^Exponent, so the
			// magnitude falls off as d^(1-Exponent); e.g. masses 3 and 1, strength 1, bodies 2
			// apart, exponent 2: 4/4 = 1 per unit of offset, magnitude 2.
			if (Exponent == 2f)
			{
				vec2 *= num2 / num3;
			}
			else
			{
				// d^Exponent taken from the clamped squared length, as the branch above divides by it.
				vec2 *= num2 / MathFunctions.Pow(num3, Exponent * 0.5f);
			}
			// Equal and opposite forces: the offset points from Body2 to Body1, so negating it
			// pulls Body1 toward Body2 and the plain offset pulls Body2 toward Body1.
			Body1.AddForce(ForceType.Global, 0f, -vec2, Vec3.Zero);
			Body2.AddForce(ForceType.Global, 0f, vec2, Vec3.Zero);
		}
	}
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
				// Any anchor change rebuilds the joint in the world, including the assignments
				// made while copying, loading or resetting.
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

		public override Vec3 GetPosition()
		{
			// A broken joint has no meaningful anchor, so Body1's position stands in.
			if (Broken)
			{
				return Body1.Position;
			}
			return Anchor;
		}

		protected void UpdateDataFromLibrary(ref Vec3 anchor, ref Vec3 axis1Direction, ref Vec3 axis2Direction)
		{
			// Writes the fields directly rather than the Anchor property, so the joint is not
			// recreated in the world while syncing from the library.
			this.anchor = anchor;
			axis1.direction = axis1Direction;
			axis2.direction = axis2Direction;
			// The third axis is not read from the library; it is rebuilt as the cross product of
			// the first two, so it is perpendicular to both and only unit length when they are
			// perpendicular unit vectors.
			Vec3.Cross(ref axis1.direction, ref axis2.direction, out axis3.direction);
		}

		protected internal override void OnCopyDataFrom(Joint source)
		{
			base.OnCopyDataFrom(source);
			BallJoint ballJoint = (BallJoint)source;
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
			TextBlock textBlock = block.FindChild("axis1");
			if (textBlock != null && !Axis1._LoadInternal(textBlock, modelFileName))
			{
				return false;
			}
			TextBlock textBlock2 = block.FindChild("axis2");
			if (textBlock2 != null && !Axis2._LoadInternal(textBlock2, modelFileName))
			{
				return false;
			}
			TextBlock textBlock3 = block.FindChild("axis3");
			if (textBlock3 != null && !Axis3._LoadInternal(textBlock3, modelFileName))
			{
				return false;
			}
			return true;
		}

		protected internal override void OnSave(TextBlock block)
		{
			base.OnSave(block);
			block.SetAttribute("anchor", Anchor.ToString());
			TextBlock textBlock = block.AddChild("axis1");
			Axis1._SaveInternal(textBlock);
			TextBlock textBlock2 = block.AddChild("axis2");
			Axis2._SaveInternal(textBlock2);
			TextBlock textBlock3 = block.AddChild("axis3");
			Axis3._SaveInternal(textBlock3);
		}

		protected override void OnDebugRender(DebugGeometry debugGeometry, float timeInterpolate, float alpha, bool simpleGeometry)
		{
			base.OnDebugRender(debugGeometry, timeInterpolate, alpha, simpleGeometry);
			if (!Broken)
			{
				Vec3 anchor = Anchor;
				// Draws half-unit segments each side of the anchor for the first two axes only.
				Vec3 vec = Axis1.Direction * 0.5f;
				debugGeometry.AddLine(anchor - vec, anchor + vec);
				vec = Axis2.Direction * 0.5f;
				debugGeometry.AddLine(anchor - vec, anchor + vec);
			}
		}

		/// <summary>
		/// Axis indices are 1-based; any other index gives null, and GetAxisIndex gives -1 for an
		/// axis not owned by this joint.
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
			if ((object)axis == (object)Axis1)
			{
				return 1;
			}
			if ((object)axis == (object)Axis2)
			{
				return 2;
			}
			if ((object)axis == (object)Axis3)
			{
				return 3;
			}
			return -1;
		}

		protected internal override void OnResetTransformFromModelDeclaration(Joint declarationJoint, ref Vec3 position, ref Quat rotation)
		{
			base.OnResetTransformFromModelDeclaration(declarationJoint, ref position, ref rotation);
			BallJoint ballJoint = (BallJoint)declarationJoint;
			// Axis3 is not reset here; it is derived from Axis1 and Axis2 in
			// UpdateDataFromLibrary.
			Anchor = position + ballJoint.Anchor * rotation;
			Axis1.Direction = ballJoint.Axis1.Direction * rotation;
			Axis2.Direction = ballJoint.Axis2.Direction * rotation;
		}
	}
}
