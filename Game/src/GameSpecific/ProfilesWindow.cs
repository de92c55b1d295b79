using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace GameSpecific
{
	/// <summary>
	/// The players' profiles, kept in <see cref="Directory"/>: the current one (at first the one
	/// saved last, or a new one named after the system's user, saved at once), saving and loading.
	/// </summary>
	public static class ProfilesWindow
	{
		public const string Extension = "profile";

		/// <summary>The folder of the profiles, beside the program.</summary>
		public static string Directory = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "Profiles" );

		static Profile currentProfile;

		public static Profile CurrentProfile
		{
			get
			{
				if( currentProfile == null )
				{
					string[] files = System.IO.Directory.Exists( Directory ) ? System.IO.Directory.GetFiles( Directory, "*." + Extension ) : new string[ 0 ];
					Array.Sort( files, delegate( string a, string b ) { return File.GetLastWriteTimeUtc( b ).CompareTo( File.GetLastWriteTimeUtc( a ) ); } );
					foreach( string file in files )
						if( ( currentProfile = Load( Path.GetFileNameWithoutExtension( file ) ) ) != null )
							break;
					if( currentProfile == null )
					{
						currentProfile = new Profile();
						currentProfile.Name = Environment.UserName;
						Save( currentProfile );
					}
				}
				return currentProfile;
			}
			set { currentProfile = value; }
		}

		public static bool Save( Profile profile )
		{
			return profile.Save( Directory, Extension );
		}

		/// <summary>The profile saved under that file name; null when it cannot be read.</summary>
		public static Profile Load( string file )
		{
			try
			{
				using( Stream stream = File.OpenRead( Path.Combine( Directory, file + "." + Extension ) ) )
					return (Profile)new BinaryFormatter().Deserialize( stream );
			}
			catch( Exception )
			{
				return null;
			}
		}
	}
}
