/*
 * Decodes Base64 text whose bytes hold UTF-16 little-endian characters.
 */
using System;
using System.Text;

internal class TextUtilities
{
	internal static string DecodeBase64Unicode( string text )
	{
		// Malformed Base64 input throws FormatException here.
		byte[] bytes = Convert.FromBase64String( text );
		return Encoding.Unicode.GetString( bytes, 0, bytes.Length );
	}
}
