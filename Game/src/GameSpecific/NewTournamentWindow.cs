/*
 * Shared base of the new-cup and new-league screens. On attach it wires an optional continue
 * button and fills a difficulty combo box with one entry per
 * TournamentWindow.DifficultyMultipliers item, preselecting the stored difficulty. Continue resets
 * the current profile with the chosen difficulty and tournament, saves it and plays the show
 * animation. Only when that animation finishes does the subclass's continue window become the
 * detach window.
 */
namespace GameSpecific
{
	using Engine;
	using Engine.UISystem;
	using Engine.EntitySystem;
	using GameEntities;
	using GameSpecificEntities;
	using System;
	using System.Runtime.CompilerServices;

	public abstract class NewTournamentWindow : DefaultMenuWindow
	{
		/// <summary>
		/// Set by a subclass's OnAttach after base.OnAttach; if it is left null, Continue resets to
		/// tournament 0.
		/// </summary>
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

			if (window.Controls[StringCodec.DecodeBase64Text("")] != null)
			{
				EButton button = (EButton)window.Controls[StringCodec.DecodeBase64Text("")];
				button.Click += new EButton.ClickDelegate(this.ContinueButton_Click);
			}

			if (window.Controls[StringCodec.DecodeBase64Text("")] == null)
			{
				return;
			}

			// Entry i is translated from a key suffixed with i.
			for (int index = 0; index < TournamentWindow.DifficultyMultipliers.Count; index++)
			{
				((EComboBox)window.Controls[StringCodec.DecodeBase64Text("")]).Items.Add(
					LanguageManager.Instance.Translate(StringCodec.DecodeBase64Text(""), StringCodec.DecodeBase64Text("") + index));
			}

			((EComboBox)window.Controls[StringCodec.DecodeBase64Text("")]).SelectedIndex = TournamentWindow.Settings.Difficulty;

			if (((EComboBox)window.Controls[StringCodec.DecodeBase64Text("")]).Items.Count <= 0)
			{
				return;
			}

			// If the stored difficulty left nothing selected (-1), this falls back to the first
			// entry.
			if (((EComboBox)window.Controls[StringCodec.DecodeBase64Text("")]).SelectedIndex != -1)
			{
				return;
			}

			((EComboBox)window.Controls[StringCodec.DecodeBase64Text("")]).SelectedIndex = 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool Continue(string value)
		{
			ProfilesWindow.CurrentProfile.Reset(
				TournamentWindow.Settings,
				((EComboBox)window.Controls[StringCodec.DecodeBase64Text("")]).SelectedIndex,
				(this.tournamentComboBox != null) ? this.tournamentComboBox.SelectedIndex : 0);
			ProfilesWindow.Save(ProfilesWindow.CurrentProfile);
			this.ShowAnimation(new DefaultMenuWindow.ShowAnimationCallbackDelegate(this.OnShowAnimationFinished));
			return true;
		}

		protected abstract DefaultMenuWindow GetContinueTournamentWindow();

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ContinueButton_Click(EButton button)
		{
			// Continue does not use its argument.
			this.Continue(StringCodec.DecodeBase64Text(""));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnShowAnimationFinished()
		{
			// The detach window must be set before SetShouldDetach asks for the detach.
			this.DetachWindow = this.GetContinueTournamentWindow();
			this.SetShouldDetach();
		}
	}
}
