// Stand-in for the old networking library: Lidgren.Network.NetBuffer, plain bit-level data
// written and read in order. Written from the project's callers.
using System;
using System.Net;
using System.Text;

namespace Lidgren.Network
{
	public class NetBuffer
	{
		byte[] data = new byte[ 16 ];
		int lengthBits;
		int position;

		/// <summary>The bytes; the first LengthBytes of them hold the data.</summary>
		public byte[] Data { get { return data; } }

		public int LengthBits { get { return lengthBits; } }

		public int LengthBytes { get { return ( lengthBits + 7 ) / 8; } }

		/// <summary>The read position, in bits.</summary>
		public int Position
		{
			get { return position; }
			set { position = value; }
		}

		/// <summary>Empties the buffer: nothing written, reading from the start.</summary>
		public void Reset()
		{
			lengthBits = 0;
			position = 0;
		}

		/// <summary>Makes room for at least that many bits.</summary>
		public void EnsureBufferSize( int numberOfBits )
		{
			int bytes = ( numberOfBits + 7 ) / 8;
			if( data.Length < bytes )
				Array.Resize( ref data, Math.Max( bytes, data.Length * 2 ) );
		}

		/// <summary>Adds that many zero bits.</summary>
		public void WritePadBits( int numberOfBits )
		{
			WriteBits( 0, numberOfBits );
		}

		void WriteBits( ulong value, int numberOfBits )
		{
			EnsureBufferSize( lengthBits + numberOfBits );
			for( int n = 0; n < numberOfBits; n++, lengthBits++ )
			{
				int mask = 1 << ( lengthBits & 7 );
				if( ( ( value >> n ) & 1 ) != 0 )
					data[ lengthBits >> 3 ] |= (byte)mask;
				else
					data[ lengthBits >> 3 ] &= (byte)~mask;
			}
		}

		void CheckRead( long numberOfBits )
		{
			if( numberOfBits < 0 || position + numberOfBits > lengthBits )
				throw new IndexOutOfRangeException( "NetBuffer: reading past the end of the data." );
		}

		ulong ReadBits( int numberOfBits )
		{
			CheckRead( numberOfBits );
			ulong value = 0;
			for( int n = 0; n < numberOfBits; n++, position++ )
				if( ( data[ position >> 3 ] & ( 1 << ( position & 7 ) ) ) != 0 )
					value |= 1UL << n;
			return value;
		}

		public void Write( bool value )
		{
			WriteBits( value ? 1UL : 0, 1 );
		}

		public void Write( int value )
		{
			WriteBits( (uint)value, 32 );
		}

		public void Write( long value )
		{
			WriteBits( (ulong)value, 64 );
		}

		public void Write( float value )
		{
			Write( BitConverter.ToInt32( BitConverter.GetBytes( value ), 0 ) );
		}

		public void Write( byte[] value )
		{
			foreach( byte b in value )
				WriteBits( b, 8 );
		}

		/// <summary>Writes the string as its UTF-8 byte count and bytes.</summary>
		public void Write( string value )
		{
			byte[] bytes = Encoding.UTF8.GetBytes( value ?? "" );
			Write( bytes.Length );
			Write( bytes );
		}

		public void Write( IPEndPoint value )
		{
			byte[] address = value.Address.GetAddressBytes();
			WriteBits( (ulong)address.Length, 8 );
			Write( address );
			WriteBits( (ulong)value.Port, 16 );
		}

		public bool ReadBoolean()
		{
			return ReadBits( 1 ) != 0;
		}

		public int ReadInt32()
		{
			return (int)(uint)ReadBits( 32 );
		}

		public long ReadInt64()
		{
			return (long)ReadBits( 64 );
		}

		public float ReadSingle()
		{
			return BitConverter.ToSingle( BitConverter.GetBytes( ReadInt32() ), 0 );
		}

		public byte[] ReadBytes( int numberOfBytes )
		{
			CheckRead( numberOfBytes * 8L );
			byte[] bytes = new byte[ numberOfBytes ];
			for( int n = 0; n < numberOfBytes; n++ )
				bytes[ n ] = (byte)ReadBits( 8 );
			return bytes;
		}

		public string ReadString()
		{
			return Encoding.UTF8.GetString( ReadBytes( ReadInt32() ) );
		}

		public IPEndPoint ReadIPEndPoint()
		{
			byte[] address = ReadBytes( (int)ReadBits( 8 ) );
			return new IPEndPoint( new IPAddress( address ), (int)ReadBits( 16 ) );
		}
	}
}
