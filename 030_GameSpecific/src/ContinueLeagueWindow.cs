namespace GameSpecific
{
	/// <summary>The league under way: the hub its games start from.</summary>
	public partial class ContinueLeagueWindow : DefaultMenuWindow
	{
		protected override string GUI
		{
			get { return ""; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new LeagueWindow(); }
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			OnDefaultAttach();
		}
	}
}
