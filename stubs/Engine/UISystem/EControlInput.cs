// Engine stand-in: what Engine.UISystem controls know of the input: whether they are enabled, the
// focus (the one control that takes the typed characters), the mouse's place over them, the mouse
// button and mouse move events, and the part of the back texture they show.
using System;
using Engine.MathEx;

namespace Engine.UISystem
{
	public partial class EControl
	{
		public delegate void MouseButtonDelegate( EControl sender, EMouseButtons button );

		static EControl focusedControl;
		bool enable = true;
		Vec2 mouseMovement;
		Rect backTextureCoord = new Rect( 0, 0, 1, 1 );

		/// <summary>Raised when a mouse button goes down on the control.</summary>
		public event MouseButtonDelegate MouseDown;

		/// <summary>Raised when the mouse moves.</summary>
		public event DefaultEventDelegate MouseMove;

		public bool Enable
		{
			get { return enable; }
			set { enable = value; }
		}

		/// <summary>Whether the control takes the input from the game while it is shown.</summary>
		public virtual bool CanFocus
		{
			get { return false; }
		}

		public bool Focused
		{
			get { return focusedControl == this; }
		}

		public void Focus()
		{
			focusedControl = this;
		}

		public void Unfocus()
		{
			if( focusedControl == this )
				focusedControl = null;
		}

		/// <summary>The mouse in the control's own coordinates (0 to 1 over the control); in the app's
		/// relative mouse mode, the mouse's last movement (screen coordinates).</summary>
		public Vec2 MousePosition
		{
			get
			{
				if( EngineApp.Instance == null )
					return Vec2.Zero;
				if( EngineApp.Instance.MouseRelativeMode )
					return mouseMovement;
				Rect rect = GetScreenRectangle();
				return ( EngineApp.Instance.MousePosition - rect.LeftTop ) / ( rect.RightBottom - rect.LeftTop );
			}
		}

		/// <summary>The part of the back texture shown (texture coordinates, 0 to 1).</summary>
		public Rect BackTextureCoord
		{
			get { return backTextureCoord; }
			set { backTextureCoord = value; }
		}

		/// <summary>The control's left top corner in screen coordinates.</summary>
		public Vec2 GetScreenPosition()
		{
			return GetScreenRectangle().LeftTop;
		}

		protected virtual void OnMouseMove()
		{
		}

		/// <summary>Offers a mouse button going down or up at the point to the visible controls there, topmost
		/// first and children before their parent, until one takes it or covers the mouse.</summary>
		internal bool DoMouseButton( Vec2 point, EMouseButtons button, bool down )
		{
			for( int n = controls.Count - 1; n >= 0; n-- )
				if( n < controls.Count && controls[ n ].visible && controls[ n ].GetScreenRectangle().IsContainsPoint( point ) &&
					controls[ n ].DoMouseButton( point, button, down ) )
					return true;
			return ( down ? DoMouseDown( button ) : DoMouseUp( button ) ) || mouseCover;
		}

		/// <summary>The mouse moved (by the movement, in relative mode): the control, then its visible children.</summary>
		internal void DoMouseMove( Vec2 movement )
		{
			mouseMovement = movement;
			OnMouseMove();
			if( MouseMove != null )
				MouseMove( this );
			foreach( EControl child in controls.ToArray() )
				if( child.visible )
					child.DoMouseMove( movement );
		}
	}
}
