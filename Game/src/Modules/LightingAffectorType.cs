using Engine;
using Engine.MathEx;
using Engine.Utils;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.SoundSystem;

namespace Modules
{
	/// <summary>
	/// Defines a type of <see cref="LightingAffector"/>.
	/// </summary>
	public class LightingAffectorType : MapGeneralObjectType
	{
		/// <summary>
		/// An explicit static constructor, even empty, stops the type being marked beforefieldinit.
		/// </summary>
		static LightingAffectorType()
		{
		}
	}
}
