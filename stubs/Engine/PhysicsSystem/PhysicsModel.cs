// Engine stand-in: Engine.PhysicsSystem.PhysicsModel, the physics model of a map object (its
// bodies are the physics stand-in's). Here it gives the files that use the namespace their using.
namespace Engine.PhysicsSystem
{
	public class PhysicsModel
	{
	}
}
