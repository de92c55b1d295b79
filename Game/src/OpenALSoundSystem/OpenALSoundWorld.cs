namespace OpenALSoundSystem
{
   using System.IO;
   using System.Runtime.CompilerServices;
   using Engine;
   using Engine.FileSystem;
   using Engine.SoundSystem;

   /// <summary>
   /// The OpenAL sound plug-in's sound world: loads the OpenAL extensions and makes the plug-in's sounds
   /// of the files. The audio output (sources, mixing, the device) is the engine's: the channels stay the
   /// engine's data, and no device is opened.
   /// </summary>
   class OpenALSoundWorld : SoundWorld
   {
      public OpenALSoundWorld()
      {
         // OpenAlLoader loads the extensions' procedures as it starts.
         RuntimeHelpers.RunClassConstructor(typeof(OpenAlLoader).TypeHandle);
      }

      /// <summary>Creates the sound of a file: an Ogg Vorbis file streamed through its decoder, any other
      /// read as a wave file; null, with the plug-in's message, when the file is refused.</summary>
      public override Sound SoundCreate(string fileName, SoundMode mode)
      {
         if (!VirtualFile.Exists(fileName))
            return null;
         VirtualFileStream stream = VirtualFile.Open(fileName);
         if (Path.GetExtension(fileName).ToLower() == ".ogg")
         {
            StreamingSound sound = new StreamingSound();
            sound.Name = fileName;
            sound.StreamHandle = new OggVorbisStream(stream, true);
            if (sound.CreateStream())
               return sound;
            sound.Dispose();
            return null;
         }
         int channels, frequency, size;
         byte[] data;
         string error;
         using (stream)
         {
            if (!WaveHeaderReader.ReadHeader(stream, out channels, out frequency, out data, out size, out error))
            {
               Log.Warning("{0}: {1}", fileName, error);
               return null;
            }
         }
         // The samples would go to the engine's output.
         return new SoundObject { Name = fileName };
      }
   }
}
