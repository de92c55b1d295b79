using System;

namespace GameEntities.CollectionEditorType
{
	/// <summary>A sound of a map object type and the usage it is for (the name of a class derived
	/// from GameCommon.SoundUsages).</summary>
	public class SoundUsageCollectionItem
	{
		public string Sound { get; set; }

		public string Usage { get; set; }
	}
}
