// Engine stand-in: Engine.UISystem.EEditBox, a control whose text the user types while it has the
// focus (a backspace takes the last character off); its text control shows the text.
namespace Engine.UISystem
{
	public class EEditBox : EControl
	{
		public delegate void PreKeyPressDelegate( KeyPressEvent e, ref bool suppress );

		ETextBox textControl;

		/// <summary>Raised for each character typed while the box has the focus; a handler may suppress it.</summary>
		public event PreKeyPressDelegate PreKeyPress;

		/// <summary>Raised when the text changes.</summary>
		public event DefaultEventDelegate TextChange;

		/// <summary>The control that shows the text: a child of the box.</summary>
		public ETextBox TextControl
		{
			get { return textControl; }
			set
			{
				if( textControl == value )
					return;
				if( textControl != null )
					Controls.Remove( textControl );
				textControl = value;
				if( textControl != null )
				{
					textControl.Text = Text;
					Controls.Add( textControl );
				}
			}
		}

		public override string Text
		{
			get { return base.Text; }
			set
			{
				if( base.Text == ( value ?? "" ) )
					return;
				base.Text = value;
				if( textControl != null )
					textControl.Text = base.Text;
				if( TextChange != null )
					TextChange( this );
			}
		}

		protected override StandardChildSlotItem[] OnGetStandardChildSlots()
		{
			return new StandardChildSlotItem[] { new StandardChildSlotItem( "TextControl", textControl ) };
		}

		protected override bool OnKeyPress( KeyPressEvent e )
		{
			if( !Focused )
				return base.OnKeyPress( e );
			bool suppress = false;
			if( PreKeyPress != null )
				PreKeyPress( e, ref suppress );
			if( !suppress )
			{
				if( e.KeyChar == '\b' )
				{
					if( Text.Length != 0 )
						Text = Text.Substring( 0, Text.Length - 1 );
				}
				else if( e.KeyChar >= ' ' )
					Text += e.KeyChar;
			}
			return true;
		}
	}
}
