// Engine stand-in: Engine.Renderer particle systems, data only (no particles are simulated): a
// system's emitters, each emitting at its rate for its duration and again after its repeat delay,
// read from a particle file.
using System.Collections.Generic;
using System.Globalization;
using Engine.MathEx;
using Engine.Utils;

namespace Engine.Renderer
{
	public class ParticleSystem
	{
		List<ParticleEmitter> emitters = new List<ParticleEmitter>();

		public IList<ParticleEmitter> Emitters { get { return emitters; } }

		/// <summary>The system a particle file describes, a text block an emitter
		/// ("emitter { duration = 2 2  repeatDelay = 3 3  emissionRate = 20 }"); null when it cannot be read.</summary>
		internal static ParticleSystem Load( string fileName )
		{
			TextBlock file = TextBlockUtils.LoadFromVirtualFile( fileName );
			if( file == null )
				return null;
			ParticleSystem system = new ParticleSystem();
			foreach( TextBlock block in file.Children )
				system.emitters.Add( new ParticleEmitter { Duration = Range.Parse( block.GetAttribute( "duration", "0 0" ) ),
					RepeatDelay = Range.Parse( block.GetAttribute( "repeatDelay", "0 0" ) ),
					EmissionRate = float.Parse( block.GetAttribute( "emissionRate", "0" ), CultureInfo.InvariantCulture ) } );
			return system;
		}
	}

	public class ParticleEmitter
	{
		public Range Duration { get; set; }

		public Range RepeatDelay { get; set; }

		public float EmissionRate { get; set; }
	}
}
