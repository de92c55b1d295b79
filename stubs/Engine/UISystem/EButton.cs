// Engine stand-in: Engine.UISystem.EButton, a control that raises Click when the left mouse button
// goes down and up on it (the stand-in input's "click <path>").
namespace Engine.UISystem
{
	public class EButton : EControl
	{
		public delegate void ClickDelegate( EButton sender );

		bool pushed;

		public event ClickDelegate Click;

		protected override bool OnMouseDown( EMouseButtons button )
		{
			if( button != EMouseButtons.Left )
				return base.OnMouseDown( button );
			pushed = true;
			return true;
		}

		protected override bool OnMouseUp( EMouseButtons button )
		{
			if( button != EMouseButtons.Left || !pushed )
				return base.OnMouseUp( button );
			pushed = false;
			if( Click != null )
				Click( this );
			return true;
		}
	}
}
