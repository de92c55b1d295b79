// Engine stand-in: the managers of Engine.Renderer materials: each material and high-level material
// is registered while it lives (until disposed), found by name, and copied under another name.
using System.Collections.Generic;

namespace Engine.Renderer
{
	public class MaterialManager
	{
		static MaterialManager instance = new MaterialManager();
		internal List<Material> materials = new List<Material>();

		public static MaterialManager Instance { get { return instance; } }

		public IList<Material> Materials { get { return materials.AsReadOnly(); } }

		public Material GetByName( string name )
		{
			return materials.Find( m => m.Name == name );
		}

		/// <summary>A new material of that name with the material's techniques.</summary>
		public Material Clone( Material material, string name )
		{
			Material clone = new Material( name );
			foreach( Technique technique in material.Techniques )
				clone.techniques.Add( technique );
			return clone;
		}
	}

	public class HighLevelMaterialManager
	{
		static HighLevelMaterialManager instance = new HighLevelMaterialManager();
		internal List<HighLevelMaterial> materials = new List<HighLevelMaterial>();

		public static HighLevelMaterialManager Instance { get { return instance; } }

		public IList<HighLevelMaterial> Materials { get { return materials.AsReadOnly(); } }

		public HighLevelMaterial Clone( HighLevelMaterial material, string name )
		{
			return material.CloneAs( name );
		}
	}
}
