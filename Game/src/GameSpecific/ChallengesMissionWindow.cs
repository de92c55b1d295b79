/*
 * Limits the map list to the current challenge's missions and records which mission is launched.
 * Everything else comes from MapLaunchWindow, including launching and the result window.
 */
using System.Collections.Generic;
using System.IO;
using GameSpecificEntities;

namespace GameSpecific
{
	/// <summary>The missions of the current challenge: the maps named after them
	/// (Maps/Mission/Mission.map), each launched with its script; the result is a
	/// <see cref="ChallengeResultWindow"/>.</summary>
	public class ChallengesMissionWindow : MapLaunchWindow
	{
		protected override string GUI
		{
			get { return "GUI/ChallengesMissionWindow.gui"; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			// Assumes CurrentChallenge is a valid index into Challenges.
			get { return new ChallengesWindow( ChallengesWindow.Challenges[ ChallengesWindow.CurrentChallenge ].Name, null ); }
		}

		protected override ResultWindow ResultWindow
		{
			get { return new ChallengeResultWindow(); }
		}

		protected override bool ComputerVsComputerCustomizable
		{
			get { return false; }
		}

		protected override string[] GetFiles()
		{
			List<string> files = new List<string>();
			// A file is kept when its name without extension equals a mission name. It is added
			// once for each mission that matches, so two missions with the same name would list
			// the file twice.
			foreach( string file in base.GetFiles() )
				foreach( ChallengesType.Mission mission in ChallengesWindow.Challenges[ ChallengesWindow.CurrentChallenge ].Missions )
					if( Path.GetFileNameWithoutExtension( file ) == mission.Name )
						files.Add( file );
			return files.ToArray();
		}

		protected override void Load( string file )
		{
			// Set before base.Load starts the launch, so the mission name is already in place once
			// the map comes up.
			ChallengesWindow.CurrentMission = Path.GetFileNameWithoutExtension( file );
			base.Load( file );
		}
	}
}
