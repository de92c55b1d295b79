namespace MapScript
{
	/// <summary>The player's spells, by their index in the magician's list.</summary>
	enum Spells
	{
		TowerSpellSpeedUp,
		TowerSpellNeutralize,
		TowerSpellProtection,
		TowerSpellDamageEmanation,
		Summon_Squire_1,
		Summon_Mage_1,
		Summon_Thief_1,
	}
}
