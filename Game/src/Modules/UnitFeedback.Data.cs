/*
 * Holds shared static state for unit sound feedback and two empty sound usage types.
 */
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.SoundSystem;
using Engine.Utils;
using GameEntities;
using GameCommon;

namespace Modules
{
	partial class UnitFeedback
	{
		static ChannelGroup channelGroup = null;
		static MapObject target = null;
		static SelectionDispatcher dispatcher = null;

		/// <summary>
		/// Empty subclasses whose Type is passed to the dispatcher.
		/// </summary>
		protected class Ordered : SoundUsages
		{
		}

		protected class Selected : SoundUsages
		{
		}
	}
}
