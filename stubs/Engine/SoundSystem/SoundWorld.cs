// Engine stand-in: Engine.SoundSystem, data only (no audio output): the sound world and its tree
// of channel groups under the master group, sounds created from files and the channels that play them.
// A sound plug-in's sound world derives from it (its own sounds from Sound) and is set as the instance.
using System;
using System.Collections.Generic;
using Engine.FileSystem;

namespace Engine.SoundSystem
{
	public class ChannelGroup
	{
		ChannelGroup parent;
		List<ChannelGroup> groups = new List<ChannelGroup>();

		internal List<VirtualChannel> channels = new List<VirtualChannel>();

		public float Volume { get; set; } = 1;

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
			set { instance = value; }
		}

		public ChannelGroup MasterChannelGroup { get { return masterChannelGroup; } }

		public ChannelGroup CreateChannelGroup()
		{
			return new ChannelGroup();
		}

		/// <summary>Creates the sound of a file; null when the file does not exist.</summary>
		public virtual Sound SoundCreate( string fileName, SoundMode mode )
		{
			if( !VirtualFile.Exists( fileName ) )
				return null;
			return new Sound( fileName );
		}

		/// <summary>Plays the sound on a new channel of the group; null when there is no sound.</summary>
		public VirtualChannel SoundPlay( Sound sound, ChannelGroup group, float priority, bool pause )
		{
			if( sound == null )
				return null;
			VirtualChannel channel = new VirtualChannel( sound, pause );
			if( group != null )
				group.channels.Add( channel );
			return channel;
		}

		public VirtualChannel SoundPlay( Sound sound, ChannelGroup group, float priority )
		{
			return SoundPlay( sound, group, priority, false );
		}
	}

	[Flags]
	public enum SoundMode
	{
		None = 0,
		Loop = 1,
		Stream = 2,
	}

	public class Sound : IDisposable
	{
		string name;

		protected Sound()
		{
		}

		internal Sound( string name )
		{
			this.name = name;
		}

		public string Name { get { return name; } set { name = value; } }

		/// <summary>The seconds the sound lasts; the stand-in reads no sound data, so 0.</summary>
		public float Length { get; }

		public void Dispose()
		{
			OnDispose();
		}

		/// <summary>Releases what the sound holds; a sound system's own sounds add their part.</summary>
		protected virtual void OnDispose()
		{
		}
	}

	/// <summary>A channel playing a sound; it plays until it is stopped.</summary>
	public class VirtualChannel
	{
		Sound currentSound;
		bool stopped;

		internal VirtualChannel( Sound sound, bool pause )
		{
			currentSound = sound;
			Pause = pause;
			Pitch = 1;
			Volume = 1;
		}

		public Sound CurrentSound { get { return currentSound; } }

		public float Pitch { get; set; }

		public float Volume { get; set; }

		public bool Pause { get; set; }

		/// <summary>The seconds played; the stand-in outputs no audio, so 0.</summary>
		public float Time { get; }

		public bool IsStopped()
		{
			return stopped;
		}

		public void Stop()
		{
			stopped = true;
		}
	}
}
