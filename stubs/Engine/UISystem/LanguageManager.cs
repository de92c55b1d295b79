// Engine stand-in: Engine.UISystem.LanguageManager. The language files with the translated texts
// are not shipped, so a text is shown as it stands in the code.
namespace Engine.UISystem
{
	public class LanguageManager
	{
		static LanguageManager instance = new LanguageManager();

		public static LanguageManager Instance { get { return instance; } }

		/// <summary>The text of the group in the current language; untranslated texts stay as they are.</summary>
		public string Translate( string group, string text )
		{
			return text;
		}
	}
}
