// Engine stand-in: Engine.FileSystem. Virtual paths (with '/' or '\') name files under the data
// folder ("Data" beside the program); files written to the RAM archive are read first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Engine.FileSystem
{
	public static class VirtualFileSystem
	{
		static string resourceDirectory = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Data" );

		/// <summary>The data folder that virtual paths are relative to.</summary>
		public static string ResourceDirectory
		{
			get { return resourceDirectory; }
		}

		/// <summary>The file's path in the data folder; the data folder's own path ends in a separator.</summary>
		public static string GetRealPathByVirtual( string path )
		{
			return resourceDirectory + Path.DirectorySeparatorChar + NormalizePath( path );
		}

		internal static string NormalizePath( string path )
		{
			return path.Replace( '\\', '/' ).TrimStart( '/' );
		}
	}

	public static class VirtualFile
	{
		public static bool Exists( string path )
		{
			return global::RamArchive.RamArchive.Read( VirtualFileSystem.NormalizePath( path ) ) != null ||
				File.Exists( VirtualFileSystem.GetRealPathByVirtual( path ) );
		}

		public static VirtualFileStream Open( string path )
		{
			string text = global::RamArchive.RamArchive.Read( VirtualFileSystem.NormalizePath( path ) );
			if( text != null )
				return new VirtualFileStream( new MemoryStream( Encoding.UTF8.GetBytes( text ) ) );
			return new VirtualFileStream( File.OpenRead( VirtualFileSystem.GetRealPathByVirtual( path ) ) );
		}
	}
}

namespace RamArchive
{
	/// <summary>Engine stand-in: files kept in memory, read by VirtualFile before the data folder.</summary>
	public static class RamArchive
	{
		static Dictionary<string, string> files = new Dictionary<string, string>();

		public static void Write( string path, string text )
		{
			files[ Engine.FileSystem.VirtualFileSystem.NormalizePath( path ) ] = text;
		}

		internal static string Read( string path )
		{
			string text;
			files.TryGetValue( path, out text );
			return text;
		}
	}
}
