// Engine stand-in: Engine.MapSystem.ShadowTechniques, how a map's shadows are drawn (data only:
// nothing is drawn). A technique past Simple needs shader model 3.
namespace Engine.MapSystem
{
	public enum ShadowTechniques
	{
		None,
		Simple,
		Detailed,
	}
}
