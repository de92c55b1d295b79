using System;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;

namespace GameEntities
{
	public class OrderableAIType : AIType
	{
	}

	/// <summary>
	/// An AI that carries out one order at a time. Every change of order, given or finished, is
	/// announced through <see cref="Global"/>.
	/// </summary>
	public class OrderableAI : AI
	{
		public delegate void OrderChangeDelegate( GeneralOrder oldOrder, GeneralOrder.ResultValue result, GeneralOrder newOrder, Unit unit, OrderableAI ai );

		/// <summary>The events of all orderable AIs.</summary>
		public static class Global
		{
			public static event OrderChangeDelegate OrderChange;

			internal static void OnOrderChange( GeneralOrder oldOrder, GeneralOrder.ResultValue result, GeneralOrder newOrder, Unit unit, OrderableAI ai )
			{
				if( OrderChange != null )
					OrderChange( oldOrder, result, newOrder, unit, ai );
			}
		}

		/// <summary>An order of a unit.</summary>
		public abstract class GeneralOrder
		{
			/// <summary>How an order ended: carried out, or replaced before that.</summary>
			public enum ResultValue
			{
				Done,
				Cancelled,
			}
		}

		GeneralOrder order;

		/// <summary>The order carried out; a new order cancels the one before.</summary>
		public GeneralOrder Order
		{
			get { return order; }
			set { ChangeOrder( value, GeneralOrder.ResultValue.Cancelled ); }
		}

		/// <summary>Ends the current order as carried out.</summary>
		protected void OrderDone()
		{
			ChangeOrder( null, GeneralOrder.ResultValue.Done );
		}

		void ChangeOrder( GeneralOrder newOrder, GeneralOrder.ResultValue result )
		{
			GeneralOrder oldOrder = order;
			order = newOrder;
			Global.OnOrderChange( oldOrder, result, newOrder, ControlledObject, this );
		}
	}

	public class MoveAIType : OrderableAIType
	{
	}

	/// <summary>An AI that moves its unit to a place or to an object, at its type's speed.</summary>
	public class MoveAI : OrderableAI
	{
		/// <summary>Go to an object (followed while it moves) or to a place.</summary>
		public class MoveOrder : GeneralOrder
		{
			MapObject target;
			Vec3 targetPosition = new Vec3( float.NaN, float.NaN, float.NaN );

			public MoveOrder( MapObject target )
			{
				this.target = target;
			}

			public MapObject Target
			{
				get { return target; }
			}

			/// <summary>The place to go to; NaN when the order goes to an object.</summary>
			public Vec3 TargetPosition
			{
				get { return targetPosition; }
			}

			/// <summary>Where the unit heads now; false when the target object is gone.</summary>
			internal bool GetDestination( out Vec3 destination )
			{
				if( target != null )
				{
					destination = target.Position;
					return !target.IsSetDeleted;
				}
				destination = targetPosition;
				return !float.IsNaN( targetPosition.X );
			}
		}

		protected override void OnTick()
		{
			base.OnTick();
			MoveOrder move = Order as MoveOrder;
			Unit unit = ControlledObject;
			if( move == null || unit == null || unit.IsSetDeleted )
				return;
			Vec3 destination;
			if( !move.GetDestination( out destination ) )
			{
				OrderDone();
				return;
			}
			if( OnMoveOrderTick( move, unit, destination ) )
				return;
			if( MoveTowards( unit, destination, 0 ) && move.Target == null )
				OrderDone();
		}

		/// <summary>Lets a derived AI handle the order first; true when it did.</summary>
		protected virtual bool OnMoveOrderTick( MoveOrder order, Unit unit, Vec3 destination )
		{
			return false;
		}

		/// <summary>One step of the unit towards the destination, stopping at the given range;
		/// true when the unit is there.</summary>
		protected static bool MoveTowards( Unit unit, Vec3 destination, float range )
		{
			UnitWithBodyMovementType movementType = unit.Type as UnitWithBodyMovementType;
			Vec3 offset = destination - unit.Position;
			float distance = offset.Length() - range;
			if( distance <= 0 )
				return true;
			if( movementType == null || movementType.BodyMovementModuleProperties.MaxVelocity <= 0 )
				return false;
			float step = movementType.BodyMovementModuleProperties.MaxVelocity * TickDelta;
			if( step >= distance )
			{
				unit.Position = unit.Position + offset * ( distance / offset.Length() );
				return true;
			}
			unit.Position = unit.Position + offset * ( step / offset.Length() );
			return false;
		}
	}
}
