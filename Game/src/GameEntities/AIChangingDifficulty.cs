/*
 * Holds an AIChangingDifficultyType in a type field and exposes it read-only.
 */
using System;
using Engine.EntitySystem;

namespace GameEntities
{
	public class AIChangingDifficulty : AIDifficulty
	{
		[TypeField]
		AIChangingDifficultyType type = null;

		public AIChangingDifficultyType Type { get { return type; } }
	}
}
