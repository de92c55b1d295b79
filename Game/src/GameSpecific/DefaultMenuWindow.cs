using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;
using Engine.Utils;
using GameEntities;

namespace GameSpecific
{
	/// <summary>
	/// A window of the menus made from its GUI: a GUI file's path, or inline markup
	/// ("[Button(name: X, text: 'Y', position: 0, 0, size: 0, 0)]", "[/StackPanel]" closing a
	/// container). Its <see cref="window"/> slides in from the side that
	/// <see cref="AnimationAlignment"/> names, and slides out there (<see cref="ShowAnimation"/>)
	/// before the window goes; when it goes, the window it hands on to (<see cref="DetachWindow"/>,
	/// by default <see cref="DefaultDetachWindow"/>) is shown.
	/// </summary>
	public abstract class DefaultMenuWindow : MenuWindow
	{
		public delegate void ShowAnimationCallbackDelegate();

		const float animationLength = 0.25f;

		/// <summary>Set, the next window attached shows at once instead of sliding in.</summary>
		public static bool SkipAnimation;

		/// <summary>The random numbers of the menus (maps and results drawn for tournaments).</summary>
		public static readonly Random Random = new Random();

		protected EControl window;
		DefaultMenuWindow detachWindow;
		bool detachWindowSet;
		bool createBackgroundMap = true;
		float animationTime = animationLength;
		bool animatingOut;
		ShowAnimationCallbackDelegate animationCallback;

		protected abstract string GUI { get; }

		/// <summary>The window shown when this one goes, unless another was set.</summary>
		protected abstract DefaultMenuWindow DefaultDetachWindow { get; }

		protected virtual Pair<HorizontalAlign, VerticalAlign> AnimationAlignment
		{
			get { return new Pair<HorizontalAlign, VerticalAlign>( HorizontalAlign.Left, VerticalAlign.Center ); }
		}

		/// <summary>The window shown when this one goes; null shows none.</summary>
		protected DefaultMenuWindow DetachWindow
		{
			get { return detachWindowSet ? detachWindow : null; }
			set
			{
				detachWindow = value;
				detachWindowSet = true;
			}
		}

		/// <summary>Whether the window shows the menus' background map.</summary>
		protected bool CreateBackgroundMap
		{
			get { return createBackgroundMap; }
			set { createBackgroundMap = value; }
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			if( createBackgroundMap )
				CurrentMap.Attached();
		}

		/// <summary>Makes <see cref="window"/> from the GUI and shows it, sliding in.</summary>
		protected void OnDefaultAttach()
		{
			window = GUI.StartsWith( "[" ) ? CreateFromMarkup( GUI ) : ControlDeclarationManager.Instance.CreateControl( GUI );
			Controls.Add( window );
			animatingOut = false;
			animationTime = SkipAnimation ? animationLength : 0;
			SkipAnimation = false;
			UpdateAnimation();
		}

		protected override void OnDetach()
		{
			DefaultMenuWindow next = detachWindowSet ? detachWindow : DefaultDetachWindow;
			base.OnDetach();
			if( next != null )
				ScreenControlManager.Instance.Controls.Add( next );
		}

		/// <summary>Slides the window out, then calls back.</summary>
		protected void ShowAnimation( ShowAnimationCallbackDelegate callback )
		{
			animatingOut = true;
			animationTime = 0;
			animationCallback = callback;
			Disabled = true;
		}

		/// <summary>Escape: the window slides out and goes, showing the window it hands on to.</summary>
		public override bool Exit( string value )
		{
			ShowAnimation( SetShouldDetach );
			return true;
		}

		protected override void OnTick( float delta )
		{
			base.OnTick( delta );
			if( animationTime >= animationLength )
				return;
			animationTime = Math.Min( animationTime + delta, animationLength );
			UpdateAnimation();
			if( animatingOut && animationTime >= animationLength )
			{
				Disabled = false;
				ShowAnimationCallbackDelegate callback = animationCallback;
				animationCallback = null;
				callback();
			}
		}

		/// <summary>Places the window between its place (0) and off the screen on its side (1).</summary>
		void UpdateAnimation()
		{
			if( window == null )
				return;
			float progress = animationTime / animationLength;
			float away = animatingOut ? progress : 1 - progress;
			Pair<HorizontalAlign, VerticalAlign> side = AnimationAlignment;
			Vec2 direction = new Vec2( (int)side.First - 1, (int)side.Second - 1 );
			window.Position = new ScaleValue( ScaleType.Parent, direction * away );
		}

		static EControl CreateFromMarkup( string markup )
		{
			EControl root = new EControl();
			EControl parent = root;
			foreach( Match tag in Regex.Matches( markup, @"\[(/?)(\w+)(?:\((.*?)\))?\]\s*(?=\[|$)", RegexOptions.Singleline ) )
			{
				string type = tag.Groups[ 2 ].Value;
				if( tag.Groups[ 1 ].Value == "/" )
				{
					parent = parent.Parent ?? root;
					continue;
				}
				EControl control = type == "Button" ? new EButton() : new EControl();
				foreach( Match attribute in Regex.Matches( tag.Groups[ 3 ].Value, @"(\w+):\s*('[^']*'|.*?)\s*(?=,\s*\w+:|$)", RegexOptions.Singleline ) )
					SetMarkupAttribute( control, attribute.Groups[ 1 ].Value, attribute.Groups[ 2 ].Value.Trim( '\'' ) );
				parent.Controls.Add( control );
				// A container is closed later on: more closing tags of its type follow than opening ones.
				string rest = markup.Substring( tag.Index + tag.Length );
				if( Regex.Matches( rest, @"\[/" + type + @"\]" ).Count > Regex.Matches( rest, @"\[" + type + @"\(" ).Count )
					parent = control;
			}
			return root.Controls.Count == 1 ? Detached( root.Controls[ 0 ] ) : root;
		}

		static EControl Detached( EControl control )
		{
			control.Parent.Controls.Remove( control );
			return control;
		}

		static void SetMarkupAttribute( EControl control, string name, string value )
		{
			string[] numbers = value.Split( new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries );
			switch( name )
			{
			case "name":
				control.Name = value;
				break;
			case "text":
				control.Text = value;
				break;
			case "image":
				control.BackTexture = TextureManager.Instance.Load( value );
				break;
			case "position":
			case "size":
				Vec2 vector = new Vec2( float.Parse( numbers[ 0 ], CultureInfo.InvariantCulture ), float.Parse( numbers[ 1 ], CultureInfo.InvariantCulture ) );
				// Pixels of a 1024x768 screen; a size of 0 leaves the control as large as its parent.
				if( name == "position" )
					control.Position = new ScaleValue( ScaleType.ScaleByResolution, vector );
				else if( vector != Vec2.Zero )
					control.Size = new ScaleValue( ScaleType.ScaleByResolution, vector );
				break;
			}
		}

		/// <summary>A message box of the menus, in the middle of the screen: a caption, a text and
		/// Yes/No buttons (one OK button without a Yes text); Yes calls the handler. Either button
		/// closes it.</summary>
		public class AnimatedMessageBoxWindow : GeneralWindow
		{
			public AnimatedMessageBoxWindow( string text, string caption, EButton.ClickDelegate clickHandler, MessageBoxWindow.Attribute attributes,
				string yesText, string noText )
			{
				Name = "AnimatedMessageBoxWindow";
				HorizontalAlign = HorizontalAlign.Center;
				VerticalAlign = VerticalAlign.Center;
				Size = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 400, 200 ) );
				AddText( "Caption", caption );
				AddText( "Text", text );
				AddButton( "Yes", string.IsNullOrEmpty( yesText ) ? "OK" : yesText, clickHandler );
				if( !string.IsNullOrEmpty( yesText ) )
					AddButton( "No", noText, null );
			}

			void AddText( string name, string text )
			{
				EControl control = new EControl();
				control.Name = name;
				control.Text = text;
				Controls.Add( control );
			}

			void AddButton( string name, string text, EButton.ClickDelegate clickHandler )
			{
				EButton button = new EButton();
				button.Name = name;
				button.Text = text;
				button.Click += delegate( EButton sender )
				{
					if( clickHandler != null )
						clickHandler( sender );
					SetShouldDetach();
				};
				Controls.Add( button );
			}
		}

		/// <summary>A message box of the menus with one button of the text given; the button calls
		/// the handler and closes it.</summary>
		public class InfoMessageBoxWindow : AnimatedMessageBoxWindow
		{
			public InfoMessageBoxWindow( string text, string buttonText, EButton.ClickDelegate clickHandler, MessageBoxWindow.Attribute attributes )
				: base( text, "", clickHandler, attributes, null, null )
			{
				Name = "InfoMessageBoxWindow";
				Controls[ "Yes" ].Text = buttonText;
			}
		}
	}
}
