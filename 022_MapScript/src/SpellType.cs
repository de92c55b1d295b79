namespace MapScript
{
	/// <summary>The production building's seven spells, by their place in its list.</summary>
	enum SpellType { Lightning, SunBeam, FireBall, WaterWave, Heal, Shield, MeteorDamage }
}
