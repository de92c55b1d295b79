/*
 * Shows a message after a league challenge about the change in league position. On a gain it
 * records a league-won achievement worth the highest reward across all challenge types, saves the
 * profile, and may add a trophy image and play a trophy sound. The message is built before the
 * base window attaches. With a message, the box's dismiss callback requests detach; without one,
 * the window detaches at once. The static LeagueChange is shared state and is reset to zero at the
 * end of every attach.
 */
using System;
using System.IO;
using System.Text;
using Engine;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.UISystem;
using Engine.SoundSystem;
using Game;
using GameSpecificEntities;

namespace GameSpecific
{
	/// <summary>
	/// Defines a window which is opened after the result window has been confirmed if the player has played a challenge of the all out anarchy league and won additional trophies.
	/// </summary>
	public class LeagueResultWinTrophyWindow : ContinueOnlyWindow
	{
		protected override String GUI
		{
			get { return "Windows\\LeagueResultWinTrophyWindow.gui"; }
		}

		//the number of places gained (or lost, if negative) in the league by the last challenge
		public static Int32 LeagueChange;

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new ContinueLeagueWindow(); }
		}

		protected override void OnAttach()
		{
			String message = null;

			if (LeagueChange != 0)
			{
				message = LanguageManager.Instance.Translate("InfoBox2", Decode("TABlAGEAZwB1AGUATABvAHMAdAA="));

				if (LeagueChange > 0)
				{
					// Snapshot taken before the achievement is added, so the later subtraction
					// gives only the fame it added.
					Int32 famePoints = ProfilesWindow.CurrentProfile.FamePoints;
					Int32 reward = 0;

					//take the highest fame reward of all challenges for the reached league rank
					foreach (EntityType type in EntityTypes.Instance.GetTypesBasedOnClass(EntityTypes.Instance.GetClassInfoByEntityClassName(typeof(Challenges).Name)))
					{
						// Tournament is treated as one-based here: for example, Tournament 1 reads
						// element 0.
						if (reward < ((ChallengesType)type).FamePointsLeagueWon[TournamentWindow.Settings.Tournament - 1])
							reward = ((ChallengesType)type).FamePointsLeagueWon[TournamentWindow.Settings.Tournament - 1];
					}

					// The achievement key uses the same zero-based index, and the current
					// difficulty's multiplier is passed along.
					ProfilesWindow.CurrentProfile.Achievements.Add(new Profile.Achievement("LeagueWon" + (TournamentWindow.Settings.Tournament - 1), reward, TournamentWindow.DifficultyMultipliers[TournamentWindow.Settings.Difficulty]));

					ProfilesWindow.Save(ProfilesWindow.CurrentProfile);

					// Base path built from the GUI folder, tournament and difficulty; a file
					// extension is appended later.
					String trophyImage = String.Concat(new Object[] { Path.GetDirectoryName(GUI), "\\slideout", TournamentWindow.Settings.Tournament, TournamentWindow.Settings.Difficulty, Decode("LgA=") });

					// On the last tournament, Tournament is lowered by one, which shifts both
					// numbers formatted into the message below.
					if (TournamentWindow.Settings.Tournament == TournamentWindow.Settings.Tournaments)
					{
						TournamentWindow.Settings.Tournament = TournamentWindow.Settings.Tournaments - 1;
						message = LanguageManager.Instance.Translate("InfoBox2", "Title");
					}
					else
						message = LanguageManager.Instance.Translate("InfoBox2", Decode("TABlAGEAZwB1AGUAQQBkAHYAYQBuAGMAZQBkAA=="));

					famePoints = ProfilesWindow.CurrentProfile.FamePoints - famePoints;

					// The image and sound are added only when the profile's fame actually rose.
					if (famePoints > 0)
					{
						message = message + String.Format(Decode("CgA=") + LanguageManager.Instance.Translate("InfoBox2", "Fame"), famePoints);

						//show the trophy image in the first format that exists
						foreach (String extension in new String[] { "png", Decode("dABnAGEA"), Decode("ZABkAHMA"), "jpg", Decode("YgBtAHAA"), Decode("ZwBpAGYA"), Decode("cABzAGQA"), Decode("aABkAHIA") })
						{
							if (VirtualFile.Exists(trophyImage + extension))
							{
								// The image line is placed before the existing text.
								message = String.Concat(new String[] { Decode("PABpAG0AYQBnAGUAIAA9ACAAIgA="), trophyImage, extension, "\"\n", message });
								break;
							}
						}

						if (VirtualFile.Exists(Path.GetDirectoryName(GUI) + "\\Trophy.ogg"))
						{
							Sound sound = SoundWorld.Instance.SoundCreate(Path.GetDirectoryName(GUI) + "\\Trophy.ogg", default(SoundMode));

							if (sound != null)
							{
								// The channel is requested paused and then unpaused only if one
								// was returned.
								VirtualChannel channel = SoundWorld.Instance.SoundPlay(sound, null, 0.5f, true);

								if (channel != null)
									channel.Pause = false;
							}
						}
					}
				}
			}

			// Captured before attaching so it can be restored when no message box is shown.
			Boolean mouseRelativeMode = EngineApp.Instance.MouseRelativeMode;

			base.OnAttach();
			OnDefaultAttach();

			if (message != null)
			{
				EControl.ControlCollection controls = ScreenControlManager.Instance.Controls;

				// Example: Tournaments 5, Tournament 3 and LeagueChange 1 give the arguments 3 and
				// 2.
				DefaultMenuWindow.InfoMessageBoxWindow infobox = new DefaultMenuWindow.InfoMessageBoxWindow(String.Format(message, TournamentWindow.Settings.Tournaments - TournamentWindow.Settings.Tournament + LeagueChange, TournamentWindow.Settings.Tournaments - TournamentWindow.Settings.Tournament), LanguageManager.Instance.Translate("InfoBoxDismiss1", "Title"), delegate
				{
					SetShouldDetach();
				}, GameEntities.MessageBoxWindow.Attribute.Yes);

				controls.Add(infobox);
			}
			else
			{
				EngineApp.Instance.MouseRelativeMode = mouseRelativeMode;
				SetShouldDetach();
			}

			// Cleared so that a later attach does not reuse this challenge's change.
			LeagueChange = 0;
		}

		/// <summary>
		/// Turns Base64 text into bytes and reads them as UTF-16 little-endian.
		/// </summary>
		private static String Decode(String text)
		{
			return Encoding.Unicode.GetString(Convert.FromBase64String(text));
		}
	}
}
