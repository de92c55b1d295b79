/*
 * Startup code and helper types of the options window. Initializer's static constructor registers
 * the window's config parameters, hooks map launch, lowers shadow settings without shader model 3,
 * and re-runs the ControlScheme setter. KeyButton holds the static capture state and
 * binding-change event that all key buttons share. The small sealed classes carry state for
 * delegates: applying a scheme and continuing, restoring channel volumes once on the next tick,
 * scrolling a combo box list, and loading a scheme and then refreshing every key button.
 */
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
				// Registration comes before the shadow check below, which reads the option fields.
				Engine.EngineApp.Instance.Config.RegisterClassParameters( typeof( OptionsWindow ) );

				GameMap.Launched += new GameMap.LaunchedDelegate( OptionsWindow.OnMapLaunched );

				//fall back to simpler shadows when shader model 3 is not available
				if( RenderSystem.Instance.HasShaderModel3() == false )
				{
					// Only downgrades shadows that are turned on; None stays None. The texture
					// size is forced to 1024 together with the Simple technique.
					if( OptionsWindow.shadowTechnique != ShadowTechniques.None )
					{
						OptionsWindow.shadowTechnique = ShadowTechniques.Simple;
						OptionsWindow.shadowTextureSize = Map.ShadowTextureSizes.Size1024;
					}
				}

				// Assigning the property to itself runs its setter once at startup with the stored
				// value.
				OptionsWindow.ControlScheme = OptionsWindow.ControlScheme;
			}
		}

		private partial class KeyButton : EButton
		{
			/// <summary>
			/// Shared by all KeyButtons, so at most one button captures input at a time.
			/// </summary>
			private static object capturingButton;
			private object currentBinding;
			private readonly object action;
			private readonly object value;
			private readonly Type owner;
			private readonly int bindingIndex;
			/// <summary>
			/// One static delegate notified by every KeyButton. Because the accessors are
			/// Synchronized and static, add and remove lock on the type.
			/// </summary>
			private static object bindingChange;

			/// <summary>
			/// Any key button can take focus only while some button is capturing.
			/// </summary>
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

		private class ActionGroup
		{
			public readonly object ExcludeGroups;
			public readonly Type Owner;
			public readonly object Actions;
			public object iULRObjyy;
			/// <summary>
			/// The default is always overwritten by the constructor.
			/// </summary>
			public readonly uint Group = uint.MaxValue;
			public readonly object Buttons = new List<KeyButton>();

			public ActionGroup( uint group, ReadOnlyCollection<uint> excludeGroups, Type owner, ReadOnlyCollection<string> methods )
			{
				Group = group;
				ExcludeGroups = excludeGroups;
				Owner = owner;
				Actions = methods;
			}
		}

		/// <summary>
		/// Applies the control scheme first, then runs UpdateControlSchemeThen with the stored next
		/// callback.
		/// </summary>
		private sealed class ApplySchemeHandler
		{
			public object owner;
			public object next;

			public void OnClick( EButton button )
			{
				( (OptionsWindow)owner ).UpdateControlScheme( null, null, true );
				( (OptionsWindow)owner ).UpdateControlSchemeThen( (CallbackDelegate)next );
			}
		}

		/// <summary>
		/// Unsubscribes itself before doing any work, so it runs on exactly one tick. The saved
		/// text alternates channel group name and volume; for example "A:0.5:B:1" sets A to 0.5 and
		/// B to 1. Names that match no channel group are ignored.
		/// </summary>
		private sealed class VolumesSetter
		{
			public object tickHandler;

			public void OnTick( float delta )
			{
				EngineApp.Instance.Tick -= (EngineApp.TickDelegate)tickHandler;

				//saved volumes are stored as "name:volume:name:volume..."
				string[] values = OptionsWindow.volumes.Split( new char[] { ':' } );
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

		private sealed class MouseButtonsPage
		{
			public object actionGroups;
		}

		/// <summary>
		/// The arrow is the child control named after align. It is shown only while the control's
		/// rectangle covers the screen's top edge (y 0) or bottom edge (y 1) at the control's
		/// centre x, meaning the list reaches past that edge.
		/// </summary>
		private sealed class ScrollArrow
		{
			public object PmyjsgqNS;
			public VerticalAlign align;

			public void OnRenderUI( EControl control, GuiRenderer renderer )
			{
				EControl arrow = control.Controls[ align.ToString() ];

				Vec2 center = control.GetScreenPosition() + 0.5f * control.GetScreenSize();
				float edgeY = align == VerticalAlign.Top ? 0f : 1f;
				bool visible = control.GetScreenRectangle().IsContainsPoint( new Vec2( center.X, edgeY ) );
				arrow.Visible = visible;
				if( !visible )
					return;

				Rect arrowRectangle = AspectRatio.Correct( control.Controls[ align.ToString() ].GetScreenRectangle(), true );
				// Scrolls only while the mouse is inside the aspect-corrected arrow rectangle.
				if( !arrowRectangle.IsContainsPoint( EngineApp.Instance.MousePosition ) )
					return;

				//scroll the list while the mouse is over the arrow
				float direction = align == VerticalAlign.Top ? 1f : -1f;
				// Speed is 0.25 screen units per second of frame time; a 0.016 s frame moves the
				// list 0.004. The top arrow moves it down (+Y) and the bottom arrow moves it up.
				Vec2 offset = ( 0.25f * direction * RendererWorld.Instance.FrameRenderTimeStep ) * Vec2.YAxis;
				control.Position = new EControl.ScaleValue( EControl.ScaleType.Screen, control.GetScreenPosition() + offset );

				EComboBox comboBox = (EComboBox)control.Parent;
				for( int n = 0; n < comboBox.Items.Count; n++ )
				{
					// The combo box's item controls are taken to be the last Items.Count children
					// of its parent, and they move with the list.
					EControl item = control.Parent.Controls[ n + control.Parent.Controls.Count - comboBox.Items.Count ];
					item.Position = new EControl.ScaleValue( EControl.ScaleType.Screen, item.GetScreenPosition() + offset );
				}

				// Re-sends mouse movement so hover state follows the moved items.
				EngineApp.Instance.DoMouseMove();
			}
		}

		private sealed partial class SchemeLoader
		{
			/// <summary>
			/// When opened from a browser, plays the options animation and detaches the browser
			/// when it finishes. Stores the scheme in the static controls field and applies it.
			/// Then walks the control tree recursively, refreshing every KeyButton, and finally
			/// raises schemeLoaded.
			/// </summary>
			public void Load( EButton button )
			{
				OptionsWindow owner = (OptionsWindow)optionsWindow;

				ButtonsRefresher refresher = new ButtonsRefresher();
				refresher.parent = this;

				if( browser != null )
					owner.ShowAnimation( refresher.DetachControl );

				OptionsWindow.controls = (string)scheme;
				owner.UpdateControlScheme( null, null, true );

				// The delegate is stored in refresh so that RefreshButtons can call itself through
				// the field for each child.
				refresher.refresh = refresher.RefreshButtons;
				refresher.refresh( owner.window.Controls[ "" ] );

				if( owner.schemeLoaded != null )
					owner.schemeLoaded();
			}

			public void DetachBrowser()
			{
				( (EControl)browser ).SetShouldDetach();
			}

			private sealed class ButtonsRefresher
			{
				public SchemeLoader parent;
				public EControl.DefaultEventDelegate refresh;

				public void DetachControl()
				{
					( (EControl)parent.browser ).SetShouldDetach();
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
