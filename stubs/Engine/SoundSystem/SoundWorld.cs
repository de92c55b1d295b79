// Engine stand-in: Engine.SoundSystem, data only (no audio output): the sound world and its tree
// of channel groups under the master group.
using System.Collections.Generic;

namespace Engine.SoundSystem
{
	public class ChannelGroup
	{
		ChannelGroup parent;
		List<ChannelGroup> groups = new List<ChannelGroup>();

		public ChannelGroup Parent { get { return parent; } }

		public void AddGroup( ChannelGroup group )
		{
			if( group.parent != null )
				group.parent.groups.Remove( group );
			group.parent = this;
			groups.Add( group );
		}
	}

	public class SoundWorld
	{
		static SoundWorld instance;
		ChannelGroup masterChannelGroup = new ChannelGroup();

		public static SoundWorld Instance
		{
			get
			{
				if( instance == null )
					instance = new SoundWorld();
				return instance;
			}
		}

		public ChannelGroup MasterChannelGroup { get { return masterChannelGroup; } }

		public ChannelGroup CreateChannelGroup()
		{
			return new ChannelGroup();
		}
	}
}
