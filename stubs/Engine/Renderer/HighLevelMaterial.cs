// Engine stand-in: Engine.Renderer.HighLevelMaterial, a material described by its settings that
// builds its base (low-level) material: initialising creates the base material and lets the class
// fill it; clearing lets the class release it, then drops it.
using System;

namespace Engine.Renderer
{
	public class HighLevelMaterial
	{
		static int createdCount;
		string name;
		Material baseMaterial;
		bool initialized;

		public HighLevelMaterial()
		{
			name = GetType().Name + "_" + ++createdCount;
			HighLevelMaterialManager.Instance.materials.Add( this );
		}

		/// <summary>A copy of the settings under another name, without the base material.</summary>
		internal HighLevelMaterial CloneAs( string newName )
		{
			HighLevelMaterial clone = (HighLevelMaterial)MemberwiseClone();
			clone.name = newName;
			clone.baseMaterial = null;
			clone.initialized = false;
			HighLevelMaterialManager.Instance.materials.Add( clone );
			return clone;
		}

		public string Name { get { return name; } }

		public Material BaseMaterial { get { return baseMaterial; } }

		public bool IsBaseMaterialInitialized()
		{
			return initialized;
		}

		/// <summary>Builds the base material again from the settings; a failed build leaves none.</summary>
		public void UpdateBaseMaterial()
		{
			ClearBaseMaterial();
			baseMaterial = new Material( name );
			initialized = OnInitBaseMaterial();
			if( !initialized )
				ClearBaseMaterial();
		}

		void ClearBaseMaterial()
		{
			if( baseMaterial == null )
				return;
			OnClearBaseMaterial();
			baseMaterial.Dispose();
			baseMaterial = null;
			initialized = false;
		}

		protected virtual bool OnInitBaseMaterial()
		{
			return true;
		}

		protected virtual void OnClearBaseMaterial()
		{
		}

		public virtual void Dispose()
		{
			ClearBaseMaterial();
			HighLevelMaterialManager.Instance.materials.Remove( this );
		}
	}
}
