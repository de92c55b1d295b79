/*
 * Replaces a unit's intellect when its AI switches to a difficulty naming another intellect type.
 * The static constructor subscribes one handler to AI.DifficultyChanged. The handler creates that
 * intellect in the world, copies the faction and, for an AI without a difficulty, the new
 * difficulty, then gives it the unit.
 */
using System;
using Engine.EntitySystem;

namespace GameEntities
{
	public class AIChangingDifficultyType : AIDifficultyType
	{
		[FieldSerialize( "changeToAI" )]
		IntellectType changeToAI = null;

		public IntellectType ChangeToAI { get { return changeToAI; } set { changeToAI = value; } }

		private static AI.DifficultyChangedDelegate changingDifficultyDelegate = null;
		
		static AIChangingDifficultyType()
		{
			if( changingDifficultyDelegate == null )
				changingDifficultyDelegate = new AI.DifficultyChangedDelegate( onDifficultyChanged );
			AI.DifficultyChanged += changingDifficultyDelegate;
		}
		
		private static void onDifficultyChanged( AI ai, AIDifficultyType newType, AIDifficultyType oldType )
		{
			AIChangingDifficultyType changingType = newType as AIChangingDifficultyType;
			if( changingType == null )
				return;
			if( ai == null || changingType.ChangeToAI == null )
				return;
			// An AI already of the target type stays, so a replacement carrying this same
			// difficulty is not replaced again.
			if( ai.Type == changingType.ChangeToAI )
				return;

			Intellect intellect = (Intellect)Entities.Instance.Create( changingType.ChangeToAI, World.Instance );
			if( intellect == null )
				return;
			intellect.PostCreate();
			intellect.Faction = ai.Faction;
			if( intellect is AI )
			{
				AI newAI = (AI)intellect;
				if( newAI.Difficulty == null )
					newAI.Difficulty = newType;
			}
			((Unit)ai.ControlledObject).Intellect = intellect;
		}
	}
}
