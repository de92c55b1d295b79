using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.Renderer;
using GameEntities.CollectionEditorType;

namespace GameEntities
{
	/// <summary>Images (textures), each with the usages it is shown for; the data of map object types
	/// that the menus show (a faction's marker on the minimap ...).</summary>
	public class ImageListType : EntityType
	{
		List<TextureCollectionItem> images = new List<TextureCollectionItem>();

		public List<TextureCollectionItem> Images
		{
			get { return images; }
		}
	}
}

namespace GameEntities.CollectionEditorType
{
	public class TextureCollectionItem
	{
		List<ImageUsageCollectionItem> usages = new List<ImageUsageCollectionItem>();

		public Texture Texture { get; }

		public List<ImageUsageCollectionItem> Usages
		{
			get { return usages; }
		}
	}

	/// <summary>A usage of an image, named after its ImageUsages class.</summary>
	public class ImageUsageCollectionItem
	{
		public string Name { get; }
	}
}
