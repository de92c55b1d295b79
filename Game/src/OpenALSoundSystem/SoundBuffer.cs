namespace OpenALSoundSystem
{
   using Engine.Utils;
   using Tao.OpenAl;

   /// <summary>
   /// Implements the OpenAL sound buffer.
   /// </summary>
   sealed class SoundBuffer : SoundResourceBase
   {
      /// <summary>
      /// Internal OpenAL handle of the sound buffer.
      /// </summary>
      internal int BufferId;

      protected override void OnDispose()
      {
         // release the buffer
         ((CriticalSection)LockRegistry.Lock).Enter();
         if (BufferId != 0)
         {
            Al.alDeleteBuffers(1, ref BufferId);
            LockRegistry.CheckError();
            BufferId = 0;
         }
         ((CriticalSection)LockRegistry.Lock).Leave();

         base.OnDispose();
      }
   }

}
