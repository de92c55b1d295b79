using System;
using Engine.EntitySystem;

namespace GameEntities
{
	public class IntellectType : EntityType
	{
	}

	/// <summary>
	/// What controls a unit (a player or an AI): it lives under the world, belongs to a faction
	/// and controls one unit.
	/// </summary>
	public class Intellect : Entity
	{
		FactionType faction;
		Unit controlledObject;

		public FactionType Faction
		{
			get { return faction; }
			set { faction = value; }
		}

		/// <summary>The difficulty of an AI; null for another intellect.</summary>
		public AIDifficultyType Difficulty
		{
			get { return this is AI ? ( (AI)this ).Difficulty : null; }
		}

		/// <summary>The unit controlled; the unit's Intellect setter keeps the two in step.</summary>
		public Unit ControlledObject
		{
			get { return controlledObject; }
			set { controlledObject = value; }
		}
	}

	/// <summary>An intellect that gives its unit no orders.</summary>
	public class IdleIntellectType : IntellectType
	{
	}

	public class IdleIntellect : Intellect
	{
	}

	public class AIType : IntellectType
	{
	}

	/// <summary>A level of an AI (its type's name tells which: Bronze, Silver, Gold ...).</summary>
	public class AIDifficultyType : EntityType
	{
	}

	public class AIDifficulty : Entity
	{
	}

	/// <summary>A computer intellect, played at a difficulty; a change of difficulty is announced
	/// to every listener.</summary>
	public class AI : Intellect
	{
		public delegate void DifficultyChangedDelegate( AI ai, AIDifficultyType newType, AIDifficultyType oldType );

		public static event DifficultyChangedDelegate DifficultyChanged;

		[TypeField]
		AIType type = null;

		AIDifficultyType difficulty;

		public new AIType Type { get { return type; } }

		public AIDifficultyType Difficulty
		{
			get { return difficulty; }
			set
			{
				if( difficulty == value )
					return;
				AIDifficultyType old = difficulty;
				difficulty = value;
				if( DifficultyChanged != null )
					DifficultyChanged( this, value, old );
			}
		}
	}
}
