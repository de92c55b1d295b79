/*
 * Plays unit sound feedback when a unit gets a move order or a map object is selected. The static
 * constructor creates a channel group and binds the dispatcher to PlaySoundUsage. It then
 * subscribes handlers to two global events, and each handler passes the object and a usage type to
 * the dispatcher.
 */
using System;
using System.Text;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.SoundSystem;
using Engine.Utils;
using Game;
using GameEntities;
using GameCommon;
using static GameEntities.MoveAI;

namespace Modules
{
	[Initializable]
	public partial class UnitFeedback
	{
		static UnitFeedback()
		{
			channelGroup = SoundWorldExtended.CreateChannelGroup(Encoding.Unicode.GetString(Convert.FromBase64String("VQBuAGkAdAAgAFYAbwBsAHUAbQBlAA==")));
			target = null;
			dispatcher = new SelectionDispatcher(PlaySoundUsage);
			OrderableAI.Global.OrderChange += (delegate(OrderableAI.GeneralOrder order, OrderableAI.GeneralOrder.ResultValue result, OrderableAI.GeneralOrder newOrder, Unit unit, OrderableAI ai)
			{
				MoveOrder moveOrder = newOrder as MoveOrder;
				if (moveOrder != null)
				{
					Vec3 targetPosition = moveOrder.TargetPosition;
					// Fires when the order has a target object or any non-NaN coordinate; no
					// target with (NaN, NaN, NaN) plays nothing.
					if (moveOrder.Target != null || !float.IsNaN(targetPosition.X) || !float.IsNaN(targetPosition.Y) || !float.IsNaN(targetPosition.Z))
					{
						dispatcher(unit, typeof(Ordered));
					}
				}
			});
			RTSGameTypeHandler.ObjectSelected += (delegate(MapObject mapObject)
			{
				dispatcher(mapObject, typeof(Selected));
			});
		}
	}
}
