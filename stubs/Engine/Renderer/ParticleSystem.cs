// Engine stand-in: Engine.Renderer particle systems, data only (no particles are simulated): a
// system's emitters, each emitting at its rate for its duration and again after its repeat delay.
using System.Collections.Generic;
using Engine.MathEx;

namespace Engine.Renderer
{
	public class ParticleSystem
	{
		List<ParticleEmitter> emitters = new List<ParticleEmitter>();

		public IList<ParticleEmitter> Emitters { get { return emitters; } }
	}

	public class ParticleEmitter
	{
		public Range Duration { get; set; }

		public Range RepeatDelay { get; set; }

		public float EmissionRate { get; set; }
	}
}
