/*
 * Keeps a static, append-only registry of channel groups paired with names. The first call to
 * CreateChannelGroup seeds the registry with the engine's default sound channel group under an
 * empty name. It then asks SoundWorld for a new group, attaches it beneath the master channel
 * group and records it with the given name. ChannelGroups exposes the registry read-only.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Engine.SoundSystem
{
    /// <summary>
    /// Provides extended functions for the <see cref="SoundWorld"/>.
    /// </summary>
    public static class SoundWorldExtended
    {
        #region Nested Types

        /// <summary>
        /// Describes a channel group.
        /// </summary>
        public class ChannelGroupDescription
        {
            #region Fields

            public readonly ChannelGroup ChannelGroup;
            public readonly string Name;

            #endregion

            #region Constructors

            /// <summary>
            /// Protected, so instances come only from Create or a subclass.
            /// </summary>
            protected ChannelGroupDescription(ChannelGroup channelGroup, string name)
            {
                ChannelGroup = channelGroup;
                // A null or empty name is stored as "", so Name is never null.
                Name = string.IsNullOrEmpty(name) ? "" : name;
            }

            #endregion

            #region Methods

            protected static ChannelGroupDescription Create(ChannelGroup channelGroup, string name)
            {
                return new ChannelGroupDescription(channelGroup, name);
            }

            #endregion
        }

        /// <summary>
        /// Exists so the outer class can reach the protected Create through CreateNew.
        /// </summary>
        private class DefaultChannelGroupDescription : ChannelGroupDescription
        {
            public DefaultChannelGroupDescription(ChannelGroup channelGroup, string name)
                : base(channelGroup, name)
            {
            }

            public static ChannelGroupDescription CreateNew(ChannelGroup channelGroup, string name)
            {
                return Create(channelGroup, name);
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Order is the default entry first, then groups in creation order; entries are never
        /// removed.
        /// </summary>
        private static readonly List<ChannelGroupDescription> channelGroups = new List<ChannelGroupDescription>();

        #endregion

        #region Properties

        /// <summary>
        /// Gets the channel groups.
        /// </summary>
        public static System.Collections.ObjectModel.ReadOnlyCollection<ChannelGroupDescription> ChannelGroups
        {
            // AsReadOnly wraps the live list, so groups added later also appear through a
            // collection obtained earlier.
            get { return channelGroups.AsReadOnly(); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates the channel group.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public static ChannelGroup CreateChannelGroup(string name)
        {
            ChannelGroup channelGroup;

            // Runs only while the registry is empty: the first call adds one default entry plus
            // its own group, giving a count of 2.
            if (channelGroups.Count == 0)
                channelGroups.Add(DefaultChannelGroupDescription.CreateNew(Engine.EngineApp.Instance.DefaultSoundChannelGroup, ""));

            channelGroup = SoundWorld.Instance.CreateChannelGroup();
            // On null nothing is attached or recorded and null is returned, but the default entry
            // has already been added.
            if (channelGroup != null)
            {
                SoundWorld.Instance.MasterChannelGroup.AddGroup(channelGroup);
                channelGroups.Add(DefaultChannelGroupDescription.CreateNew(channelGroup, name));
            }

            return channelGroup;
        }

        #endregion
    }
}
