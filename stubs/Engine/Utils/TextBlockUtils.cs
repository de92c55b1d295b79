// Engine stand-in: Engine.Utils.TextBlockUtils, text blocks read from the virtual file system.
using System;
using System.IO;
using Engine.FileSystem;

namespace Engine.Utils
{
	public static class TextBlockUtils
	{
		/// <summary>Reads and parses the file; logs the error and returns null when it cannot.</summary>
		public static TextBlock LoadFromVirtualFile( string path )
		{
			if( !VirtualFile.Exists( path ) )
			{
				Log.Error( "TextBlockUtils: File not found \"{0}\".", path );
				return null;
			}
			string text;
			using( StreamReader reader = new StreamReader( VirtualFile.Open( path ) ) )
				text = reader.ReadToEnd();
			string error;
			TextBlock block = TextBlock.Parse( text, out error );
			if( block == null )
				Log.Error( "TextBlockUtils: Parsing file \"{0}\" failed: {1}", path, error );
			return block;
		}
	}
}
