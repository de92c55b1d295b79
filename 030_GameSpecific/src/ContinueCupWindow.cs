namespace GameSpecific
{
	/// <summary>The cup under way: the hub its games start from.</summary>
	public partial class ContinueCupWindow : DefaultMenuWindow
	{
		protected override string GUI
		{
			get { return ""; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new CupWindow(); }
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			OnDefaultAttach();
		}
	}
}
