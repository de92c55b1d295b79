/*
 * Shows the outcome of a finished cup, read from the static CupChange value, and resets that value
 * to InProgress. For a win it takes the highest FamePointsCupWon entry for the current day across
 * all Challenges-based entity types, then records an achievement scaled by the difficulty
 * multiplier and saves the profile. If the profile's fame total rose, it appends the gain, puts
 * the path of the first existing candidate file in front of the message and plays a sound. A
 * message opens a modal box whose button detaches the window; with no message the window detaches
 * at once.
 */
using System.IO;
using Engine;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.SoundSystem;
using Engine.UISystem;
using GameEntities;
using GameSpecificEntities;

namespace GameSpecific
{
	public class CupResultWinTrophyWindow : PostMapWindow
	{
		public enum CupChangeValue
		{
			InProgress,
			Lost,
			Won,
		}

		/// <summary>
		/// OnAttach reads this and resets it to InProgress, so each result is shown once and a
		/// later attach with no new value detaches without a message.
		/// </summary>
		public static CupChangeValue CupChange;

		protected override string GUI
		{
			get
			{
				return "";
			}
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get
			{
				return new ContinueCupWindow();
			}
		}

		protected override void OnAttach()
		{
			string message = null;
			if (CupChange != CupChangeValue.InProgress)
			{
				if (CupChange == CupChangeValue.Won)
				{
					int famePointsBefore = ProfilesWindow.CurrentProfile.FamePoints;
					// Starting at 0 keeps the maximum non-negative, and it stays 0 when no
					// Challenges-based type exists.
					int famePoints = 0;
					EntityTypes.ClassInfo challengesClass = EntityTypes.Instance.GetClassInfoByEntityClassName(typeof(Challenges).Name);
					foreach (EntityType entityType in EntityTypes.Instance.GetTypesBasedOnClass(challengesClass))
					{
						ChallengesType challengesType = (ChallengesType)entityType;
						// Every FamePointsCupWon array must have an entry at index Day, or this
						// throws.
						if (famePoints < challengesType.FamePointsCupWon[TournamentWindow.Settings.Day])
						{
							famePoints = challengesType.FamePointsCupWon[TournamentWindow.Settings.Day];
						}
					}
					message = LanguageManager.Instance.Translate("", "TournamentWon" + TournamentWindow.Settings.Day);
					ProfilesWindow.CurrentProfile.Achievements.Add(new Profile.Achievement(StringCodec.DecodeBase64Text("QwB1AHAA") + TournamentWindow.Settings.Day, famePoints, TournamentWindow.DifficultyMultipliers[TournamentWindow.Settings.Difficulty]));
					ProfilesWindow.Save(ProfilesWindow.CurrentProfile);
					// The gain is the profile total after adding minus the total before, so if the
					// achievement adds nothing, no fame line, file path or sound follows.
					int famePointsGained = ProfilesWindow.CurrentProfile.FamePoints - famePointsBefore;
					if (famePointsGained > 0)
					{
						message += string.Format(StringCodec.DecodeBase64Text("CgA=") + LanguageManager.Instance.Translate("", ""), famePointsGained);
						string[] extensions = new string[]
						{
							"",
							StringCodec.DecodeBase64Text("dABnAGEA"),
							StringCodec.DecodeBase64Text("ZABkAHMA"),
							"",
							StringCodec.DecodeBase64Text("YgBtAHAA"),
							StringCodec.DecodeBase64Text("ZwBpAGYA"),
							StringCodec.DecodeBase64Text("cABzAGQA"),
							StringCodec.DecodeBase64Text("aABkAHIA")
						};
						// Candidates are tried in array order and the loop stops at the first file
						// that exists; the empty entries give a path with no extension appended.
						for (int n = 0; n < extensions.Length; n++)
						{
							string extension = extensions[n];
							// Day and Difficulty are appended with no separator between them.
							string imagePath = string.Concat(Path.GetDirectoryName(GUI), "", TournamentWindow.Settings.Day, TournamentWindow.Settings.Difficulty, StringCodec.DecodeBase64Text("LgA="), extension);
							if (VirtualFile.Exists(imagePath))
							{
								// The matching path is joined in front of the whole message built
								// so far, not appended to it.
								message = string.Concat(StringCodec.DecodeBase64Text("PABpAG0AYQBnAGUAIAA9ACAAIgA="), Path.GetDirectoryName(GUI), "", TournamentWindow.Settings.Day, TournamentWindow.Settings.Difficulty, StringCodec.DecodeBase64Text("LgA="), extension, "", message);
								break;
							}
						}
						if (VirtualFile.Exists(Path.GetDirectoryName(GUI) + ""))
						{
							Sound sound = SoundWorld.Instance.SoundCreate(Path.GetDirectoryName(GUI) + "", SoundMode.None);
							if (sound != null)
							{
								// Pause is cleared on the returned channel so the sound plays; a
								// null sound or channel skips this silently.
								VirtualChannel virtualChannel = SoundWorld.Instance.SoundPlay(sound, null, 0.5f, true);
								if (virtualChannel != null)
								{
									virtualChannel.Pause = false;
								}
							}
						}
					}
				}
				else if (CupChange == CupChangeValue.Lost)
				{
					message = LanguageManager.Instance.Translate("", StringCodec.DecodeBase64Text("QwB1AHAATABvAHMAdAA="));
				}
			}
			// Captured before base.OnAttach so it can be restored when the window detaches at
			// once.
			bool mouseRelativeMode = EngineApp.Instance.MouseRelativeMode;
			base.OnAttach();
			if (message != null)
			{
				string buttonText = LanguageManager.Instance.Translate("", "");
				ScreenControlManager.Instance.Controls.Add(new DefaultMenuWindow.InfoMessageBoxWindow(message, buttonText, new EButton.ClickDelegate(OnMessageBoxClick), MessageBoxWindow.Attribute.OkButton | MessageBoxWindow.Attribute.Modal | MessageBoxWindow.Attribute.Info));
			}
			else
			{
				EngineApp.Instance.MouseRelativeMode = mouseRelativeMode;
				SetShouldDetach();
			}
			// The reset runs on every path, including when the outcome was already InProgress.
			CupChange = CupChangeValue.InProgress;
		}

		/// <summary>
		/// Detaches only after the user closes the result box.
		/// </summary>
		private void OnMessageBoxClick(EButton e)
		{
			SetShouldDetach();
		}
	}
}
