/*
 * Holds the tuning data for a capture-the-flag production building AI: seven pause intervals, each
 * a Range, and one integer pair for a unit limit. Each value is kept in a private serialized field
 * and exposed through a matching public property that only reads or writes that field. Nothing
 * here uses the values; other code reads them through the properties.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Engine;
using Engine.MathEx;
using Engine.EntitySystem;
using GameEntities;

namespace Modules.CaptureTheFlag
{
	/// <summary>
	/// Subclasses AIType and adds only stored settings, with no behaviour of its own.
	/// </summary>
	public class SimpleCaptureTheFlagProductionBuildingAIType : AIType
	{
		/// <summary>
		/// The string in FieldSerialize is the key handed to the serializer, so the field can be
		/// renamed freely, but changing the string changes the key that stored data must use.
		/// </summary>
		[FieldSerialize( "_pauseSecondsBetweenAttackPowerPlant" )]
		Range pauseSecondsBetweenAttackPowerPlant;

		[FieldSerialize( "_pauseSecondsBetweenAttackTower" )]
		Range pauseSecondsBetweenAttackTower;

		[FieldSerialize( "_pauseSecondsBetweenBuildingPlaceSearch" )]
		Range pauseSecondsBetweenBuildingPlaceSearch;

		[FieldSerialize( "_pauseSecondsBetweenGotoFlag" )]
		Range pauseSecondsBetweenGotoFlag;

		[FieldSerialize( "_pauseSecondsBetweenCastingSpell" )]
		Range pauseSecondsBetweenCastingSpell;

		[FieldSerialize( "_pauseSecondsBetweenUnitProductions" )]
		Range pauseSecondsBetweenUnitProductions;

		[FieldSerialize( "_pauseSecondsInitially" )]
		Range pauseSecondsInitially;

		/// <summary>
		/// A Vec2i holding the two integer components of the unit limit.
		/// </summary>
		[FieldSerialize( "_unitLimit" )]
		Vec2i unitLimit;

		/// <summary>
		/// DefaultValue from System.ComponentModel never assigns the field. It only tells tools
		/// which value counts as the default, while a new instance still starts with the zero value
		/// of the struct.
		/// </summary>
		[DefaultValue( typeof( Range ), "0 0" )]
		public Range PauseSecondsBetweenAttackPowerPlant
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get { return pauseSecondsBetweenAttackPowerPlant; }
			[MethodImpl( MethodImplOptions.NoInlining )]
			set { pauseSecondsBetweenAttackPowerPlant = value; }
		}

		[DefaultValue( typeof( Range ), "0 0" )]
		public Range PauseSecondsBetweenAttackTower
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get { return pauseSecondsBetweenAttackTower; }
			[MethodImpl( MethodImplOptions.NoInlining )]
			set { pauseSecondsBetweenAttackTower = value; }
		}

		[DefaultValue( typeof( Range ), "1 1" )]
		public Range PauseSecondsBetweenBuildingPlaceSearch
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get { return pauseSecondsBetweenBuildingPlaceSearch; }
			[MethodImpl( MethodImplOptions.NoInlining )]
			set { pauseSecondsBetweenBuildingPlaceSearch = value; }
		}

		[DefaultValue( typeof( Range ), "0 0" )]
		public Range PauseSecondsBetweenGotoFlag
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get { return pauseSecondsBetweenGotoFlag; }
			[MethodImpl( MethodImplOptions.NoInlining )]
			set { pauseSecondsBetweenGotoFlag = value; }
		}

		[DefaultValue( typeof( Range ), "0 0" )]
		public Range PauseSecondsBetweenCastingSpell
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get { return pauseSecondsBetweenCastingSpell; }
			[MethodImpl( MethodImplOptions.NoInlining )]
			set { pauseSecondsBetweenCastingSpell = value; }
		}

		[DefaultValue( typeof( Range ), "0 0" )]
		public Range PauseSecondsBetweenUnitProductions
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get { return pauseSecondsBetweenUnitProductions; }
			[MethodImpl( MethodImplOptions.NoInlining )]
			set { pauseSecondsBetweenUnitProductions = value; }
		}

		[DefaultValue( typeof( Range ), "0 0" )]
		public Range PauseSecondsInitially
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get { return pauseSecondsInitially; }
			[MethodImpl( MethodImplOptions.NoInlining )]
			set { pauseSecondsInitially = value; }
		}

		/// <summary>
		/// The default text "-1 -1" is converted to a Vec2i through the type given as the
		/// attribute's first argument.
		/// </summary>
		[DefaultValue( typeof( Vec2i ), "-1 -1" )]
		public Vec2i UnitLimit
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get { return unitLimit; }
			[MethodImpl( MethodImplOptions.NoInlining )]
			set { unitLimit = value; }
		}
	}
}
