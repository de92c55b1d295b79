/*
 * Pulls two bodies toward each other on each physics update, with a force scaled by their combined
 * mass, Strength and their distance raised to Exponent. The constructor registers the motor on
 * both bodies and Dispose unregisters it, so the motor and its bodies stay linked for the motor's
 * life. Strength and Exponent default to 1 and are written only when they differ from that default
 * or from the declaration.
 */
using System;
using System.ComponentModel;
using Engine.MathEx;
using Engine.Utils;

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
			body1._AddMotorInternal(this);
			body2._AddMotorInternal(this);
		}

		/// <summary>
		/// Each body is unlinked at most once: its field is cleared after removal, so a second
		/// Dispose only reaches the base.
		/// </summary>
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

		/// <summary>
		/// Values equal to the default 1 are omitted, so loading a block without them gives the
		/// same motor.
		/// </summary>
		protected internal override void OnSave(TextBlock block)
		{
			base.OnSave(block);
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

		/// <summary>
		/// Writes only what differs from the declaration motor, which must be an AttractorMotor or
		/// the cast throws.
		/// </summary>
		protected internal override void OnSaveWorldSerialization(Motor motorDeclaration, TextBlock block)
		{
			base.OnSaveWorldSerialization(motorDeclaration, block);
			AttractorMotor attractorMotor = (AttractorMotor)motorDeclaration;
			if (Strength != attractorMotor.Strength)
			{
				block.SetAttribute("strength", Strength.ToString());
			}
			if (Exponent != attractorMotor.Exponent)
			{
				block.SetAttribute("exponent", Exponent.ToString());
			}
		}

		/// <summary>
		/// The force is offset times (m1+m2)·Strength / d^Exponent, so its size grows as
		/// d^(1−Exponent); e.g. masses 1 and 3, Strength 1, Exponent 2, bodies 2 apart: scale 4,
		/// distanceSqr 4, force = offset, size 2.
		/// </summary>
		protected internal override void OnUpdate()
		{
			base.OnUpdate();
			float combinedMass = Body1.Mass + Body2.Mass;
			float forceScale = combinedMass * Strength;
			Vec3 offset = Body1.Position - Body2.Position;
			float distanceSqr = offset.LengthSqr();
			// Coincident bodies would divide by zero; the floor keeps the force finite, and it is
			// zero anyway as the offset is zero.
			if (distanceSqr == 0f)
			{
				distanceSqr = 0.001f;
			}
			Vec3 force = offset;
			if (Exponent == 2f)
			{
				force *= forceScale / distanceSqr;
			}
			else
			{
				// d^Exponent taken from the clamped squared length, as the branch above divides by it.
				force *= forceScale / MathFunctions.Pow(distanceSqr, Exponent * 0.5f);
			}
			// offset points from Body2 to Body1, so -force pulls Body1 toward Body2 and +force
			// pulls Body2 toward Body1; a negative Strength repels.
			Body1.AddForce(ForceType.Global, 0f, -force, Vec3.Zero);
			Body2.AddForce(ForceType.Global, 0f, force, Vec3.Zero);
		}
	}
}
