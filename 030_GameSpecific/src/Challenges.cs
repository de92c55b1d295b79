using Engine.EntitySystem;

namespace GameSpecificEntities
{
	/// <summary>The challenges of the single player game and what they ask of the player.</summary>
	public class ChallengesType : EntityType
	{
		/// <summary>The fame points that admit the player to each league.</summary>
		public int[] LeagueAdmittanceFamePoints = new int[ 0 ];
	}

	public class Challenges : Entity
	{
	}
}
