// Engine stand-in: attributes that the engine's editors read (the logic editor's browsable
// members, an entity class's editor add-on); the game only carries them.
using System;

namespace Engine.EntitySystem
{
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method )]
	public class LogicSystemBrowsableAttribute : Attribute
	{
		public LogicSystemBrowsableAttribute( bool browsable )
		{
		}
	}

	[AttributeUsage( AttributeTargets.Class )]
	public class ExtendedFunctionalityDescriptorAttribute : Attribute
	{
		public ExtendedFunctionalityDescriptorAttribute( string typeName )
		{
		}
	}
}
