using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GameSpecific
{
	/// <summary>
	/// Defines the <see cref="LeagueWindow"/> class.
	/// </summary>
	public class LeagueWindow : TournamentWindow
	{
		public static readonly System.Collections.ObjectModel.ReadOnlyCollection<System.Collections.ObjectModel.ReadOnlyCollection<System.Collections.ObjectModel.ReadOnlyCollection<int>>> PositionInTournamentForDayGamePositionInGame;

		/// <summary>
		/// Initializes static members of the <see cref="LeagueWindow"/> class.
		/// </summary>
		static LeagueWindow()
		{
			List<ReadOnlyCollection<ReadOnlyCollection<int>>> positionInTournamentForDayGamePositionInGame = new List<ReadOnlyCollection<ReadOnlyCollection<int>>>();
			PositionInTournamentForDayGamePositionInGame = positionInTournamentForDayGamePositionInGame.AsReadOnly();

			// every pairing of two positions in the tournament
			List<ReadOnlyCollection<int>> seedings = new List<ReadOnlyCollection<int>>();
			for (int rivalIndex = 0; rivalIndex < Settings.PlayersPerTournament; rivalIndex++)
			{
				for (int otherRivalIndex = rivalIndex + 1; otherRivalIndex < Settings.PlayersPerTournament; otherRivalIndex++)
				{
					List<int> pairing = new List<int>();
					seedings.Add(pairing.AsReadOnly());
					pairing.Add(rivalIndex);
					pairing.Add(otherRivalIndex);
				}
			}

			// distribute the pairings over the days
			for (int dayIndex = 0; dayIndex < Settings.PlayersPerTournament - 1; dayIndex++)
			{
				List<ReadOnlyCollection<int>> dayGames = new List<ReadOnlyCollection<int>>();
				positionInTournamentForDayGamePositionInGame.Add(dayGames.AsReadOnly());

				for (int seedingIndex = 0; seedingIndex < seedings.Count; seedingIndex++)
				{
					bool free = true;
					for (int dayGameIndex = 0; dayGameIndex < dayGames.Count; dayGameIndex++)
					{
						if (seedings[seedingIndex][0] == dayGames[dayGameIndex][0] ||
							seedings[seedingIndex][1] == dayGames[dayGameIndex][1] ||
							seedings[seedingIndex][0] == dayGames[dayGameIndex][1] ||
							seedings[seedingIndex][1] == dayGames[dayGameIndex][0])
						{
							//find another game
							free = false;
							break;
						}
					}

					if (!free)
					{
						continue;
					}

					dayGames.Add(seedings[seedingIndex]);
					seedings.RemoveAt(seedingIndex);
					seedingIndex--;

					if (dayGames.Count == Settings.Tournaments)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Gets the gui.
		/// </summary>
		/// <value>
		/// The gui.
		/// </value>
		protected override string GUI => "Menu\\LeagueWindow.gui";

		/// <summary>
		/// Gets the default detach window.
		/// </summary>
		/// <value>
		/// The default detach window.
		/// </value>
		protected override DefaultMenuWindow DefaultDetachWindow => new SinglePlayerWindow();

		/// <summary>
		/// Gets the settings.
		/// </summary>
		/// <value>
		/// The settings.
		/// </value>
		public static TournamentSettings Settings => ProfilesWindow.CurrentProfile.LeagueSettings;

		/// <summary>
		/// Gets the settings.
		/// </summary>
		/// <returns>The <see cref="TournamentSettings"/>.</returns>
		protected override TournamentSettings GetSettings()
		{
			return Settings;
		}

		protected override System.Collections.ObjectModel.ReadOnlyCollection<System.Collections.ObjectModel.ReadOnlyCollection<System.Collections.ObjectModel.ReadOnlyCollection<int>>> GetPositionInTournamentForDayGamePositionInGame()
		{
			return PositionInTournamentForDayGamePositionInGame;
		}

		/// <summary>
		/// Called when [attach].
		/// </summary>
		protected override void OnAttach()
		{
			base.OnAttach();

			if (window.Controls["New"] != null)
			{
				window.Controls["Update"].Enable = false;

				foreach (Engine.EntitySystem.EntityType entityType in Engine.EntitySystem.EntityTypes.Instance
					.GetTypesBasedOnClass(Engine.EntitySystem.EntityTypes.Instance.GetClassInfoByEntityClassName(
						typeof(GameSpecificEntities.Challenges).Name)))
				{
					int[] leagueAdmittanceFamePoints = ((GameSpecificEntities.ChallengesType)entityType).LeagueAdmittanceFamePoints;

					foreach (int leagueAdmittanceFamePoint in leagueAdmittanceFamePoints)
					{
						if (leagueAdmittanceFamePoint <= 0)
						{
							continue;
						}

						// enable button if player has the needed fame points for a league
						foreach (int neededFamePoints in leagueAdmittanceFamePoints)
						{
							if (neededFamePoints <= ProfilesWindow.CurrentProfile.FamePoints)
							{
								window.Controls["Update"].Enable = true;
								break;
							}
						}

						break;
					}

					if (window.Controls["Update"].Enable)
					{
						break;
					}
				}
			}

			Engine.EngineApp.Instance.DoMouseMove();
		}

		/// <summary>
		/// Gets the continue tournament window.
		/// </summary>
		/// <returns>The continue tournament window.</returns>
		protected override DefaultMenuWindow GetContinueTournamentWindow()
		{
			return new ContinueLeagueWindow();
		}

		/// <summary>
		/// Gets the new tournament window.
		/// </summary>
		/// <returns>The new tournament window.</returns>
		protected override DefaultMenuWindow GetNewTournamentWindow()
		{
			return new NewLeagueWindow();
		}
	}
}
