/*
 * Holds the editable settings shared by every flag stand of one type: which flag type the stand
 * spawns, a list of sub-meshes, property ID filter lists, and a radius multiplier. The values are
 * serialized with the type and read by FlagStand, which creates a flag only when Flag is set.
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
	/// Defines a <see cref="FlagStand"/> entity type.
	/// </summary>
	public class FlagStandType : MapObjectExtendedType
	{
		/// <summary>
		/// Null leaves stands of this type without a flag, since FlagStand.OnPostCreate skips
		/// creation.
		/// </summary>
		[FieldSerialize( "flag" )]
		FlagType flag;
		public FlagType Flag
		{
			get { return flag; }
			set { flag = value; }
		}

		/// <summary>
		/// The list properties expose getters only, so editors fill these initialized lists in
		/// place, and they start empty rather than null.
		/// </summary>
		[FieldSerialize( "factionColoredSubMeshes" )]
		private List<GameEntities.CollectionEditorType.SubMeshCollectionItem> factionColoredSubMeshes = new List<GameEntities.CollectionEditorType.SubMeshCollectionItem>();
		[TypeConverter( typeof( Engine.Utils.CollectionTypeConverter ) )]
		public List<GameEntities.CollectionEditorType.SubMeshCollectionItem> FactionColoredSubMeshes
		{
			get { return factionColoredSubMeshes; }
		}

		[FieldSerialize( "bearerMaxVelocityPropertyIDFilters" )]
		private List<GameEntities.CollectionEditorType.PropertyIDFilterCollectionItem> bearerMaxVelocityPropertyIDFilters = new List<GameEntities.CollectionEditorType.PropertyIDFilterCollectionItem>();
		[TypeConverter( typeof( Engine.Utils.CollectionTypeConverter ) )]
		public List<GameEntities.CollectionEditorType.PropertyIDFilterCollectionItem> BearerMaxVelocityPropertyIDFilters
		{
			get { return bearerMaxVelocityPropertyIDFilters; }
		}

		[FieldSerialize( "grabCapRadiusMultiplier" )]
		float grabCapRadiusMultiplier = 1.0f;
		/// <summary>
		/// This matches the field initializer, so the editor treats 1.0 as unchanged.
		/// </summary>
		[DefaultValue( 1.0f )]
		public float GrabCapRadiusMultiplier
		{
			get { return grabCapRadiusMultiplier; }
			set { grabCapRadiusMultiplier = value; }
		}

		[FieldSerialize( "ignoreFlagPropertyIDFilters" )]
		private List<GameEntities.CollectionEditorType.EntityTypeCollectionItem<GameEntities.PropertyIDType>> ignoreFlagPropertyIDFilters = new List<GameEntities.CollectionEditorType.EntityTypeCollectionItem<GameEntities.PropertyIDType>>();
		[TypeConverter( typeof( Engine.Utils.CollectionTypeConverter ) )]
		public List<GameEntities.CollectionEditorType.EntityTypeCollectionItem<GameEntities.PropertyIDType>> IgnoreFlagPropertyIDFilters
		{
			get { return ignoreFlagPropertyIDFilters; }
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
			// Stands can be placed directly in the map editor, unlike flags, whose type turns this
			// off.
			AllowEditorCreate = true;
		}
	}
}
