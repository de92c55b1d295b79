// Engine stand-in: more state of Engine.UISystem controls: enabled in the hierarchy (a disabled
// control, or one in a disabled parent, takes no clicks), the back and multiplied colours, the mouse cover.
using Engine.MathEx;

namespace Engine.UISystem
{
	public partial class EControl
	{
		ColorValue backColor;
		ColorValue colorMultiplier = new ColorValue( 1, 1, 1 );
		bool mouseCover;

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
	}
}
