using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace GameSpecific
{
	[Serializable]
	public class Profile
	{
		[Serializable]
		public class Achievement
		{
			public readonly string Name;
			public readonly int FamePoints;
			public readonly float Multiplier;

			public Achievement( string name, int famePoints )
				: this( name, famePoints, 1 )
			{
			}

			public Achievement( string name, int famePoints, float multiplier )
			{
				Name = name;
				FamePoints = famePoints;
				Multiplier = multiplier;
			}
		}

		[Serializable]
		public class AchievementCollection : System.Collections.ObjectModel.ReadOnlyCollection<Achievement>
		{
			public AchievementCollection() : base( new List<Achievement>() ) { }

			public AchievementCollection Add( Achievement achievement )
			{
				//Keep an existing achievement of the same name that is worth at least as much
				for( int i = 0; i < Count; i++ )
				{
					// Achievements are compared by weighted value, and on a tie the existing one
					// is kept.
					if( this[ i ].Name == achievement.Name && this[ i ].FamePoints * this[ i ].Multiplier >= achievement.FamePoints * achievement.Multiplier )
					{
						return this;
					}
				}
				//Remove every achievement of the same name
				for( int i = 0; i < Count; i++ )
				{
					if( this[ i ].Name == achievement.Name )
					{
						Items.RemoveAt( i );
						// Stepping back rechecks the slot that the following item shifted into.
						i--;
					}
				}
				Items.Add( achievement );
				return this;
			}
			public bool Contains( string name )
			{
				return this[ name ] != null;
			}
			public Achievement this[ string name ]
			{
				get
				{
					for( int i = 0; i < Count; i++ )
						if( this[ i ].Name == name )
							return this[ i ];
					return null;
				}
			}
		}
		/// <summary>
		/// This field is not serialized, so it is not saved, it plays no part in the byte
		/// comparison in Save, and after loading DisplayName falls back to Name.
		/// </summary>
		[NonSerialized]
		string displayName;
		public string DisplayName
		{
			get { return !string.IsNullOrEmpty( displayName ) ? displayName : Name; }
			set { displayName = value; }
		}
		public string Name;
		public string MultiplayerUserName;
		/// <summary>
		/// Not serialized, so the password is never written to the profile's file.
		/// </summary>
		[NonSerialized]
		public string MultiplayerPassword;
		protected string file;
		public string File { get { return file; } }
		public readonly AchievementCollection Achievements;
		public readonly TournamentWindow.TournamentSettings CupSettings;
		public readonly TournamentWindow.TournamentSettings LeagueSettings;
		public readonly MapLaunchWindow.MapLaunchSettings MapLaunchSettings;

		public Profile()
		{
			Achievements = new AchievementCollection();
			CupSettings = new TournamentWindow.TournamentSettings( 1, 4 );
			LeagueSettings = new TournamentWindow.TournamentSettings( 2, 4 );
			MapLaunchSettings = new MapLaunchWindow.MapLaunchSettings();
		}

		public override string ToString()
		{
			return Name ?? "";
		}

		public override bool Equals( object obj )
		{
			// Profiles are equal when their file names match, so two profiles that were never
			// saved, both with a null file, are equal.
			return obj == null || GetType() != obj.GetType() ? false : file == ( (Profile)obj ).file;
		}
		public static bool operator ==( Profile x, Profile y )
		{
			return object.ReferenceEquals( x, null ) ? object.ReferenceEquals( y, null ) : x.Equals( y );
		}
		public static bool operator !=( Profile x, Profile y )
		{
			return !( x == y );
		}
		public override int GetHashCode()
		{
			return file == null ? 0 : file.GetHashCode();
		}

		public bool Save( string directory, string extension )
		{
			//Check if the Name is empty
			if( string.IsNullOrEmpty( Name ) || string.IsNullOrEmpty( Name.Trim() ) )
			{
				return false;
			}

			//Check if we were saved before
			if( file != null )
			{
				//Gaurantee no errors, ignoring them if any occur
				try
				{
					//Read the previously saved profile
					var saved = System.IO.File.ReadAllBytes( string.Concat( new[] { directory, "/", file, ".", extension } ) );

					//Create a new formatter
					IFormatter memory_formatter = new BinaryFormatter();

					//Create a stream in memory
					var memory = new MemoryStream();

					//Serialize the profile
					memory_formatter.Serialize( memory, this );

					var same = false;

					//Compare the saved profile with the current one
					if( saved.Length == memory.Length )
					{
						same = true;

						// GetBuffer returns the whole underlying array, which can be longer than
						// the data, but the lengths already match, so the loop never reads past
						// Length.
						var buffer = memory.GetBuffer();

						for( var i = 0; i < saved.Length; i++ )
						{
							if( saved[ i ] != buffer[ i ] )
							{
								same = false;
								break;
							}
						}
					}

					//Close the stream
					memory.Close();
					//Dispose the garbage
					memory.Dispose();

					//Nothing changed so we are done
					if( same )
					{
						// An identical save keeps the file and its name. Otherwise the old file is
						// deleted first so the name search below does not count it as taken.
						return true;
					}
				} catch( Exception ) { }

				//Gaurantee no errors, ignoring them if any occur
				try
				{
					//Delete the old file
					System.IO.File.Delete( string.Concat( new[] { directory, "/", file, ".", extension } ) );
				} catch( Exception ) { }
			}

			//Create a file name based on our name
			file = "";

			//For each character in our name
			foreach( var letter in Name )
			{
				//Add letter to file name
				file += letter;

				//Go through all invalid name characters
				foreach( var invalid in Path.GetInvalidFileNameChars() )
				{
					//Check if our letter is invalid
					if( letter == invalid )
					{
						//Replace it
						file = file.Substring( 0, file.Length - 1 ) + @"_";
						break;
					}
				}
			}

			//Add path to file
			var path = string.Concat( new[] { directory, "/", file, ".", extension } );

			//Create a used index
			var used_index = 0;

			//While the file exists add an index to its name
			while( System.IO.File.Exists( path ) )
			{
				// The post-increment means the first numbered try is the name plus 0, so "Bob"
				// with Bob and Bob0 taken ends at Bob1 with used_index left at 2.
				path = string.Concat( new[] { directory, "/", file, ( used_index++ ).ToString(), ".", extension } );
			}

			//Add the index to the file name
			if( used_index > 0 )
			{
				// used_index is one past the suffix that was free, so 2 gives the suffix 1.
				file += ( used_index - 1 ).ToString();
			}

			//Check if directory exists
			var exists = Directory.Exists( directory );

			if( !exists )
			{
				//Create the directory if it doesn't
				try
				{
					Directory.CreateDirectory( directory );
				} catch( Exception ) { }
			}

			var ok = true;

			//Gaurantee no errors
			try
			{
				//Create a new formatter
				IFormatter formatter = new BinaryFormatter();

				//Create a file stream
				Stream stream = new FileStream( path, FileMode.Create, FileAccess.Write, FileShare.None );

				try
				{
					//Serialize the profile
					formatter.Serialize( stream, this );
				}
				finally
				{
					//Close the file
					stream.Close();
					//Dispose the garbage
					stream.Dispose();
				}
			} catch( Exception ) { ok = false; }

			//If we are not good
			if( !ok )
			{
				//Gaurantee no errors, ignoring them if any occur
				try
				{
					//Delete the broken file
					System.IO.File.Delete( path );

					//Delete the directory if we created it
					if( !exists )
					{
						// The directory is removed only when this call created it.
						Directory.Delete( directory );
					}
				} catch( Exception ) { }
			}

			return ok;
		}

		public int FamePoints
		{
			get
			{
				var output = 0f;

				using( var saved_achievments = Achievements.GetEnumerator() )
				{
					while( saved_achievments.MoveNext() )
					{
						var current_achievement = saved_achievments.Current;

						var current_weighted_achievement_fame = ( current_achievement.FamePoints * current_achievement.Multiplier );

						output += current_weighted_achievement_fame;
					}
				}

				// The weighted sum is truncated toward zero, so 10×1.5 + 3×0.5 = 16.5 gives 16.
				return (int)output;
			}
		}

		public void Reset( TournamentWindow.TournamentSettings tournamentSettings, int difficulty, int tournament )
		{
			//Get all fields from this profile
			var fields = this.GetType().GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic );

			for( var i = 0; i < fields.Length; i++ )
			{
				var field = fields[ i ];

				//Look for the field holding the given settings
				if( !object.ReferenceEquals( field.GetValue( this ), tournamentSettings ) )
				{
					continue;
				}

				//Create a new tournament settings structure based on the input ones
				var newSettings = new TournamentWindow.TournamentSettings( tournamentSettings.Tournaments, tournamentSettings.PlayersPerTournament );

				//Set the Difficulty
				newSettings.Difficulty = difficulty;
				//Set the tournament
				newSettings.Tournament = tournament;

				//Access the first AI player index
				var _ = newSettings.AIPlayerIndexForTournamentPositionInTournament[ 0 ][ 0 ];

				//Copy every field of the new settings into the given ones
				foreach( var settingsField in field.FieldType.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ) )
				{
					// The settings are overwritten in place because the profile's settings fields
					// are readonly, so any reference already held to them sees the reset values.
					settingsField.SetValue( tournamentSettings, settingsField.GetValue( newSettings ) );
				}

				return;
			}
		}
	}
}
