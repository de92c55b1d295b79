/*
 * Turns Base64 into text by reading the decoded bytes as UTF-16 little-endian; input that is not
 * valid Base64 throws FormatException.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

internal static partial class StringCodec {
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string DecodeBase64String(string string_0) {
        byte[] array = Convert.FromBase64String(string_0);
        return Encoding.Unicode.GetString(array, 0, array.Length);
    }
}
