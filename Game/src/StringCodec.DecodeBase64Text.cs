/*
 * These StringCodec text helpers reach each library call through small methods that take and
 * return object. DecodeBase64Text turns Base64 into bytes and reads them as UTF-16 text through
 * ConvertFromBase64, GetUnicodeEncoding and DecodeBytes. InvertCharacters rebuilds a string
 * character by character through GetLength, GetCharAt and ConcatObjects. The casts inside those
 * helpers throw InvalidCastException when given an argument of another type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

internal partial class StringCodec {
	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void ApplyFlag(bool flag)
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string InvertCharacters(string value)
	{
		// Empty input returns an empty string. Null input throws from GetLength.
		string text = "";
		for (int num = 0; num < GetLength(value); num++)
			text = (string)ConcatObjects(text, (object)(char)(byte.MaxValue - (byte)GetCharAt(value, num)));
		return text;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static string DecodeBase64Text(string value)
	{
		// Input that is not valid Base64 throws FormatException here.
		byte[] array = ConvertFromBase64(value);
		// Encoding.Unicode reads UTF-16 little-endian, two bytes per character. An odd trailing
		// byte decodes to a replacement character.
		string result = (string)DecodeBytes(GetUnicodeEncoding(), array, 0, array.Length);
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static int GetZero()
	{
		return 0;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetNull()
	{
		return null;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void DoNothing()
	{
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

	internal static bool AlwaysTrue()
	{
		return true;
	}

	internal static bool AlwaysFalse()
	{
		return false;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static byte[] ConvertFromBase64(object text)
	{
		return Convert.FromBase64String((string)text);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetUnicodeEncoding()
	{
		return Encoding.Unicode;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object DecodeBytes(object encoding, byte[] bytes, int index, int count)
	{
		return ((Encoding)encoding).GetString(bytes, index, count);
	}
}
