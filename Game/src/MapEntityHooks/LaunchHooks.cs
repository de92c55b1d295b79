using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Engine;
using Game;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using GameEntities;
using GameCommon;

namespace MapEntityHooks
{
	/// <summary>
	/// Once a map is launched, supplies the type names of an object's children as the arguments
	/// of its conditional image.
	/// </summary>
	[InitializableAttribute]
	class LaunchHooks
	{
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		static LaunchHooks()
		{
			GameMap.Launched += delegate( GameMap map )
			{
				// Declared null first so the anonymous method can refer to itself and remove
				// itself from the Tick event.
				Entity.TickDelegate tick = null;
				// Runs on the map's first tick only, then detaches itself
				tick = delegate( Entity entity )
				{
					// Detaching before subscribing keeps the handler from being added again on
					// later ticks.
					entity.Tick -= tick;

					( ( (GameMap)entity ).GameTypeHandler as RTSGameTypeHandler ).DeliverConditionalImage += delegate( MapObject mapObject, ref string[] args, ref ColorValue color )
					{
						List<string> childTypes = new List<string>();
						// Collect the type name of each child object
						foreach( Entity child in mapObject.Children )
							childTypes.Add( child.Type.Name );

						// Replaces any arguments set earlier; an object with no children gets an
						// empty array.
						args = childTypes.ToArray();
					};
				};
				map.Tick += tick;
			};
		}
	}
}
