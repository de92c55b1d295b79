namespace MapScript
{
	/// <summary>The production building's spells, by their index in its list: four towers, then the
	/// summons, the mage last (spell 6 summons the magician, as the next tutorial says).</summary>
	enum Spells
	{
		TowerSpellSpeedUp,
		TowerSpellNeutralize,
		TowerSpellProtection,
		TowerSpellDamageEmanation,
		Summon_Squire_1,
		Summon_Thief_1,
		Summon_Mage_1,
	}
}
