/*
 * Shows a resource readout next to a queue of consumer buttons. When its allocated display text
 * box is attached during a map, a clone of it is placed in the parent at the same screen position
 * and size, the original is detached, and its text is kept as a format pattern. Each tick while
 * the simulation runs, the resource that the player's magician spends is looked up, the costs of
 * queued spells using that resource are subtracted, and the current and maximum values are written
 * into the clone.
 */
using System.ComponentModel;
using GameEntities;

namespace Engine.UISystem
{
	[BaseTemplate]
	public class EQueuedConsumerButtonContainer : EQueuedConsumerButtonContainerNoAllocationDisplay
	{
		object allocatedDisplay;
		ETextBox allocatedDisplayPattern;
		string allocatedDisplayPatternText;
		ResourceRegenerator resourceRegenerator;

		[Browsable( false )]
		[Serialize]
		public ETextBox AllocatedDisplay
		{
			get { return (ETextBox)allocatedDisplay; }
			set
			{
				// The old display is detached before the new one is added, so only one display
				// sits in Controls.
				if( allocatedDisplay != value )
				{
					if( allocatedDisplay != null )
						( (EControl)allocatedDisplay ).SetShouldDetach();

					allocatedDisplay = value;

					if( allocatedDisplay != null )
						Controls.Add( (EControl)allocatedDisplay );
				}
			}
		}

		protected override StandardChildSlotItem[] OnGetStandardChildSlots()
		{
			return new StandardChildSlotItem[] { new StandardChildSlotItem( "", AllocatedDisplay ) };
		}

		protected override void OnControlAttach( EControl control )
		{
			base.OnControlAttach( control );

			if( GameMap.Instance == null )
				return;
			// Only the allocated display goes on from here, and a control that is already the
			// clone is skipped.
			if( control != allocatedDisplay || control == allocatedDisplayPattern )
				return;

			// Detaching the earlier clone keeps a single copy in the parent.
			if( allocatedDisplayPattern != null )
				allocatedDisplayPattern.SetShouldDetach();

			//the display is moved to the parent, keeping its place on the screen
			allocatedDisplayPattern = (ETextBox)control.Clone();
			allocatedDisplayPattern.Position = new ScaleValue( ScaleType.Screen, control.GetScreenPosition() );
			allocatedDisplayPattern.Size = new ScaleValue( ScaleType.Screen, control.GetScreenSize() );
			if( Parent != null )
				Parent.Controls.Add( allocatedDisplayPattern );
			control.SetShouldDetach();

			if( string.IsNullOrEmpty( allocatedDisplayPattern.Text ) )
				allocatedDisplayPatternText = "";
			else
			{
				allocatedDisplayPatternText = allocatedDisplayPattern.Text;
				// One trailing quote and then one leading quote are removed, so a text of
				// "{0}/{1}" in quotes becomes {0}/{1}, and a lone quote becomes empty.
				if( allocatedDisplayPatternText.Length > 1 && allocatedDisplayPatternText[ allocatedDisplayPatternText.Length - 1 ] == '\"' )
					allocatedDisplayPatternText = allocatedDisplayPatternText.Substring( 0, allocatedDisplayPatternText.Length - 1 );
				if( allocatedDisplayPatternText.Length > 0 && allocatedDisplayPatternText[ 0 ] == '\"' )
					allocatedDisplayPatternText = allocatedDisplayPatternText.Substring( 1, allocatedDisplayPatternText.Length - 1 );
			}

			// The field is set directly, not through the setter, so the clone is not added to this
			// container's Controls.
			allocatedDisplay = allocatedDisplayPattern;
		}

		protected override void OnAttach()
		{
			base.OnAttach();

			// On reattach, the clone is put back into the parent.
			if( GameMap.Instance != null && allocatedDisplayPattern != null )
				Parent.Controls.Add( allocatedDisplayPattern );
		}

		protected override void OnTick( float delta )
		{
			base.OnTick( delta );

			if( GameMap.Instance == null || !Simulation.Running )
				return;
			if( allocatedDisplayPattern == null )
				return;

			if( Controls.Count > 0 )
			{
				float resourceCur = 0;
				float resourceMax = 0;

				// The regenerator is found once and cached, using the spell index parsed from the
				// first child control's name.
				if( resourceRegenerator == null )
				{
					MagicianUnit owner = PlayerAvatar.AssociatedObject as MagicianUnit;
					if( owner != null )
					{
						int ownerSpellIndex = int.Parse( Controls[ 0 ].Name.Substring( "".Length ) );
						resourceRegenerator = ResourceRegenerator.Get( owner, owner.Spells[ ownerSpellIndex ].Type.Resource );
					}
				}

				if( resourceRegenerator != null )
				{
					resourceCur = resourceRegenerator.Resource;
					resourceMax = resourceRegenerator.ResourceMax;

					// With a resource of 50 and two queued spells of that resource costing 10 and
					// 15, the shown value is 25. Queued entries with an out-of-range index or a
					// different resource are skipped.
					for( int n = 0; n < queue.Count; n++ )
					{
						if( PlayerAvatar.AssociatedObject == null || PlayerAvatar.AssociatedObject.IsSetDeleted )
							continue;
						if( !( PlayerAvatar.AssociatedObject is MagicianUnit ) )
							continue;

						MagicianUnit magician = (MagicianUnit)PlayerAvatar.AssociatedObject;
						int spellIndex = int.Parse( queue[ n ].Substring( "".Length ) );
						if( spellIndex >= magician.Spells.Count )
							continue;

						Spell spell = magician.Spells[ spellIndex ];
						if( resourceRegenerator.Type.Resource != spell.Type.Resource )
							continue;

						resourceCur -= spell.Type.ResourceExpense;
					}
				}

				// The pattern gets the current value as {0} and the maximum as {1}.
				string textRange = string.Format( allocatedDisplayPatternText, resourceCur, resourceMax );
				if( allocatedDisplayPattern.Text != textRange )
					allocatedDisplayPattern.Text = textRange;
			}

			if( !allocatedDisplayPattern.Visible )
				allocatedDisplayPattern.Visible = true;
		}
	}
}
