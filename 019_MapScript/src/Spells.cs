namespace MapScript
{
	/// <summary>The production building's seven spells, by their place in its list.</summary>
	enum Spells { Petrify, Explosion, Fear, Sight, Bash, SMIDAS, Kamikaze }
}
