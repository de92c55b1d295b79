using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities;
using GameEntities.CollectionEditorType;

namespace Modules.CaptureTheFlag
{
	/// <summary>
	/// The flag of a faction, made by its flag stand. A unit of another faction that comes within
	/// the grab radius takes it and carries it; a carrier that reaches its own stand while its own
	/// flag is at home caps it (the stand's Caps count) and the flag goes home. A carrier that
	/// dies drops the flag where it is; a unit of the flag's faction that reaches a dropped flag
	/// returns it home. While every flag is away from its stand (a stand-off) a timer runs; when
	/// it ends all flags go home.
	/// </summary>
	public class Flag : MapObjectExtended, IFactioned
	{
		public delegate void FlagCappedDelegate( Flag sender, Unit enemy, int factionNumber );
		public delegate void FlagGrabbedDelegate( MapObject selfFlag, MapObject enemyFlag );
		public delegate void FlagReturnedDelegate( Flag sender, Unit unit );
		public delegate void StandOffTimerStartedDelegate();
		public delegate void StandOffTimerResetDelegate();
		public delegate void StandOffTimerElapsedDelegate();

		/// <summary>The grab radius of a unit of scale 1.</summary>
		public const float BaseGrabCapRadius = 2;

		/// <summary>The seconds a stand-off lasts before all flags go home.</summary>
		public const float StandOffTime = 60;

		public static event FlagCappedDelegate FlagCapped;
		public static event FlagGrabbedDelegate FlagGrabbed;
		public static event FlagReturnedDelegate FlagReturned;
		public static event StandOffTimerStartedDelegate StandOffTimerStarted;
		public static event StandOffTimerResetDelegate StandOffTimerReset;
		public static event StandOffTimerElapsedDelegate StandOffTimerElapsed;

		static List<Flag> flags = new List<Flag>();
		static float standOffTimer;

		[TypeField]
		FlagType type = null;

		FlagStand flagStand;
		Unit bearer;

		public new FlagType Type { get { return type; } }

		/// <summary>The flags on the map, in the order they were made.</summary>
		public static IList<Flag> Flags { get { return flags.AsReadOnly(); } }

		/// <summary>The seconds left of the running stand-off; 0 when there is none.</summary>
		public static float StandOffTimer { get { return standOffTimer; } }

		/// <summary>The stand the flag belongs to (the one that made it).</summary>
		public FlagStand FlagStand { get { return flagStand; } }

		public FactionType Faction { get { return flagStand != null ? flagStand.Faction : null; } }

		/// <summary>The unit carrying the flag; null when it is at home or dropped.</summary>
		public Unit Bearer { get { return bearer; } }

		public static bool IsBearer( Unit unit )
		{
			foreach( Flag flag in flags )
				if( flag.bearer == unit && unit != null )
					return true;
			return false;
		}

		/// <summary>How near the unit must come to a flag or stand to grab, cap or return: the base
		/// radius times the unit's scale.</summary>
		public static float GrabCapRadius( Unit unit )
		{
			Vec3 scale = unit.Scale;
			return BaseGrabCapRadius * Math.Max( scale.X, Math.Max( scale.Y, scale.Z ) );
		}

		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );
			float best = float.MaxValue;
			foreach( Entity entity in Map.Instance.Children )
			{
				FlagStand stand = entity as FlagStand;
				if( stand == null )
					continue;
				float distance = ( stand.Position - Position ).LengthSqr();
				if( distance < best )
				{
					best = distance;
					flagStand = stand;
				}
			}
			if( flagStand != null )
				flagStand.IsFlagPresent = true;
			flags.Add( this );
		}

		protected override void OnDestroy()
		{
			flags.Remove( this );
			if( flags.Count == 0 )
				standOffTimer = 0;
			base.OnDestroy();
		}

		protected override void OnTick()
		{
			base.OnTick();
			if( flagStand == null || flagStand.IsSetDeleted )
				return;
			if( bearer != null && ( bearer.IsSetDeleted || bearer.IsDied ) )
				bearer = null;
			if( bearer != null )
			{
				Position = bearer.Position;
				TryCap();
			}
			else
			{
				float multiplier = flagStand.IsFlagPresent ? flagStand.Type.GrabCapRadiusMultiplier : 1;
				Unit enemy = FindUnitInReach( Position, multiplier, false );
				Unit friend = flagStand.IsFlagPresent ? null : FindUnitInReach( Position, multiplier, true );
				if( enemy != null )
					Grab( enemy );
				else if( friend != null )
					Return( friend );
			}
			if( this == flags[ 0 ] )
				TickStandOff();
		}

		/// <summary>The first mobile unit in reach of the point that does not ignore the flag: of the
		/// flag's faction, or of another and carrying no flag.</summary>
		Unit FindUnitInReach( Vec3 point, float radiusMultiplier, bool ownFaction )
		{
			foreach( Entity entity in Map.Instance.Children )
			{
				Unit unit = entity as Unit;
				if( unit == null || unit.IsSetDeleted || unit.IsDied || unit.Faction == null || ( unit.Faction == Faction ) != ownFaction ||
					( !ownFaction && IsBearer( unit ) ) || !CanCarry( unit ) )
					continue;
				if( ( unit.Position - point ).Length() <= GrabCapRadius( unit ) * radiusMultiplier )
					return unit;
			}
			return null;
		}

		/// <summary>A unit that moves and whose property IDs the stand does not tell to ignore.</summary>
		bool CanCarry( Unit unit )
		{
			UnitWithBodyMovementType movement = unit.Type as UnitWithBodyMovementType;
			if( movement == null || movement.BodyMovementModuleProperties.MaxVelocity <= 0 )
				return false;
			foreach( EntityTypeCollectionItem<PropertyIDType> propertyID in unit.Type.PropertyIDs )
				foreach( EntityTypeCollectionItem<PropertyIDType> ignore in flagStand.Type.IgnoreFlagPropertyIDFilters )
					if( propertyID.EntityType == ignore.EntityType )
						return false;
			return true;
		}

		static Flag GetFlagOf( FactionType faction )
		{
			foreach( Flag flag in flags )
				if( flag.Faction == faction )
					return flag;
			return null;
		}

		void Grab( Unit unit )
		{
			bearer = unit;
			if( flagStand.IsFlagPresent )
				flagStand.IsFlagPresent = false;
			Position = unit.Position;
			if( FlagGrabbed != null )
				FlagGrabbed( GetFlagOf( unit.Faction ), this );
		}

		void Return( Unit unit )
		{
			GoHome();
			if( FlagReturned != null )
				FlagReturned( this, unit );
		}

		void GoHome()
		{
			bearer = null;
			Position = flagStand.Position;
			flagStand.IsFlagPresent = true;
		}

		/// <summary>A cap: the bearer is in reach of its own stand, and that stand's flag is at home.</summary>
		void TryCap()
		{
			Flag ownFlag = GetFlagOf( bearer.Faction );
			if( ownFlag == null || ownFlag.flagStand == null || ownFlag.flagStand.IsSetDeleted || !ownFlag.flagStand.IsFlagPresent )
				return;
			FlagStand ownStand = ownFlag.flagStand;
			if( ( bearer.Position - ownStand.Position ).Length() > GrabCapRadius( bearer ) * ownStand.Type.GrabCapRadiusMultiplier )
				return;
			Unit capper = bearer;
			ownStand.Caps++;
			GoHome();
			if( FlagCapped != null )
				FlagCapped( this, capper, flags.IndexOf( ownFlag ) );
		}

		static void TickStandOff()
		{
			bool allAway = flags.Count > 1;
			foreach( Flag flag in flags )
				if( flag.flagStand == null || flag.flagStand.IsSetDeleted || flag.flagStand.IsFlagPresent )
					allAway = false;
			if( !allAway )
			{
				if( standOffTimer > 0 )
				{
					standOffTimer = 0;
					if( StandOffTimerReset != null )
						StandOffTimerReset();
				}
				return;
			}
			if( standOffTimer <= 0 )
			{
				standOffTimer = StandOffTime;
				if( StandOffTimerStarted != null )
					StandOffTimerStarted();
				return;
			}
			standOffTimer -= TickDelta;
			if( standOffTimer > 0 )
				return;
			standOffTimer = 0;
			foreach( Flag flag in flags.ToArray() )
			{
				flag.GoHome();
				if( FlagReturned != null )
					FlagReturned( flag, null );
			}
			if( StandOffTimerElapsed != null )
				StandOffTimerElapsed();
		}
	}
}
