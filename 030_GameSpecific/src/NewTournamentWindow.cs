namespace GameSpecific
{
	using Engine;
	using Engine.UISystem;
	using Engine.EntitySystem;
	using GameEntities;
	using GameSpecificEntities;
	using Modules.CaptureTheFlag.CaptureTheFlagDisplayManager;
	using System;
	using System.Runtime.CompilerServices;

	public abstract class NewTournamentWindow : DefaultMenuWindow
	{
		protected EComboBox tournamentComboBox;

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected NewTournamentWindow()
		{
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnAttach()
		{
			base.OnAttach();
			OnDefaultAttach();

			if (window.Controls[Ensurbs.aq("")] != null)
			{
				EButton button = (EButton)window.Controls[Ensurbs.aq("")];
				button.Click += new EButton.ClickDelegate(this.ContinueButton_Click);
			}

			if (window.Controls[Ensurbs.aq("")] == null)
			{
				return;
			}

			for (int index = 0; index < TournamentWindow.DifficultyMultipliers.Count; index++)
			{
				((EComboBox)window.Controls[Ensurbs.aq("")]).Items.Add(
					LanguageManager.Instance.Translate(Ensurbs.aq(""), Ensurbs.aq("") + index));
			}

			((EComboBox)window.Controls[Ensurbs.aq("")]).SelectedIndex = TournamentWindow.Settings.Difficulty;

			if (((EComboBox)window.Controls[Ensurbs.aq("")]).Items.Count <= 0)
			{
				return;
			}

			if (((EComboBox)window.Controls[Ensurbs.aq("")]).SelectedIndex != -1)
			{
				return;
			}

			((EComboBox)window.Controls[Ensurbs.aq("")]).SelectedIndex = 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Continue(string value)
		{
			ProfilesWindow.CurrentProfile.Reset(
				TournamentWindow.Settings,
				((EComboBox)window.Controls[Ensurbs.aq("")]).SelectedIndex,
				(this.tournamentComboBox != null) ? this.tournamentComboBox.SelectedIndex : 0);
			ProfilesWindow.Save(ProfilesWindow.CurrentProfile);
			this.ShowAnimation(new DefaultMenuWindow.ShowAnimationCallbackDelegate(this.OnShowAnimationFinished));
			return true;
		}

		protected abstract DefaultMenuWindow GetContinueTournamentWindow();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ContinueButton_Click(EButton button)
		{
			this.Continue(Ensurbs.aq(""));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnShowAnimationFinished()
		{
			this.DetachWindow = this.GetContinueTournamentWindow();
			this.SetShouldDetach();
		}
	}
}
