using System;
using Engine.EntitySystem;

namespace GameEntities.CollectionEditorType
{
	/// <summary>A sound of a map object type and the usage it is for (the name of a class derived
	/// from GameCommon.SoundUsages).</summary>
	public class SoundUsageCollectionItem
	{
		[FieldSerialize( "sound" )]
		string sound;

		[FieldSerialize( "usage" )]
		string usage;

		public string Sound { get { return sound; } }

		public string Usage { get { return usage; } }
	}
}
