namespace OpenALSoundSystem
{
   using System;
   using System.IO;

   /// <summary>
   /// Object used to parse RIFF chunk header and RIFF size.
   /// </summary>
   class WaveHeaderReader
   {

      /// <summary>
      /// Value of the RIFF_ID in the form of ASCII characters.
      /// </summary>
      enum SignatureKind : int
      {
         FirstSignature = 1179011410,
         SecondSignature = 1163280727,
         ThirdSignature = 544501094,
         FourthSignature = 1635017060
      }

      /// <summary>
      /// Return the next four bytes of the specified input stream as a UInt.
      /// </summary>
      /// <param name="stream">Input stream</param>
      /// <param name="value">Out the four bytes.</param>
      /// <returns>True or false</returns>
      static bool AsUInt32(Stream stream, out uint value)
      {
         int v1 = stream.ReadByte();
         int v2 = stream.ReadByte();
         int v3 = stream.ReadByte();
         int v4 = stream.ReadByte();

         value = (uint)(v4 * 0x01000000 + v3 * 0x00010000 + v2 * 0x00000100 + v1);
         if (v4 == -1)
            return false;
         return true;
      }

      /// <summary>
      /// Return the next two bytes of the specified input stream as an UInt.
      /// </summary>
      /// <param name="stream">Input stream</param>
      /// <param name="value">Out value.</param>
      /// <returns>True or false</returns>
      static bool AsUInt16(Stream stream, out ushort value)
      {
         int v1 = stream.ReadByte();
         int v2 = stream.ReadByte();

         value = (ushort)(v2 * 0x00000100 + v1);
         if (v2 == -1)
            return false;
         return true;
      }

      /// <summary>
      /// Reads the RIFF header in the specified input stream.
      /// </summary>
      /// <param name="stream">Input stream</param>
      /// <param name="channels">Number of channels</param>
      /// <param name="frequency">Sample rate</param>
      /// <param name="data">Output data</param>
      /// <param name="size">Size in bytes of the in the data buffer</param>
      /// <param name="error">Error description if the function has error or null.</param>
      /// <returns>True or false</returns>
      public static bool ReadHeader(Stream stream, out int channels, out int frequency, out byte[] data, out int size, out string error)
      {
         uint chunkId;
         uint chunkSize;

         channels = 0;
         frequency = 0;
         data = null;
         size = 0;
         error = null;

         // initial check
         AsUInt32(stream, out chunkId);
         AsUInt32(stream, out chunkSize);
         if (chunkId != (uint)SignatureKind.FirstSignature)
         {
            error = StringCodec.DecodeBase64Unicode("SQBuAHYAYQBsAGkAZAAgAGYAbwByAG0AYQB0AA==");
            return false;
         }

         // check format
         AsUInt32(stream, out chunkId);
         if (chunkId != (uint)SignatureKind.SecondSignature)
         {
            error = "Internal invalid format";
            return false;
         }

         ushort format = 0;
         ushort channelCount = 0;
         uint sampleRate = 0;
         uint byteRate = 0;
         ushort blockAlign = 0;
         ushort bitsPerSample = 0;

         while (true)
         {
            if (!AsUInt32(stream, out chunkId))
               break;
            if (!AsUInt32(stream, out chunkSize))
               break;

            switch (chunkId)
            {
               case (uint)SignatureKind.ThirdSignature:
                  AsUInt16(stream, out format);
                  AsUInt16(stream, out channelCount);
                  AsUInt32(stream, out sampleRate);
                  AsUInt32(stream, out byteRate);
                  AsUInt16(stream, out blockAlign);
                  AsUInt16(stream, out bitsPerSample);

                  if (format != 1)
                  {
                     error = "Compressed Wave File";
                     return false;
                  }

                  if (bitsPerSample != 16)
                  {
                     error = string.Format(StringCodec.DecodeBase64Unicode("QwBhAG4AYAB0ACAAbwBwAGUAbgAgAHsAMAB9ACAAYgBpAHQAIABwAGUAcgAgAHMAYQBtAHAAbABlACAAZgBvAHIAbQBhAHQA"), bitsPerSample);
                     return false;
                  }

                  // skip potential extra fields
                  if (chunkSize > 16)
                  {
                     stream.Seek(chunkSize - 16, SeekOrigin.Current);
                  }

                  break;

               case (uint)SignatureKind.FourthSignature:
                  if (chunkSize > int.MaxValue || (stream.CanSeek && chunkSize > stream.Length - stream.Position))
                  {
                     error = StringCodec.DecodeBase64Unicode("SQBuAHYAYQBsAGkAZAAgAGYAbwByAG0AYQB0AA==");
                     return false;
                  }
                  size = (int)chunkSize;
                  data = new byte[size];
                  if (stream.Read(data, 0, size) != size)
                  {
                     error = StringCodec.DecodeBase64Unicode("SQBuAHYAYQBsAGkAZAAgAGYAbwByAG0AYQB0AA==");
                     return false;
                  }
                  break;

               default:
                  stream.Seek(chunkSize, SeekOrigin.Current);
                  break;
            }
         }

         // EOF?
         if (data == null)
         {
            error = StringCodec.DecodeBase64Unicode("SQBuAHYAYQBsAGkAZAAgAGYAbwByAG0AYQB0AA==");
            return false;
         }

         channels = channelCount;
         frequency = (int)sampleRate;
         return true;
      }

   }

}
