using System;

namespace GameEntities
{
	/// <summary>The game's texts by their ID. No text table is shipped, so a text is its ID.</summary>
	public static class TextProvider
	{
		public static string GetFromID( string id )
		{
			return id;
		}
	}
}
