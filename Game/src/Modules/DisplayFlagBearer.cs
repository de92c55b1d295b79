/*
 * On each map launch, a tick handler waits until the map has a game-type handler, then registers
 * one conditional-image callback giving flag-carrying units the FlagBearer image and a flag's
 * color.
 */
using System;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.MapSystem;
using GameCommon;
using GameEntities;
using Game;

namespace Modules
{
	[Initializable]
	public class DisplayFlagBearer
	{
		static DisplayFlagBearer()
		{
			GameMap.Launched += delegate ( GameMap entity )
			{
				// Declared before assignment so the delegate can refer to itself and unsubscribe.
				Entity.TickDelegate tick = null;
				tick = delegate ( Entity sender )
				{
					GameMap map = sender as GameMap;
					var gameType = map.GameTypeHandler;
					if( gameType != null )
					{
						gameType.DeliverConditionalImage += delegate ( MapObject mapObject, ref string[] newTypeNames, ref ColorValue color )
						{
							if( mapObject is Unit )
							{
								if( Modules.CaptureTheFlag.Flag.IsBearer( ( Unit )mapObject ) )
								{
									newTypeNames = new string[] { nameof( FlagBearer ) };

									foreach( var flag in Modules.CaptureTheFlag.Flag.Flags )
									{
										// With several other-faction flags, the last one
										// enumerated sets the color.
										if( flag.Faction != ( ( Unit )mapObject ).Faction )
											color = flag.Faction.Color;
									}
								}
							}
						};
						// Removed only once a handler exists, so a null handler is retried next
						// tick.
						sender.Tick -= tick;
					}
				};
				entity.Tick += tick;
			};
		}

		protected class FlagBearer : ImageUsages
		{
		}
	}
}
