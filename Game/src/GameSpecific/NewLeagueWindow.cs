/*
 * Builds the new-league screen. On attach it lists in a combo box the tournaments that the current
 * profile's fame points admit, using the league admittance thresholds of the first
 * Challenges-based type, and preselects the stored one. The base Continue reads that choice.
 * ContinueLeagueWindow follows a start, and LeagueWindow is the default detach window.
 */
namespace GameSpecific
{
	using Engine;
	using Engine.EntitySystem;
	using Engine.UISystem;
	using GameEntities;
	using GameSpecificEntities;
	using System;
	using System.Runtime.CompilerServices;

	public class NewLeagueWindow : NewTournamentWindow
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public NewLeagueWindow()
		{
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnAttach()
		{
			base.OnAttach();

			this.tournamentComboBox = window.Controls[StringCodec.DecodeBase64Text("")] as EComboBox;
			if (this.tournamentComboBox == null)
			{
				return;
			}

			// Starts as all-zero thresholds, so every tournament is offered unless a type supplies
			// a nonzero one.
			int[] famePoints = new int[TournamentWindow.Settings.Tournaments];
			EntityTypes.ClassInfo classInfo = EntityTypes.Instance.GetClassInfoByEntityClassName(typeof(Challenges).Name);
			// Only the first type returned is examined, because the outer break leaves the loop
			// after it.
			foreach (EntityType type in EntityTypes.Instance.GetTypesBasedOnClass(classInfo))
			{
				int[] admittance = ((ChallengesType)type).LeagueAdmittanceFamePoints;
				for (int index = 0; index < admittance.Length; index++)
				{
					if (admittance[index] > 0)
					{
						famePoints = admittance;
						break;
					}
				}
				break;
			}

			// Labels count down: with 3 tournaments, index 0 reads 3 and index 2 reads 1.
			for (int index = 0; index < TournamentWindow.Settings.Tournaments; index++)
			{
				if (famePoints[index] <= ProfilesWindow.CurrentProfile.FamePoints)
				{
					this.tournamentComboBox.Items.Add(string.Format(
						LanguageManager.Instance.Translate(StringCodec.DecodeBase64Text(""), StringCodec.DecodeBase64Text("")),
						TournamentWindow.Settings.Tournaments - index));
				}
			}

			if (this.tournamentComboBox.Items.Count <= 0)
			{
				return;
			}

			// Clamps the stored tournament to the last item, so a stored 4 with 2 items selects 1.
			this.tournamentComboBox.SelectedIndex = Math.Min(TournamentWindow.Settings.Tournament, this.tournamentComboBox.Items.Count - 1);
			if (this.tournamentComboBox.SelectedIndex == -1)
			{
				this.tournamentComboBox.SelectedIndex = 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override DefaultMenuWindow GetContinueTournamentWindow()
		{
			return new ContinueLeagueWindow();
		}

		protected override string GUI
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringCodec.DecodeBase64Text("");
			}
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return new LeagueWindow();
			}
		}
	}
}
