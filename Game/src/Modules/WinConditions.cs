using System;

namespace Modules
{
	/// <summary>The conditions of a game's end: the names of the factions that play it, each entry
	/// led by the faction's name; null when the game names none.</summary>
	public static class WinConditions
	{
		public static string[][] FactionNames;
	}
}
