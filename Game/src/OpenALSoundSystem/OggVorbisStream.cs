/*
 * Lets the vorbisfile decoder read a VirtualFileStream through managed read, seek and tell
 * callbacks. The constructor wraps the stream in a GCHandle and sets up the callback table. Open
 * passes that handle to the decoder as an IntPtr data source. Each static callback turns the
 * pointer back into the stream. Dispose frees the handle and closes the stream only when asked to.
 */
namespace OpenALSoundSystem
{
   using System;
   using System.IO;
   using System.Runtime.InteropServices;
   using Engine.FileSystem;
   using OggVorbisTheora.VorbisFile;

   class OggVorbisStream : IDisposable
   {
      object fileStream;
      bool closeStream;

      GCHandle handle;
      ov_callbacks callbacks;

      public OggVorbisStream(VirtualFileStream stream, bool closeStream)
      {
         fileStream = stream;
         this.closeStream = closeStream;
         // A Normal handle keeps the stream reachable and gives an IntPtr that the static
         // callbacks can resolve back to it.
         handle = GCHandle.Alloc(stream, GCHandleType.Normal);
         callbacks = new ov_callbacks();
         callbacks.read_func = Read;
         callbacks.seek_func = Seek;
         callbacks.tell_func = Tell;
      }

      public bool Open(OggVorbisTheora.VorbisFile.File vorbisFile)
      {
         IntPtr thisHandle = GCHandle.ToIntPtr(handle);
         // No initial bytes are supplied (IntPtr.Zero, 0); any nonzero result means the open
         // failed.
         if (vorbisFile.open_callbacks(thisHandle, IntPtr.Zero, 0, callbacks) != 0)
            return false;
         return true;
      }

      public void Dispose()
      {
         handle.Free();

         if (closeStream && fileStream != null)
         {
            ((Stream)fileStream).Close();
            // Clearing the flag means a later call never closes the stream a second time.
            closeStream = false;
         }

         fileStream = null;
      }

      public void Rewind()
      {
         ((Stream)fileStream).Seek(0, SeekOrigin.Begin);
      }

      /// <summary>
      /// Reads the contents of the stream into the given memory pointer.
      /// </summary>
      static uint Read(IntPtr ptr, uint size, uint count, IntPtr datasource)
      {
         GCHandle handle = GCHandle.FromIntPtr(datasource);
         VirtualFileStream stream = (VirtualFileStream)handle.Target;
         // Converts bytes read into whole elements; with size 4, count 10 and 38 bytes read, this
         // returns 9.
         return (uint)stream.ReadUnmanaged(ptr, (int)(size * count)) / size;
      }

      static int Seek(IntPtr datasource, long offset, int whence)
      {
         GCHandle handle = GCHandle.FromIntPtr(datasource);
         VirtualFileStream stream = (VirtualFileStream)handle.Target;
         SeekOrigin seekOrigin = SeekOrigin.Begin;

         // An unrecognised whence value falls back to SeekOrigin.Begin.
         switch (whence)
         {
            // Seek relative to the beginning of the file.
            case 0:
               seekOrigin = SeekOrigin.Begin;
               break;
            // Seek relative to the current read point.
            case 1:
               seekOrigin = SeekOrigin.Current;
               break;
            // Seek relative to the end of the file.
            case 2:
               seekOrigin = SeekOrigin.End;
               break;
         }

         try
         {
            stream.Seek(offset, seekOrigin);
         }
         catch
         {
            // Failure is reported as nonzero, success as 0.
            return 1;
         }
         return 0;
      }

      static int Tell(IntPtr datasource)
      {
         GCHandle handle = GCHandle.FromIntPtr(datasource);
         VirtualFileStream stream = (VirtualFileStream)handle.Target;
         // Position is truncated to int.
         return (int)stream.Position;
      }
   }

}
