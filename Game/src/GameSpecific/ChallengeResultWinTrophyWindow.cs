/*
 * Shows the result of a won challenge mission. On attach it checks every challenge and records a
 * trophy achievement for each challenge whose missions are all done and whose new total beats the
 * stored one, then saves the profile. If the current challenge earned a better trophy and fame
 * rose, a message box stays up until OK detaches the window. Otherwise the mouse mode is restored
 * and the window detaches at once. The markup is inline, and Escape leads back to the mission
 * list.
 */
using Engine;
using Engine.UISystem;
using GameEntities;

namespace GameSpecific
{
	/// <summary>
	/// Represents window with contents of a CTF challenge.
	/// </summary>
	public class ChallengeResultWinTrophyWindow : PostMapWindow
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ChallengeResultWinTrophyWindow"/> class.
		/// </summary>
		public ChallengeResultWinTrophyWindow()
		{
		}

		/// <summary>
		/// User-interface of the window from code.
		/// </summary>
		protected override string GUI
		{
			get
			{
				return
@"<Control Type=""ImageBox"" Dock=""Fill"" Image=""$WindowBackground01"">
	<Control Type=""Label"" Position=""20, 0"" Size=""400,60"" Dock=""Top"" Text=""$PlayerWonChallenge"" Alignment=""Middle"" Font=""Default20Font"" />
	<Control Name=""BackButton"" Type=""Button"" Position=""20, -85"" Size=""200, 60"" Dock=""Bottom"" Visible=""false""/>
	<Control Name=""ContinueResultButton"" Type=""Button"" Position=""20, -85"" Size=""200, 60"" Dock=""Bottom"" />
	<Control Type=""MapPreviewBox"" Position=""4, 87"" Size=""300, 300"" Name=""MapPreviewBox"">
		<Control Name=""WonTrophy"" Type=""ImageBox"" Dock=""Fill"" Image=""$ChallengeWonTrophy"" Color=""100,100,100,100"" />
	</Control>
	<Control Type=""ImageBox"" Position=""0, 103"" Size=""300, 54"" Image=""$MessageListItemBackground"" Dock=""Top"">
		<Control Type=""Label"" Position=""0, 0"" Size=""100%,100%"" Dock=""Fill"" Text=""$Victory"" Alignment=""Middle"" Font=""Default16Font"" />
	</Control>
</Control>
";
			}
		}

		/// <summary>
		/// Gets Default window, which should be shown when detaching (ESC is pressed).
		/// </summary>
		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get
			{
				// A new mission window is built on every read.
				return new ChallengesMissionWindow();
			}
		}

		/// <summary>
		/// Message handler for attaching the control.
		/// </summary>
		protected override void OnAttach()
		{
			EButton.ClickDelegate closeHandler = null;
			string message = null;
			// Fame before anything is recorded, subtracted from the value after base.OnAttach to
			// get the gain shown.
			var totalFamePointsEarned = ProfilesWindow.CurrentProfile.FamePoints;

			// Sums FamePoints × Multiplier over the achievement stored under "challenge.mission"
			// for each mission. If any mission has none, it returns without recording anything, so
			// a trophy needs every mission done. Example: missions worth 100×1 and 50×2 give 200,
			// and an extra multiplier of 1.5 makes 300.
			System.Action<int> finishAchievement = delegate (int challengeIndex)
			{
				var challenge = ChallengesWindow.Challenges[challengeIndex];

				var calculatedTotalFamePoints = 0f;
				for (int j = 0; j < challenge.Missions.Count; j++)
				{
					var achievement = ProfilesWindow.CurrentProfile.Achievements[challenge.Name + "." + challenge.Missions[j].Name];
					if (achievement == null)
					{
						return;
					}
					calculatedTotalFamePoints += achievement.FamePoints * achievement.Multiplier;
				}
				calculatedTotalFamePoints *= challenge.FamePointAdditionalMultiplierWhenAllMissionsDone;

				// Starting at -1 lets a total of 0 still beat a challenge with no stored
				// achievement, so that challenge gets recorded.
				var previousFamePoints = -1f;
				var existingAchievement = ProfilesWindow.CurrentProfile.Achievements[challenge.Name];
				if (existingAchievement != null)
				{
					previousFamePoints = existingAchievement.FamePoints * existingAchievement.Multiplier;
				}

				if (calculatedTotalFamePoints > previousFamePoints)
				{
					// Only the challenge being played sets the message; the others are updated
					// without one.
					if (challengeIndex == ChallengesWindow.CurrentChallenge)
					{
						message = string.Format(LanguageManager.Instance.Translate("Localization", "PlayerWonTrophy"), TextProvider.GetFromID(challenge.Name));
					}
					// The total is truncated to int, so 300.7 is stored as 300.
					ProfilesWindow.CurrentProfile.Achievements.Add(new Profile.Achievement(challenge.Name, (int)calculatedTotalFamePoints));
					ProfilesWindow.Save(ProfilesWindow.CurrentProfile);
				}
			};

			for (int k = 0; k < ChallengesWindow.Challenges.Count; k++)
			{
				finishAchievement(k);
			}

			// Read before base.OnAttach and written back only on the path without a message box.
			var mouseRelativeMode = EngineApp.Instance.MouseRelativeMode;

			base.OnAttach();

			totalFamePointsEarned = ProfilesWindow.CurrentProfile.FamePoints - totalFamePointsEarned;

			// A message alone is not enough: it shows only if fame actually rose across
			// base.OnAttach.
			if (message != null && totalFamePointsEarned > 0)
			{
				// The joined text is formatted once, with the fame gain filling its {0}.
				var text = string.Format(message + "+" + LanguageManager.Instance.Translate("Localization", "AdditionalFamePoints"), totalFamePointsEarned);
				var okText = LanguageManager.Instance.Translate("Localization", "OK");
				if (closeHandler == null)
				{
					closeHandler = delegate (EButton sender)
					{
						SetShouldDetach();
					};
				}
				ScreenControlManager.Instance.Controls.Add(new DefaultMenuWindow.InfoMessageBoxWindow(text, okText, closeHandler, MessageBoxWindow.Attribute.InfoMessage));
				// Returning here keeps the window attached; it detaches only when the box's OK
				// handler calls SetShouldDetach.
				return;
			}

			EngineApp.Instance.MouseRelativeMode = mouseRelativeMode;
			SetShouldDetach();
		}
	}
}
