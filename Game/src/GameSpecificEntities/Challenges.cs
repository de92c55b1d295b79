using System.Collections.Generic;
using System.Collections.ObjectModel;
using Engine.EntitySystem;

namespace GameSpecificEntities
{
	/// <summary>A challenge of the single player game (a type of the Challenges class): its missions,
	/// each a map of that name with the fame points that winning it is worth, the multiplier of
	/// their fame once all are won; and the fame points of the tournaments: to be admitted to each
	/// league, for a cup game won on each day, for each league won. The tournaments take the best
	/// of all challenges.</summary>
	public class ChallengesType : EntityType
	{
		public class Mission
		{
			public readonly string Name;
			public readonly int FamePoints;

			public Mission( string name, int famePoints )
			{
				Name = name;
				FamePoints = famePoints;
			}
		}

		[FieldSerialize( "leagueAdmittanceFamePoints" )]
		public int[] LeagueAdmittanceFamePoints = new int[ 0 ];

		[FieldSerialize( "famePointsCupWon" )]
		public int[] FamePointsCupWon = new int[ 0 ];

		[FieldSerialize( "famePointsLeagueWon" )]
		public int[] FamePointsLeagueWon = new int[ 0 ];

		[FieldSerialize( "famePointAdditionalMultiplierWhenAllMissionsDone" )]
		public float FamePointAdditionalMultiplierWhenAllMissionsDone = 1;

		[FieldSerialize( "missions" )]
		string[] missions = new string[ 0 ];

		[FieldSerialize( "missionFamePoints" )]
		int[] missionFamePoints = new int[ 0 ];

		public ReadOnlyCollection<Mission> Missions
		{
			get
			{
				List<Mission> list = new List<Mission>();
				for( int n = 0; n < missions.Length; n++ )
					list.Add( new Mission( missions[ n ], n < missionFamePoints.Length ? missionFamePoints[ n ] : 0 ) );
				return list.AsReadOnly();
			}
		}
	}

	public class Challenges : Entity
	{
	}
}
