/*
 * Small handler objects that carry state into event subscriptions for the map launch window.
 * ColorLoader runs once, after the main screen's enabled state changes. It reads the color palette
 * from a list-box template and creates per-color copies of materials whose names start with a
 * palette entry's name. FactionColorUpdater shows the color swatch for the player whose faction
 * matches. AIDifficultyRestorer puts an AI's difficulty back when an entity is destroyed.
 * DifficultyCheckBoxHandler stores a checkbox's state and refreshes the difficulty combo.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Engine.Renderer;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.UISystem;
using GameCommon;

using Engine;
using Engine.MathEx;
using Engine.FileSystem;
using Engine.MathEx;
using GameEntities;
#endregion

namespace GameSpecific
{
	public abstract partial class MapLaunchWindow : FileBrowsingWindow
	{
		/// <summary>
		/// Color collection.
		/// </summary>
		public partial class ColorCollection : ReadOnlyCollection<object[]>
		{
			private sealed partial class ColorLoader
			{
				[MethodImpl( MethodImplOptions.NoInlining )]
				public void OnMainScreenEnabledChanged( object sender )
				{
					// Unsubscribing first makes the palette load run only once, however often the
					// event fires.
					Game.Screens.MainScreen -= (Action<object>)mainScreenHandler;

					ControlDeclarationManager instance = ControlDeclarationManager.Instance;
					// If the template cannot be created, no colors are loaded and Colors stays
					// empty.
					EControl control = instance.CreateControl( "Root\\Control Declarations\\ListBox.colors.template" );
					if( control == null )
						return;

					foreach( EControl child in control.Controls )
					{
						// Children with a zero back color are not palette entries. Each entry is
						// stored as [color, name]; index 0 is later cast back to ColorValue.
						if( child.BackColor != ColorValue.Zero )
						{
							( (List<object[]>)ColorCollection.colors ).Add( new object[] { child.BackColor, child.Name } );

							ColorValue color = child.BackColor;
							string prefix = child.Name + "_";
							// Each channel is rounded to the nearest 0–255 value and written in
							// hex with no zero padding. Example: (1, 0.5, 0, 1) becomes 255, 128,
							// 0, 255, giving "FF800FF_".
							string coloredPrefix =
								string.Format( "{0:X}", (int)( color.Red * 255f + 0.5f ) ) +
								string.Format( "{0:X}", (int)( color.Green * 255f + 0.5f ) ) +
								string.Format( "{0:X}", (int)( color.Blue * 255f + 0.5f ) ) +
								string.Format( "{0:X}", (int)( color.Alpha * 255f + 0.5f ) ) + "_";

							// Matches are collected first because cloning adds to the manager's
							// material list, and that list must not change while it is being
							// enumerated.
							List<HighLevelMaterial> founded = new List<HighLevelMaterial>();
							foreach( HighLevelMaterial material in HighLevelMaterialManager.Instance.Materials )
							{
								if( material.Name.StartsWith( prefix ) )
									founded.Add( material );
							}

							foreach( HighLevelMaterial material in founded )
							{
								HighLevelMaterial clone = HighLevelMaterialManager.Instance.Clone( material,
									material.Name.Replace( prefix, coloredPrefix ) );
								clone.UpdateBaseMaterial();
							}

							List<Material> container = new List<Material>();
							foreach( Material material in MaterialManager.Instance.Materials )
							{
								if( !material.Name.StartsWith( prefix ) )
									continue;
								// A plain material whose colored copy already exists is skipped.
								// The high-level loop above makes no such check.
								if( MaterialManager.Instance.GetByName( material.Name.Replace( prefix, coloredPrefix ) ) != null )
									continue;
								container.Add( material );
							}

							foreach( Material material in container )
								MaterialManager.Instance.Clone( material, material.Name.Replace( prefix, coloredPrefix ) );
						}
					}
				}
			}
		}

		private sealed class FactionColorUpdater
		{
			public FactionScope factionScope;
			public object handler;
			public EControl colorControl;

			public void OnFactionSelectedIndexChange( EComboBox sender )
			{
				// Only the two players are checked; if neither one's faction matches the scope,
				// the swatch is left unchanged.
				for( int i = 0; i < 2; i++ )
				{
					if( Factions[ Faction[ i ] ] != factionScope.Faction )
						continue;

					// A color index of -1 means no color, so the swatch is hidden.
					if( Settings.Color[ i ] == -1 )
					{
						colorControl.Visible = false;
						return;
					}

					// An index past the end of the palette leaves the previous back color in
					// place, and the swatch is still shown.
					try
					{
						colorControl.BackColor = (ColorValue)Colors[ Settings.Color[ i ] ][ 0 ];
					}
					catch( ArgumentOutOfRangeException )
					{
					}
					colorControl.Visible = true;
					return;
				}
			}
		}

		private sealed class AIDifficultyRestorer
		{
			public AIScope aiScope;
			public AIDifficultyType difficulty;
			public Entity.DestroyingDelegate destroyingHandler;

			public void OnEntityDestroying( Entity entity )
			{
				// The handler removes itself first, so the restore runs only once.
				entity.Destroying -= destroyingHandler;
				( (AI)aiScope.Intellect ).Difficulty = difficulty;
			}
		}

		private sealed class DifficultyCheckBoxHandler
		{
			public ChangeScope changeScope;
			public ComboScope comboScope;
			public object checkBox;
			public int index;

			public void OnCheckedChange( ECheckBox sender )
			{
				// Calling the combo's change handler directly refreshes the difficulty list
				// without waiting for a selection change.
				Settings.ShowVeryEasyHard[ index ] = sender.Checked;
				( (EComboBox.SelectedIndexChangeDelegate)changeScope.Handler )( (EComboBox)comboScope.Combo );
			}
		}
	}
}
