using System;
using System.Collections.Generic;
using System.Globalization;
using GameEntities;

namespace Engine.UISystem
{
	/// <summary>
	/// Spell buttons whose clicks queue the spells: a click on an enabled button puts its spell's
	/// control name at the end of the queue; the first spell of the queue is cast as soon as it is
	/// possible, and leaves the queue (so does a spell that no longer exists).
	/// </summary>
	public abstract class EQueuedConsumerButtonContainerNoAllocation : EConsumerButtonContainerBase
	{
		protected List<string> queue = new List<string>();

		protected void RemoveFromQueue( string item )
		{
			queue.Remove( item );
		}

		protected override void OnClickAdd( EButton button )
		{
			button.MouseDown += Button_MouseDown;
		}

		void Button_MouseDown( EControl sender, EMouseButtons button )
		{
			if( sender.Enable && button == EMouseButtons.Left )
				queue.Add( sender.Parent.Name );
		}

		protected override bool OnSpellIsPossible( Spell spell )
		{
			return spell.Exists;
		}

		protected override void OnTick( float delta )
		{
			base.OnTick( delta );

			MagicianUnit magician = PlayerAvatar.AssociatedObject as MagicianUnit;
			while( magician != null && queue.Count > 0 )
			{
				int index = int.Parse( queue[ 0 ].Substring( "spell#".Length ), CultureInfo.InvariantCulture );
				if( index < magician.Spells.Count && magician.Spells[ index ].Exists )
				{
					if( !magician.Spells[ index ].IsPossible )
						break;
					( (RTSGameTypeHandler)GameMap.Instance.GameTypeHandler ).DoSpell( index.ToString( CultureInfo.InvariantCulture ) );
				}
				queue.RemoveAt( 0 );
			}
		}
	}
}
