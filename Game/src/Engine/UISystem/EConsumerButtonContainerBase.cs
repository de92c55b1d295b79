using System;
using System.ComponentModel;
using Engine.MathEx;
using GameEntities;

namespace Engine.UISystem
{
	/// <summary>
	/// A row of buttons, one for each spell of the magician that the player plays: each button in a
	/// control named "spell#" and the spell's index, shown while the spell exists and enabled while
	/// the container judges it possible. What a click on a button does is the container's.
	/// </summary>
	public abstract class EConsumerButtonContainerBase : EControl
	{
		string soundClick = "";

		/// <summary>The sound played on a click.</summary>
		[Serialize]
		public string SoundClick
		{
			get { return soundClick; }
			set { soundClick = value ?? ""; }
		}

		/// <summary>Called for each button made, to take its clicks.</summary>
		protected abstract void OnClickAdd( EButton button );

		/// <summary>Whether the spell's button is enabled.</summary>
		protected abstract bool OnSpellIsPossible( Spell spell );

		protected override void OnTick( float delta )
		{
			base.OnTick( delta );

			MagicianUnit magician = PlayerAvatar.AssociatedObject as MagicianUnit;
			if( magician == null )
				return;
			int count = magician.Spells.Count;
			for( int n = 0; n < count; n++ )
			{
				Spell spell = magician.Spells[ n ];
				EControl item = Controls[ "spell#" + n ];
				if( item == null )
				{
					item = new EControl();
					item.Name = "spell#" + n;
					EButton button = new EButton();
					button.Name = "Button";
					button.Text = spell.Type.Name;
					item.Controls.Add( button );
					Controls.Add( item );
					OnClickAdd( button );
				}
				item.Position = new ScaleValue( ScaleType.Parent, new Vec2( (float)n / count, 0 ) );
				item.Size = new ScaleValue( ScaleType.Parent, new Vec2( 1.0f / count, 1 ) );
				item.Visible = spell.Exists;
				item.Controls[ "Button" ].Enable = OnSpellIsPossible( spell );
			}
			// The buttons of spells the magician no longer has (a shared spell taken back) go out of sight.
			for( int n = count; Controls[ "spell#" + n ] != null; n++ )
				Controls[ "spell#" + n ].Visible = false;
		}
	}
}
