using System;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.UISystem;

namespace GameEntities
{
	/// <summary>
	/// A message on the screen with a headline and an OK button; the button calls the handler
	/// given and closes the box; it goes with the map it was made on. There is no GUI file for it:
	/// its controls are made here.
	/// </summary>
	public class MessageBoxWindow : EControl
	{
		[Flags]
		public enum Attribute
		{
			None = 0,
			OkButton = 1,
			Yes = 2,
			Modal = 8,
			Critical = 16,
			Info = 32,
			InfoMessage = 64,
			ShowInGame = 128,
		}

		public MessageBoxWindow( string text, string description, EButton.ClickDelegate clickHandler, HorizontalAlign horizontalAlign,
			VerticalAlign verticalAlign, Attribute attributes )
		{
			Name = "MessageBoxWindow";
			HorizontalAlign = horizontalAlign;
			VerticalAlign = verticalAlign;
			TextBoxWindow.AddText( this, "Description", description );
			TextBoxWindow.AddText( this, "Text", text );
			TextBoxWindow.LeaveWithMap( this );
			EButton button = new EButton();
			button.Name = "OK";
			button.Text = "OK";
			button.Click += delegate( EButton sender )
			{
				if( clickHandler != null )
					clickHandler( sender );
				SetShouldDetach();
			};
			Controls.Add( button );
		}
	}

	/// <summary>A text (Description) with a headline (Text) on the screen; minimized, only the
	/// headline stays. It goes with the map it was made on.</summary>
	public class TextBoxWindow : EControl
	{
		public TextBoxWindow( string description, string text, HorizontalAlign horizontalAlign, VerticalAlign verticalAlign )
		{
			Name = "TextBoxWindow";
			HorizontalAlign = horizontalAlign;
			VerticalAlign = verticalAlign;
			AddText( this, "Description", description );
			AddText( this, "Text", text );
			LeaveWithMap( this );
		}

		public void Minimize()
		{
			Controls[ "Description" ].Visible = false;
		}

		internal static void AddText( EControl window, string name, string text )
		{
			EControl control = new EControl();
			control.Name = name;
			control.Text = text;
			window.Controls.Add( control );
		}

		/// <summary>The window leaves the screen when the running map is destroyed.</summary>
		internal static void LeaveWithMap( EControl window )
		{
			if( Map.Instance != null )
				Map.Instance.Destroying += delegate( Entity map ) { window.SetShouldDetach(); };
		}
	}

	/// <summary>A text box that stays as it is shown.</summary>
	public class SimpleTextBoxWindow : TextBoxWindow
	{
		public SimpleTextBoxWindow( string description, string text, HorizontalAlign horizontalAlign, VerticalAlign verticalAlign )
			: base( description, text, horizontalAlign, verticalAlign )
		{
			Name = "SimpleTextBoxWindow";
		}
	}
}
