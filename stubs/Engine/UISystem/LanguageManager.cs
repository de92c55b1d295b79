// Engine stand-in: Engine.UISystem.LanguageManager. The language files with the translated texts
// are not shipped, so a text is shown as it stands in the code unless a translation was given.
using System.Collections.Generic;

namespace Engine.UISystem
{
	public class LanguageManager
	{
		static LanguageManager instance = new LanguageManager();

		/// <summary>The translations given to the stand-in, by group and text (none in the program).</summary>
		internal Dictionary<KeyValuePair<string, string>, string> translations = new Dictionary<KeyValuePair<string, string>, string>();

		public static LanguageManager Instance { get { return instance; } }

		/// <summary>The text of the group in the current language; untranslated texts stay as they are.</summary>
		public string Translate( string group, string text )
		{
			string translation;
			return translations.TryGetValue( new KeyValuePair<string, string>( group, text ), out translation ) ? translation : text;
		}
	}
}
