// Engine stand-in: Engine.MapSystem.MapObjectAttachedParticle, a particle system attached to a map
// object (data only: nothing is drawn), with the time its system starts at.
using Engine.Renderer;

namespace Engine.MapSystem
{
	public class MapObjectAttachedParticle : MapObjectAttachedObject
	{
		public ParticleSystem ParticleSystem { get; set; }

		public float StartTime { get; set; }
	}
}
