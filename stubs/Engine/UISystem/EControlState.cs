// Engine stand-in: more state of Engine.UISystem controls: enabled (a disabled control, or one in a
// disabled parent, takes no clicks), the back and multiplied colours, the mouse cover, the focus,
// the screen position, and the MouseDown event.
using Engine.MathEx;

namespace Engine.UISystem
{
	public partial class EControl
	{
		public delegate void MouseButtonDelegate( EControl sender, EMouseButtons button );

		static EControl focused;

		bool enable = true;
		ColorValue backColor;
		ColorValue colorMultiplier = new ColorValue( 1, 1, 1 );
		bool mouseCover;

		public event MouseButtonDelegate MouseDown;

		public bool Enable
		{
			get { return enable; }
			set { enable = value; }
		}

		/// <summary>Whether the control and each of its parents are enabled.</summary>
		public bool IsEnabledInHierarchy()
		{
			return enable && ( parent == null || parent.IsEnabledInHierarchy() );
		}

		public ColorValue BackColor
		{
			get { return backColor; }
			set { backColor = value; }
		}

		public ColorValue ColorMultiplier
		{
			get { return colorMultiplier; }
			set { colorMultiplier = value; }
		}

		/// <summary>A control that covers the mouse keeps the controls under it from the mouse.</summary>
		public bool MouseCover
		{
			get { return mouseCover; }
			set { mouseCover = value; }
		}

		public bool Focused
		{
			get { return focused == this; }
		}

		public void Focus()
		{
			focused = this;
		}

		/// <summary>The left top corner of the control in screen coordinates.</summary>
		public Vec2 GetScreenPosition()
		{
			return GetScreenRectangle().LeftTop;
		}

		internal void RaiseMouseDown( EMouseButtons button )
		{
			if( MouseDown != null )
				MouseDown( this, button );
		}
	}
}
