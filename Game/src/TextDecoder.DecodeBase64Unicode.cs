/*
 * Turns encoded strings back into text in one of two ways: by flipping each character's low byte
 * against 255, or by Base64-decoding to bytes and reading them with the encoding that
 * GetUnicodeEncoding returns. Each step goes through a small non-inlined wrapper that takes object
 * parameters and casts them inside.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

internal partial class TextDecoder
{
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static void ApplyFlag( bool flag )
    {
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static string DecodeChars( string encoded )
    {
        string result = "";
        for( int index = 0; index < GetLength( encoded ); index++ )
        {
            // Each character becomes 255 minus its low byte, so 'A' (65) becomes 190; the byte
            // cast drops the high byte of any character above 255.
            result = (string)ConcatObjects( result, (char)( 255 - (byte)GetCharAt( encoded, index ) ) );
        }
        return result;
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static string DecodeBase64Unicode( string encoded )
    {
        byte[] bytes = FromBase64( encoded );
        // The whole array is read, from index 0 through bytes.Length.
        string text = (string)GetEncodedString( GetUnicodeEncoding(), bytes, 0, bytes.Length );
        return text;
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static int GetZero()
    {
        return 0;
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static object GetNothing()
    {
        return null;
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static void DoNothing()
    {
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static char GetCharAt( object text, int index )
    {
        return ( (string)text )[ index ];
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static byte[] FromBase64( object text )
    {
        // Convert.FromBase64String throws FormatException when the input is not valid Base64.
        return Convert.FromBase64String( (string)text );
    }
    [MethodImpl( MethodImplOptions.NoInlining )]
    internal static object GetEncodedString( object encoding, byte[] bytes, int index, int count )
    {
        return ( (Encoding)encoding ).GetString( bytes, index, count );
    }
}
