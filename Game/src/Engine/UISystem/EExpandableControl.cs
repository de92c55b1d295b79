/*
 * Builds a control whose four optional children (Left, Right, Top, Bottom) are stretched so that
 * each reaches the matching edge of the aspect-corrected screen. Attaching, attaching a child or
 * resizing schedules a one-shot handler on ScreenControlManager's RenderUI event. On the next
 * render, that handler measures each child's distance to the screen edge in the child's own size
 * units and resizes the child along one axis.
 */
using System;
using System.ComponentModel;
using Engine.Renderer;
using Engine.MathEx;

namespace Engine.UISystem
{
	[BaseTemplate]
	public class EExpandableControl : EControl
	{
		[EControl.Serialize]
		[Browsable( false )]
		public EControl Left
		{
			get { return left; }
			// Assigning the current child again does nothing; otherwise the old child is marked
			// for detaching before the new one is added to Controls, and null just clears the
			// slot. Right, Top and Bottom follow the same pattern.
			set
			{
				if( left == value )
					return;
				if( left != null )
					left.SetShouldDetach();
				left = value;
				if( left != null )
					Controls.Add( left );
			}
		}
		EControl left;

		[EControl.Serialize]
		[Browsable( false )]
		public EControl Right
		{
			get { return right; }
			set
			{
				if( right == value )
					return;
				if( right != null )
					right.SetShouldDetach();
				right = value;
				if( right != null )
					Controls.Add( right );
			}
		}
		EControl right;

		[EControl.Serialize]
		[Browsable( false )]
		public EControl Top
		{
			get { return top; }
			set
			{
				if( top == value )
					return;
				if( top != null )
					top.SetShouldDetach();
				top = value;
				if( top != null )
					Controls.Add( top );
			}
		}
		EControl top;

		[EControl.Serialize]
		[Browsable( false )]
		public EControl Bottom
		{
			get { return bottom; }
			set
			{
				if( bottom == value )
					return;
				if( bottom != null )
					bottom.SetShouldDetach();
				bottom = value;
				if( bottom != null )
					Controls.Add( bottom );
			}
		}
		EControl bottom;

		protected override StandardChildSlotItem[] OnGetStandardChildSlots()
		{
			// Slots are listed alphabetically by name, not in the order the layout pass handles
			// them.
			StandardChildSlotItem[] items = new StandardChildSlotItem[ 4 ];
			items[ 0 ] = new StandardChildSlotItem( "Bottom", Bottom );
			items[ 1 ] = new StandardChildSlotItem( "Left", Left );
			items[ 2 ] = new StandardChildSlotItem( "Right", Right );
			items[ 3 ] = new StandardChildSlotItem( "Top", Top );
			return items;
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			// Layout is recalculated after attaching, after a child is attached, and after a
			// resize, so every change to this control re-queues the handler.
			UpdateChildControls();
		}

		protected override void OnControlAttach( EControl control )
		{
			base.OnControlAttach( control );
			UpdateChildControls();
		}

		protected override void OnResize()
		{
			base.OnResize();
			UpdateChildControls();
		}

		void UpdateChildControls()
		{
			//recalculate positions on the next frame
			RenderUIDelegate handler = null;
			handler = delegate( EControl sender, GuiRenderer renderer )
			{
				// The handler removes itself first so it runs only once. Each call to
				// UpdateChildControls adds its own handler, so several calls before a frame queue
				// several passes.
				ScreenControlManager.Instance.RenderUI -= handler;

				Rect aspectRect = AspectRatio.Correct( new Rect( 0, 0, 1, 1 ), false );

				Converter<EControl, Rect> calcRect = delegate( EControl control )
				{
					Rect ret = control.GetScreenRectangle();

					Vec2 mySize = control.GetScreenSize();

					// The first corner is the distance from the child's top-left to the screen's
					// bottom-right, and the second is the distance from the screen's top-left to
					// the child's bottom-right. Both are scaled by Size / screen size into the
					// units of control.Size.
					ret = new Rect(
						control.Size.Value * ( ( aspectRect.RightBottom - ret.LeftTop ) / mySize ),
						control.Size.Value * ( ( ret.RightBottom - aspectRect.LeftTop ) / mySize ) );

					if( control.BackTexture != null )
					{
						if( control.BackTextureTile )
						{
							Vec2i textureSize = control.BackTexture.Size;
							Vec2 tileSize = control.GetLocalOffsetByValue(
								new ScaleValue( ScaleType.Pixel, new Vec2( textureSize.X, textureSize.Y ) ) );

							for( int n = 0; n < 4; n++ )
							{
								// Even indices use the X component and odd indices the Y
								// component. Each extent is rounded up to whole tiles and forced
								// to an odd count: 3.2 tiles becomes 4 and then 5, and 2.5 tiles
								// becomes 3.
								int tileCount = (int)Math.Ceiling( ret[ n ] / ( tileSize[ n % 2 ] * ( control.Size.Value )[ n % 2 ] ) );
								if( tileCount % 2 == 0 )
									tileCount++;

								ret[ n ] = tileCount * tileSize[ n % 2 ] * ( control.Size.Value )[ n % 2 ];
							}
						}
					}

					return ret;
				};

				if( bottom != null )
				{
					Rect rectBottom = calcRect( bottom );
					// A negative distance means the edge lies beyond the screen, so the child is
					// left alone. The size changes only when the new value differs from the
					// current one. Fixing the alignment to Top keeps the child's top edge where it
					// is while its height grows down.
					if( rectBottom.Top >= 0 && bottom.Size.Value.Y != rectBottom.Top )
					{
						bottom.SizeByBackTexture = false;
						bottom.VerticalAlign = VerticalAlign.Top;
						bottom.Size = new ScaleValue( bottom.Size.Type, new Vec2( bottom.Size.Value.X, rectBottom.Top ) );
					}
				}
				if( left != null )
				{
					Rect rectLeft = calcRect( left );
					if( rectLeft.Right >= 0 && left.Size.Value.X != rectLeft.Right )
					{
						left.SizeByBackTexture = false;
						left.HorizontalAlign = HorizontalAlign.Right;
						left.Size = new ScaleValue( left.Size.Type, new Vec2( rectLeft.Right, left.Size.Value.Y ) );
					}
				}
				if( right != null )
				{
					Rect rectRight = calcRect( right );
					if( rectRight.Left >= 0 && right.Size.Value.X != rectRight.Left )
					{
						right.SizeByBackTexture = false;
						right.HorizontalAlign = HorizontalAlign.Left;
						right.Size = new ScaleValue( right.Size.Type, new Vec2( rectRight.Left, right.Size.Value.Y ) );
					}
				}
				if( top != null )
				{
					Rect rectTop = calcRect( top );
					if( rectTop.Bottom >= 0 && top.Size.Value.Y != rectTop.Bottom )
					{
						top.SizeByBackTexture = false;
						top.VerticalAlign = VerticalAlign.Bottom;
						top.Size = new ScaleValue( top.Size.Type, new Vec2( top.Size.Value.X, rectTop.Bottom ) );
					}
				}
			};
			ScreenControlManager.Instance.RenderUI += handler;
		}
	}
}
