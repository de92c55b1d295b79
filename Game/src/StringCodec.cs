/*
 * Turns a Base64 string into text by reading its decoded bytes as UTF-16 little-endian characters.
 */
using System;

internal partial class StringCodec
{
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
  internal static string DecodeBase64Unicode(string p)
  {
    return System.Text.Encoding.Unicode.GetString(System.Convert.FromBase64String(p));
  }
}
