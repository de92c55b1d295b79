// Engine stand-in: Engine.Renderer fonts. A font is a name and a height (a fraction of the screen
// height); its glyphs are all half as wide as high, so a text's length is measured from its
// characters in the same unit.
using System;
using System.Collections.Generic;

namespace Engine.Renderer
{
	public class Font
	{
		string name;
		float height;

		internal Font( string name, float height )
		{
			this.name = name;
			this.height = height;
		}

		public string Name { get { return name; } }

		public float Height { get { return height; } }

		public float GetTextLength( string text )
		{
			return text.Length * height * 0.5f;
		}
	}

	public class FontManager
	{
		static FontManager instance = new FontManager();
		Dictionary<string, Font> fonts = new Dictionary<string, Font>();

		public static FontManager Instance { get { return instance; } }

		/// <summary>The font of this name and height; one instance each.</summary>
		public Font LoadFont( string name, float height )
		{
			string key = name + "\n" + height;
			Font font;
			if( !fonts.TryGetValue( key, out font ) )
				fonts.Add( key, font = new Font( name, height ) );
			return font;
		}
	}
}
