/*
 * Queues spells by their string keys and checks the avatar's resources against everything already
 * waiting. OnSpellIsPossible counts the cost of queued spells that use the same resource before
 * letting the base check run. OnTick walks the queue in order and drops the entries the current
 * resources can no longer cover. Both read queue entries as "spell#" followed by an index into the
 * avatar's spell list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;
using Engine.FileSystem;
using GameEntities;

namespace Engine.UISystem
{
	public abstract class EQueuedConsumerButtonContainerNoAllocationDisplay : EQueuedConsumerButtonContainerNoAllocation
	{
		protected override bool OnSpellIsPossible( Spell spell )
		{
			// A missing regenerator leaves the budget at 0, so any spell with a positive cost is
			// refused.
			float resource = 0;

			ResourceRegenerator resourceRegenerator = ResourceRegenerator.Get(
				PlayerAvatar.AssociatedObject, spell.Type.Resource );

			if( resourceRegenerator != null )
				resource = resourceRegenerator.Resource;

			// Example: 50 resource and two queued spells of the same resource costing 20 each
			// leave 10. A new spell costing 15 is then refused, and one costing 10 passes on to
			// the base check.
			for( int i = 0; i < queue.Count; i++ )
			{
				if( PlayerAvatar.AssociatedObject == null )
					continue;

				if( PlayerAvatar.AssociatedObject.IsSetDeleted )
					continue;

				MagicianUnit avatar = PlayerAvatar.AssociatedObject as MagicianUnit;

				if( avatar == null )
					continue;

				// The index is the text after the "spell#" prefix. int.Parse throws if that text
				// is not a number.
				int index = int.Parse( queue[ i ].Substring( "spell#".Length ) );

				// Indices past the end of the spell list are skipped and cost nothing.
				if( index >= avatar.Spells.Count )
					continue;

				Spell queueSpell = avatar.Spells[ index ];

				// Queued spells that draw on another resource do not reduce this budget.
				if( queueSpell.Type.Resource != spell.Type.Resource )
					continue;

				resource -= queueSpell.Type.ResourceExpense;
			}

			if( resource >= spell.Type.ResourceExpense )
			{
				return base.OnSpellIsPossible( spell );
			}

			return false;
		}

		protected override void OnTick( float delta )
		{
			if( Simulation.Running && queue.Count > 0 )
			{
				// Each resource type maps to a one-element array, a mutable running balance shared
				// by every queue entry of that type. It is seeded from the regenerator the first
				// time the type is seen, and left at 0 if no regenerator is found.
				Dictionary<ResourceType, float[]> remainingResources = new Dictionary<ResourceType, float[]>();
				List<string> listToRemove = new List<string>();

				for( int i = 0; i < queue.Count; i++ )
				{
					if( PlayerAvatar.AssociatedObject == null )
						continue;

					if( PlayerAvatar.AssociatedObject.IsSetDeleted )
						continue;

					MagicianUnit avatar = PlayerAvatar.AssociatedObject as MagicianUnit;

					if( avatar == null )
						continue;

					int index = int.Parse( queue[ i ].Substring( "spell#".Length ) );

					if( index >= avatar.Spells.Count )
						continue;

					Spell spell = avatar.Spells[ index ];

					float[] resourceArray;
					if( !remainingResources.TryGetValue( spell.Type.Resource, out resourceArray ) )
					{
						resourceArray = new float[ 1 ];
						ResourceRegenerator resourceRegenerator = ResourceRegenerator.Get( avatar,
							spell.Type.Resource );
						if( resourceRegenerator != null )
						{
							resourceArray[ 0 ] = resourceRegenerator.Resource;
						}
						remainingResources.Add( spell.Type.Resource, resourceArray );
					}

					// Entries are charged in queue order, and an entry already marked for removal
					// is still charged. Example: 30 resource and queued costs 20, 20, 5 give
					// balances 10, -10, -15. The last two entries are both removed, even though
					// the 5 alone would have fit after the first.
					resourceArray[ 0 ] -= spell.Type.ResourceExpense;

					if( resourceArray[ 0 ] < 0 )
					{
						listToRemove.Add( queue[ i ] );
					}
				}

				// Removal waits until the scan ends, so the index loop above never sees the queue
				// shift under it.
				foreach( string item in listToRemove )
				{
					RemoveFromQueue( item );
				}
			}

			// The base tick runs on every call, whether or not anything was removed.
			base.OnTick( delta );
		}
	}
}
