using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using Engine;
using Engine.MathEx;
using Engine.Renderer;
using Engine.MapSystem;
using Engine.UISystem;
using Engine.SoundSystem;
using GameCommon;
using GameEntities;

namespace GameSpecific
{
	public partial class OptionsWindow : DefaultMenuWindow
	{
		[GameCommon.Initializable]
		class Initializer
		{
			static Initializer()
			{
				Engine.EngineApp.Instance.Config.RegisterClassParameters( typeof( OptionsWindow ) );

				GameMap.Launched += new GameMap.LaunchedDelegate( OptionsWindow.pVQvRoxEw );

				//fall back to simpler shadows when shader model 3 is not available
				if( RenderSystem.Instance.HasShaderModel3() == false )
				{
					if( OptionsWindow.shadowTechnique != ShadowTechniques.None )
					{
						OptionsWindow.shadowTechnique = (ShadowTechniques)1;
						OptionsWindow.shadowTextureSize = (Map.ShadowTextureSizes)2;
					}
				}

				OptionsWindow.ControlScheme = OptionsWindow.ControlScheme;
			}
		}

		private partial class KeyButton : EButton
		{
			private static object capturingButton;
			private object currentBinding;
			private readonly object action;
			private readonly object value;
			private readonly Type owner;
			private readonly int bindingIndex;
			private static object bindingChange;

			public override bool CanFocus
			{
				get
				{
					return capturingButton != null;
				}
			}

			public GameEntities.Input.Event GetBinding()
			{
				return (GameEntities.Input.Event)currentBinding;
			}

			public static event BindingChangeDelegate BindingChange
			{
				[MethodImpl( MethodImplOptions.Synchronized )]
				add
				{
					bindingChange = (BindingChangeDelegate)CombineHandlers( bindingChange, value );
				}
				[MethodImpl( MethodImplOptions.Synchronized )]
				remove
				{
					bindingChange = (BindingChangeDelegate)RemoveHandler( bindingChange, value );
				}
			}
		}

		private class lQVnekbU0B4PVoMRb0Q
		{
			public readonly object irxb7XBkk;
			public readonly Type aaVJSsRwQ;
			public readonly object wdmfRae3m;
			public object iULRObjyy;
			public readonly uint pVQvRoxEw = uint.MaxValue;
			public readonly object OuxOy6S1b = new List<KeyButton>();

			public lQVnekbU0B4PVoMRb0Q( uint group, ReadOnlyCollection<uint> excludeGroups, Type owner, ReadOnlyCollection<string> methods )
			{
				pVQvRoxEw = group;
				irxb7XBkk = excludeGroups;
				aaVJSsRwQ = owner;
				wdmfRae3m = methods;
			}
		}

		private sealed class koO9UObdhOsXNiHONob
		{
			public object wdmfRae3m;
			public object iULRObjyy;

			public void pVQvRoxEw( EButton button )
			{
				( (OptionsWindow)wdmfRae3m ).DAwy9DDL3( null, null, true );
				( (OptionsWindow)wdmfRae3m ).wdmfRae3m( (dH9SOVJbGniS91Z3v9R)iULRObjyy );
			}
		}

		private sealed class GwPWp7b1BnVwLTX2vEa
		{
			public object GTWpPT1sJ;

			public void pVQvRoxEw( float delta )
			{
				EngineApp.Instance.Tick -= (EngineApp.TickDelegate)GTWpPT1sJ;

				//saved volumes are stored as "name:volume:name:volume..."
				string[] values = ( (string)OptionsWindow.volumes ).Split( new char[] { ':' } );
				for( int n = 0; n < values.Length; n += 2 )
				{
					foreach( SoundWorldExtended.ChannelGroupDescription description in SoundWorldExtended.ChannelGroups )
					{
						if( description.Name == values[ n ] )
						{
							description.ChannelGroup.Volume = float.Parse( values[ n + 1 ] );
							break;
						}
					}
				}
			}
		}

		private sealed class mnkvX3bgEes8pY4hZQi
		{
			public object pVQvRoxEw;
		}

		private sealed class OY5jxfbPtMyjko5acuy
		{
			public object PmyjsgqNS;
			public VerticalAlign iqSo0NQTJ;

			public void pVQvRoxEw( EControl control, GuiRenderer renderer )
			{
				EControl arrow = control.Controls[ iqSo0NQTJ.ToString() ];

				Vec2 center = control.GetScreenPosition() + 0.5f * control.GetScreenSize();
				float edgeY = iqSo0NQTJ == VerticalAlign.Top ? 0f : 1f;
				bool visible = control.GetScreenRectangle().IsContainsPoint( new Vec2( center.X, edgeY ) );
				arrow.Visible = visible;
				if( !visible )
					return;

				Rect arrowRectangle = AspectRatio.Correct( control.Controls[ iqSo0NQTJ.ToString() ].GetScreenRectangle(), true );
				if( !arrowRectangle.IsContainsPoint( EngineApp.Instance.MousePosition ) )
					return;

				//scroll the list while the mouse is over the arrow
				float direction = iqSo0NQTJ == VerticalAlign.Top ? 1f : -1f;
				Vec2 offset = ( 0.25f * direction * RendererWorld.Instance.FrameRenderTimeStep ) * Vec2.YAxis;
				control.Position = new EControl.ScaleValue( EControl.ScaleType.Screen, control.GetScreenPosition() + offset );

				EComboBox comboBox = (EComboBox)control.Parent;
				for( int n = 0; n < comboBox.Items.Count; n++ )
				{
					EControl item = control.Parent.Controls[ n + control.Parent.Controls.Count - comboBox.Items.Count ];
					item.Position = new EControl.ScaleValue( EControl.ScaleType.Screen, item.GetScreenPosition() + offset );
				}

				EngineApp.Instance.DoMouseMove();
			}
		}

		private sealed partial class C6vVbQbVMg3hsWh6psE
		{
			public void pVQvRoxEw( EButton button )
			{
				OptionsWindow owner = (OptionsWindow)rh;

				ButtonsRefresher refresher = new ButtonsRefresher();
				refresher.parent = this;

				if( GTWpPT1sJ != null )
					owner.ShowAnimation( refresher.DetachControl );

				OptionsWindow.controls = (string)ri;
				owner.DAwy9DDL3( null, null, true );

				refresher.refresh = refresher.RefreshButtons;
				refresher.refresh( owner.window.Controls[ "" ] );

				if( owner.Ws3bPw6UFA != null )
					( (dH9SOVJbGniS91Z3v9R)owner.Ws3bPw6UFA )();
			}

			public void irxb7XBkk()
			{
				( (EControl)GTWpPT1sJ ).SetShouldDetach();
			}

			private sealed class ButtonsRefresher
			{
				public C6vVbQbVMg3hsWh6psE parent;
				public EControl.DefaultEventDelegate refresh;

				public void DetachControl()
				{
					( (EControl)parent.GTWpPT1sJ ).SetShouldDetach();
				}

				public void RefreshButtons( EControl control )
				{
					KeyButton button = control as KeyButton;
					if( button != null )
						button.UpdateControls();

					foreach( EControl child in control.Controls )
						refresh( child );
				}
			}
		}
	}
}
