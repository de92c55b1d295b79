/*
 * Holds the settings for one type of flag, here a list of sub-meshes that starts empty and is
 * edited in place.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Engine;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.PhysicsSystem;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	/// <summary>
	/// Defines a <see cref="Flag"/> entity type.
	/// </summary>
	public class FlagType : MapObjectExtendedType
	{
		[FieldSerialize( "factionColoredSubMeshes" )]
		private List<GameEntities.CollectionEditorType.SubMeshCollectionItem> factionColoredSubMeshes = new List<GameEntities.CollectionEditorType.SubMeshCollectionItem>();
		[TypeConverter( typeof( Engine.Utils.CollectionTypeConverter ) )]
		public List<GameEntities.CollectionEditorType.SubMeshCollectionItem> FactionColoredSubMeshes
		{
			get { return factionColoredSubMeshes; }
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
			// Flags cannot be placed by hand in the editor; they appear when a FlagStand spawns
			// one at its position.
			AllowEditorCreate = false;
		}
	}
}
