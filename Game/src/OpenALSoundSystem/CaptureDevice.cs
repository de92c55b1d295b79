/*
 * Holds an OpenAL capture device handle and, when the resource is disposed, closes it inside the
 * shared registry lock.
 */
namespace OpenALSoundSystem
{
   using System;
   using Engine.Utils;
   using Tao.OpenAl;

   /// <summary>
   /// Implements the OpenAL sound capture device.
   /// </summary>
   sealed class CaptureDevice : SoundResourceBase
   {
      /// <summary>
      /// Zero means no device is open.
      /// </summary>
      internal IntPtr DeviceHandle;

      protected override void OnDispose()
      {
         ((CriticalSection)LockRegistry.Lock).Enter();

         // release the capture device
         if (DeviceHandle != IntPtr.Zero)
         {
            Alc.alcCaptureCloseDevice(DeviceHandle);
            // Zeroing the handle keeps a second dispose from closing the same device again.
            DeviceHandle = IntPtr.Zero;
         }

         ((CriticalSection)LockRegistry.Lock).Leave();

         base.OnDispose();
      }
   }

}
