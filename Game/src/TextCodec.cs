/*
 * Turns encoded strings back into text: DecodeText inverts each character against 255, and
 * DecodeBase64Text reads Base64 input as UTF-16 little-endian text. Most of the remaining methods
 * are thin casting wrappers that these two call.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

internal class TextCodec
{
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string DecodeText(string input)
	{
		string text = "";
		for (int num = 0; num < TextCodec.GetLength(input); num++)
		{
			// Each character is cut to its low byte and subtracted from 255, so 'A' (65) becomes
			// character 190; characters above 255 lose their high byte, and empty input yields an
			// empty string.
			text = (string)TextCodec.ConcatObjects(text, (char)(255 - (byte)TextCodec.GetCharAt(input, num)));
		}
		return text;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string DecodeBase64Text(string input)
	{
		// Input that is not valid Base64 makes Convert.FromBase64String throw FormatException; the
		// bytes are read as UTF-16 little-endian, two bytes per character.
		return (string)TextCodec.GetEncodedString(Encoding.Unicode, TextCodec.FromBase64(input), 0, TextCodec.FromBase64(input).Length);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static char GetCharAt(object text, int index)
	{
		return ((string)text)[index];
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object ConcatObjects(object first, object second)
	{
		return string.Concat(first, second);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int GetLength(object text)
	{
		return ((string)text).Length;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static byte[] FromBase64(object text)
	{
		return Convert.FromBase64String((string)text);
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetUnicodeEncoding()
	{
		return Encoding.Unicode;
	}
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetEncodedString(object encoding, byte[] bytes, int index, int count)
	{
		return ((Encoding)encoding).GetString(bytes, index, count);
	}
}
