// Engine stand-in: Engine.UISystem controls. A control holds its state and its children, which are
// looked up by name or by an "A/B" path; the stand-in input (EngineApp) raises the key, text and
// mouse button events on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Engine.UISystem
{
	public enum EMouseButtons
	{
		Left,
		Right,
		Middle,
	}

	public class KeyEvent
	{
		EKeys key;

		public KeyEvent( EKeys key )
		{
			this.key = key;
		}

		public EKeys Key { get { return key; } }
	}

	public class KeyPressEvent
	{
		char keyChar;

		public KeyPressEvent( char keyChar )
		{
			this.keyChar = keyChar;
		}

		public char KeyChar { get { return keyChar; } }
	}

	public partial class EControl
	{
		string name = "";
		string text = "";
		bool visible = true;
		EControl parent;
		ControlCollection controls;

		public EControl()
		{
			controls = new ControlCollection( this );
		}

		public string Name
		{
			get { return name; }
			set { name = value ?? ""; }
		}

		public virtual string Text
		{
			get { return text; }
			set { text = value ?? ""; }
		}

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		public EControl Parent { get { return parent; } }

		public ControlCollection Controls { get { return controls; } }

		protected virtual void OnAttach()
		{
		}

		protected virtual void OnDetach()
		{
		}

		protected virtual void OnTick( float delta )
		{
		}

		internal void DoTick( float delta )
		{
			OnTick( delta );
			foreach( EControl child in controls.ToArray() )
				child.DoTick( delta );
		}

		protected virtual bool OnKeyDown( KeyEvent e )
		{
			return false;
		}

		protected virtual bool OnKeyPress( KeyPressEvent e )
		{
			return false;
		}

		protected virtual bool OnMouseDown( EMouseButtons button )
		{
			return false;
		}

		protected virtual bool OnMouseUp( EMouseButtons button )
		{
			return false;
		}

		/// <summary>Offers a key to the visible children, topmost first, then to this control.</summary>
		internal bool DoKeyDown( KeyEvent e )
		{
			for( int n = controls.Count - 1; n >= 0; n-- )
				if( n < controls.Count && controls[ n ].visible && controls[ n ].DoKeyDown( e ) )
					return true;
			return OnKeyDown( e );
		}

		internal bool DoKeyPress( KeyPressEvent e )
		{
			for( int n = controls.Count - 1; n >= 0; n-- )
				if( n < controls.Count && controls[ n ].visible && controls[ n ].DoKeyPress( e ) )
					return true;
			return OnKeyPress( e );
		}

		/// <summary>A click of the left button on this control: mouse down, then mouse up.</summary>
		internal void DoClick()
		{
			DoMouseDown( EMouseButtons.Left );
			DoMouseUp( EMouseButtons.Left );
		}

		/// <summary>A mouse button goes down on this control (none on a disabled control); whether the control took it.</summary>
		internal bool DoMouseDown( EMouseButtons button )
		{
			if( !IsEnabledInHierarchy() )
				return false;
			bool taken = OnMouseDown( button );
			if( MouseDown != null )
				MouseDown( this, button );
			return taken;
		}

		internal bool DoMouseUp( EMouseButtons button )
		{
			return IsEnabledInHierarchy() && OnMouseUp( button );
		}

		internal void DumpTree( StringBuilder builder, int indent )
		{
			builder.Append( new string( ' ', indent * 2 ) ).Append( name == "" ? "(unnamed)" : name )
				.Append( " [" ).Append( GetType().Name ).Append( ']' );
			if( text != "" )
				builder.Append( " \"" ).Append( text ).Append( '"' );
			if( !visible )
				builder.Append( " (hidden)" );
			AppendLayout( builder );
			builder.Append( '\n' );
			AppendDrawnTexts( builder, indent + 1 );
			foreach( EControl child in controls )
				child.DumpTree( builder, indent + 1 );
		}

		public partial class ControlCollection : IEnumerable<EControl>
		{
			EControl owner;
			List<EControl> list = new List<EControl>();

			internal ControlCollection( EControl owner )
			{
				this.owner = owner;
			}

			public int Count { get { return list.Count; } }

			public EControl this[ int index ] { get { return list[ index ]; } }

			/// <summary>The child of this name, or the descendant that an "A/B" path names; null when none.</summary>
			public EControl this[ string path ]
			{
				get
				{
					EControl control = owner;
					foreach( string part in path.Split( '/', '\\' ) )
					{
						control = control.controls.list.Find( c => c.name == part );
						if( control == null )
							return null;
					}
					return control;
				}
			}

			public void Add( EControl control )
			{
				if( control.parent != null )
					control.parent.controls.Remove( control );
				control.parent = owner;
				list.Add( control );
				control.OnAttach();
				owner.OnControlAttach( control );
			}

			public void Remove( EControl control )
			{
				if( !list.Remove( control ) )
					return;
				control.OnDetach();
				control.parent = null;
			}

			internal EControl[] ToArray()
			{
				return list.ToArray();
			}

			public IEnumerator<EControl> GetEnumerator()
			{
				return list.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return list.GetEnumerator();
			}
		}
	}

	/// <summary>The screen: the root of the controls shown.</summary>
	public class ScreenControlManager : EControl
	{
		static ScreenControlManager instance;

		public ScreenControlManager()
		{
			instance = this;
		}

		public static ScreenControlManager Instance { get { return instance; } }

		/// <summary>Plays a sound of the interface, a file of the data folder (none when it is missing).</summary>
		public void PlaySound( string fileName )
		{
			SoundSystem.SoundWorld.Instance.SoundPlay( SoundSystem.SoundWorld.Instance.SoundCreate( fileName, 0 ),
				EngineApp.Instance.DefaultSoundChannelGroup, 0.5f, false );
		}

		/// <summary>The control tree, one control a line.</summary>
		public string DumpScreen()
		{
			StringBuilder builder = new StringBuilder();
			DumpTree( builder, 0 );
			return builder.ToString();
		}
	}
}
