/*
 * Turns encoded text back into readable strings in two independent ways: InvertChars flips each
 * character's low byte, and DecodeBase64Text reads Base64 as UTF-16 little-endian text. Both route
 * every string, Base64 and encoding operation through small non-inlined wrapper methods. No state
 * is shared between calls.
 */
using System;
using System.Text;
using Engine;
using Engine.Renderer;
using Engine.PhysicsSystem;
using Engine.SoundSystem;
using GameEntities;

internal partial class TextDecoder
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void Unused(bool x)
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string InvertChars(string text)
    {
        // The result is built by repeated concatenation, so an empty input returns an empty
        // string, and a null input throws when its length is read.
        string s = "";
        for (int n = 0; n < GetLength(text); n++)
        {
            // The byte cast keeps only the low eight bits, so 'A' (65) becomes 255-65 = 190, and
            // U+0141 (321) also becomes 190. For characters up to 255, applying the method twice
            // returns the input.
            s = (string)ConcatObjects(s, (char)(255 - (byte)CharAt(text, n)));
        }
        return s;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string DecodeBase64Text(string text)
    {
        // Input that is not valid Base64 makes Convert.FromBase64String throw FormatException.
        byte[] bytes = DecodeBase64(text);
        // Encoding.Unicode reads two bytes per character, low byte first, so the bytes 0x41 0x00
        // give "A".
        string result = (string)BytesToString(GetUnicodeEncoding(), bytes, 0, bytes.Length);
        return result;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static int ZeroValue()
    {
        return 0;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object NullObject()
    {
        return null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static void Placeholder()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static char CharAt(object a, int b)
    {
        // The argument is cast rather than converted, so a non-string argument throws
        // InvalidCastException.
        return ((string)a)[b];
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object ConcatObjects(object a, object b)
    {
        // string.Concat treats a null argument as empty and calls ToString on the others, which is
        // how InvertChars appends a char to a string.
        return string.Concat(a, b);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static int GetLength(object a)
    {
        return ((string)a).Length;
    }

    internal static bool AlwaysTrue()
    {
        return true;
    }

    internal static bool AlwaysFalse()
    {
        return false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static byte[] DecodeBase64(object a)
    {
        return Convert.FromBase64String((string)a);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object GetUnicodeEncoding()
    {
        return Encoding.Unicode;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static object BytesToString(object encoding, byte[] bytes, int index, int count)
    {
        return ((Encoding)encoding).GetString(bytes, index, count);
    }
}
