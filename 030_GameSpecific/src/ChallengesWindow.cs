namespace GameSpecific
{
	/// <summary>The challenges of the single player game, opened on one challenge (and mission).</summary>
	public partial class ChallengesWindow : DefaultMenuWindow
	{
		readonly string challenge;
		readonly string mission;

		public ChallengesWindow( string challenge, string mission )
		{
			this.challenge = challenge;
			this.mission = mission;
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
		}
	}
}
