/*
 * Holds one music play request: the constructor copies the file name, pitch, priority, volume and
 * loop flag into the request as given.
 */
namespace GameCommon
{
    public static partial class GameMusic
    {
        private partial class PlayRequest
        {
            public PlayRequest( string fileName, float pitch, float priority, float volume, bool loop )
            {
                FileName = fileName;
                Pitch = pitch;
                Priority = priority;
                Volume = volume;
                Loop = loop;
            }
        }
    }
}
