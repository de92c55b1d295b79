using System;
using System.Collections.ObjectModel;
using Engine.UISystem;

namespace GameSpecific
{
	/// <summary>
	/// The advanced skirmish: the skirmish window shown with its own GUI and launched with its own
	/// script, and the code of its settings.
	/// </summary>
	public static partial class SkirmishExtendedWindow
	{
		/// <summary>The GUI and the script assembly of the advanced skirmish; none is shipped.</summary>
		public static string GUI;
		public static string Script;

		/// <summary>The code of the advanced skirmish's settings, copied from a replay.</summary>
		public static string Code;

		/// <summary>Opens the advanced skirmish with the button (when there is one); returns its GUI
		/// and its script.</summary>
		public static ReadOnlyCollection<string> BindToButton( EControl control, EButton.ClickDelegate click )
		{
			EButton button = control as EButton;
			if( button != null )
				button.Click += click;
			return Array.AsReadOnly( new string[] { GUI, Script } );
		}

		/// <summary>The button copies the code that its parent shows.</summary>
		public static void BindCopyToButton( EControl control )
		{
			EButton button = control as EButton;
			if( button != null )
				button.Click += delegate( EButton sender ) { Code = sender.Parent.Text; };
		}
	}
}
