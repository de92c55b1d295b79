using System;
using Engine.MapSystem;
using Engine.SoundSystem;
using GameEntities;
using GameEntities.CollectionEditorType;

namespace Modules
{
	partial class UnitFeedback
	{
		/// <summary>Gives the feedback of a usage (a class derived from SoundUsages) for an object.</summary>
		delegate void SelectionDispatcher( MapObject obj, Type usage );

		/// <summary>Plays the sound that the object's type has for the usage (named by the usage
		/// class) in the unit feedback's channel group; the object becomes the feedback's target.</summary>
		static void PlaySoundUsage( MapObject obj, Type usage )
		{
			MapObjectExtendedType type = obj.Type as MapObjectExtendedType;
			if( type == null )
				return;
			foreach( SoundUsageCollectionItem item in type.Sounds )
			{
				if( item.Usage != usage.Name )
					continue;
				Sound sound = SoundWorld.Instance.SoundCreate( item.Sound, 0 );
				if( sound == null )
					return;
				target = obj;
				SoundWorld.Instance.SoundPlay( sound, channelGroup, .5f, false );
				return;
			}
		}
	}
}
