/*
 * Plays one background music track at a time on a shared "Music" channel group, with volume fades
 * between tracks. MusicPlay records the wanted track as a pending request and calls MusicStop. If
 * something is audible, MusicStop starts a fade-out driven by the engine Tick event; otherwise it
 * calls RefreshPlaybackState at once. RefreshPlaybackState disposes the old sound and channel,
 * starts the pending request and, if a previous track was replaced, fades the new one in through
 * the same Tick handler. Each subscription to Tick is preceded in the same call by an unsubscribe,
 * so the handler is never attached twice.
 */
using Engine;
using Engine.MathEx;
using Engine.UISystem;
using Engine.SoundSystem;
using Engine.FileSystem;
using Engine.EntitySystem;

namespace GameCommon
{
    /// <summary>
    /// Represents the music playing of the game.
    /// </summary>
    public static partial class GameMusic
    {
        static ChannelGroup channelGroup;

        /// <summary>
        /// Holds the PlayRequest waiting to be started by RefreshPlaybackState, or null; it is
        /// typed as object and cast back with as.
        /// </summary>
        static object musicStartRequested;
        static Sound musicSound;
        static VirtualChannel musicChannel;

        /// <summary>
        /// Number of ticks the handler waits before changing volume: a fade-out starts with the
        /// counter at 0 and idles 11 ticks, while a fade-in starts at 10 and idles one.
        /// </summary>
        const int MusicFadingSteps = 10;
        static int fadingCounter;
        static float fadingToVolume;

        ///<summary>
        ///Gets the name of a file of the music.
        /// </summary>
        public static string Music
        {
            get
            {
                // A stopped channel counts as no music, so MusicStop then skips the fade and
                // refreshes at once.
                if( musicChannel != null && !musicChannel.IsStopped() )
                {
                    var sound = musicChannel.CurrentSound;
                    if( sound != null && !string.IsNullOrEmpty( sound.Name ) )
                        return sound.Name;
                }
                return null;
            }
        }

        ///<summary>
        ///Starts playing of the music.
        /// </summary>
        public static void MusicPlay( string fileName, bool loop )
        {
            MusicPlay( fileName, 1.0f, 0.5f, 1.0f, loop );
        }

        ///<summary>
        ///Starts playing of the music.
        /// </summary>
        public static void MusicPlay( string fileName, float pitch, float priority, float volume, bool loop )
        {
            // Requesting the current track again, compared case-insensitively, leaves playback
            // untouched.
            if( musicSound != null && string.Compare( musicSound.Name, fileName, true ) == 0 )
                return;
            if( string.IsNullOrEmpty( fileName ) )
            {
                MusicStop();
                return;
            }
            // A missing file queues nothing, yet the following MusicStop still stops the current
            // music.
            if( VirtualFile.Exists( fileName ) )
                musicStartRequested = new PlayRequest( fileName, pitch, priority, volume, loop );
            MusicStop();
        }

        ///<summary>
        ///Stops the music.
        /// </summary>
        public static void MusicStop()
        {
            EngineApp.Instance.Tick -= MusicVolumeChange_Tick;
            if( Music != null )
            {
                fadingCounter = 0;
                fadingToVolume = 0;
                EngineApp.Instance.Tick += MusicVolumeChange_Tick;
            }
            else
            {
                RefreshPlaybackState();
            }
        }

        static void RefreshPlaybackState()
        {
            EngineApp.Instance.Tick -= MusicVolumeChange_Tick;
            fadingCounter = 0;
            fadingToVolume = 0;

            bool fadeIn = false;
            if( musicSound != null )
            {
                fadeIn = true;
                musicSound.Dispose();
                musicSound = null;
            }
            if( musicChannel != null )
            {
                fadeIn = true;
                musicChannel.Stop();
                musicChannel = null;
            }

            var request = musicStartRequested as PlayRequest;
            if( request == null )
                return;

            // The channel is started paused so pitch and volume are set before it becomes audible;
            // if playback fails, the request is still dropped below.
            if( ( musicChannel = SoundWorld.Instance.SoundPlay( SoundWorld.Instance.SoundCreate( request.FileName, SoundMode.Stream | ( request.Loop ? SoundMode.Loop : SoundMode.None ) ), channelGroup, request.Priority, true ) ) != null )
            {
                musicSound = musicChannel.CurrentSound;
                musicChannel.Pitch = request.Pitch;
                musicChannel.Volume = request.Volume;
                // Fades in only when a previous sound or channel was released, so the first track
                // starts directly at its requested volume.
                if( fadeIn )
                {
                    musicChannel.Volume = 0;
                    fadingCounter = MusicFadingSteps;
                    fadingToVolume = request.Volume;
                    EngineApp.Instance.Tick += MusicVolumeChange_Tick;
                }
                musicChannel.Pause = false;
            }
            musicStartRequested = null;
        }

        static void MusicVolumeChange_Tick( float delta )
        {
            if( musicChannel == null )
            {
                EngineApp.Instance.Tick -= MusicVolumeChange_Tick;
                return;
            }
            if( fadingCounter++ <= MusicFadingSteps )
                return;

            // A fade-in rises by fadingToVolume per second and reaches it in about one second; a
            // fade-out falls one unit per second, e.g. from 0.5 at delta 0.1 it takes five ticks.
            var newVolume = musicChannel.Volume + ( fadingToVolume != 0 ? delta * fadingToVolume : -delta );
            MathFunctions.Clamp( ref newVolume, 0, fadingToVolume != 0 ? fadingToVolume : 1 );
            musicChannel.Volume = newVolume;
            if( musicChannel.Volume == fadingToVolume )
            {
                EngineApp.Instance.Tick -= MusicVolumeChange_Tick;
                // Reaching zero ends a fade-out, so the pending request, if any, is started now.
                if( musicChannel.Volume == 0 )
                    RefreshPlaybackState();
            }
        }

        private partial class PlayRequest
        {
            public readonly string FileName;
            public readonly float Pitch;
            public readonly float Priority;
            public readonly float Volume;
            public readonly bool Loop;
        }

        [Initializable]
        private class ChannelGroupInitializer
        {
            static ChannelGroupInitializer()
            {
                // The static constructor runs once and creates the group that every music channel
                // plays in.
                channelGroup = SoundWorldExtended.CreateChannelGroup( "Music" );
            }
        }
    }
}
