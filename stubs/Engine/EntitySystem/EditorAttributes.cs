// Engine stand-in: attributes that the engine's editors read (the logic editor's browsable
// members, an entity class's editor add-on); the game only carries them.
using System;

namespace Engine.EntitySystem
{
	[AttributeUsage( AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Method )]
	public class LogicSystemBrowsableAttribute : Attribute
	{
		bool browsable;

		public LogicSystemBrowsableAttribute( bool browsable )
		{
			this.browsable = browsable;
		}

		public bool Browsable { get { return browsable; } }
	}

	[AttributeUsage( AttributeTargets.Class )]
	public class ExtendedFunctionalityDescriptorAttribute : Attribute
	{
		string typeName;

		public ExtendedFunctionalityDescriptorAttribute( string typeName )
		{
			this.typeName = typeName;
		}

		public string TypeName { get { return typeName; } }
	}
}
