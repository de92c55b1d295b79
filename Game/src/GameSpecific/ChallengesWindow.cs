using System.Collections.Generic;
using System.Collections.ObjectModel;
using Engine.EntitySystem;
using GameSpecificEntities;

namespace GameSpecific
{
	/// <summary>The challenges of the single player game (the types of the Challenges class), opened
	/// on one challenge: it becomes the current one, and Return goes on to its missions.</summary>
	public partial class ChallengesWindow : DefaultMenuWindow
	{
		/// <summary>The challenge (an index in <see cref="Challenges"/>) and the mission played last.</summary>
		public static int CurrentChallenge;
		public static string CurrentMission;

		readonly string challenge;

		public ChallengesWindow( string challenge, string mission )
		{
			this.challenge = challenge;
		}

		public static ReadOnlyCollection<ChallengesType> Challenges
		{
			get
			{
				List<ChallengesType> challenges = new List<ChallengesType>();
				foreach( EntityType type in EntityTypes.Instance.GetTypesBasedOnClass( EntityTypes.Instance.GetClassInfoByEntityClassName( typeof( GameSpecificEntities.Challenges ).Name ) ) )
					challenges.Add( (ChallengesType)type );
				return challenges.AsReadOnly();
			}
		}

		protected override string GUI
		{
			get { return ""; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new SinglePlayerWindow(); }
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			OnDefaultAttach();
			int index = Challenges.IndexOf( EntityTypes.Instance.GetByName( challenge ) as ChallengesType );
			if( index != -1 )
				CurrentChallenge = index;
		}

		public override bool Continue( string value )
		{
			if( CurrentChallenge >= Challenges.Count )
				return false;
			ShowAnimation( delegate()
			{
				DetachWindow = new ChallengesMissionWindow();
				SetShouldDetach();
			} );
			return true;
		}
	}
}
