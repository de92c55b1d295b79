// Engine stand-in: the layout of Engine.UISystem controls and the UI pass of each frame. A control's
// position and size are scale values: a fraction of the parent's size, of the screen, pixels, or
// pixels of a 1024x768 screen scaled to the screen's resolution. Its alignment names the side of
// the parent that its position counts from. Screen coordinates run from 0 to 1 across the screen.
// Each frame the main loop renders the UI (the RenderUI handlers run; nothing is drawn), then
// detaches the controls marked to be detached. Also here: the back texture, the standard child
// slots (children kept under a property) and cloning.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using Engine.MathEx;
using Engine.Renderer;

namespace Engine.UISystem
{
	public partial class EControl
	{
		public delegate void DefaultEventDelegate( EControl sender );
		public delegate void RenderUIDelegate( EControl sender, GuiRenderer renderer );

		public enum ScaleType
		{
			Parent,
			Screen,
			Pixel,
			ScaleByResolution,
		}

		public struct ScaleValue
		{
			ScaleType type;
			Vec2 value;

			public ScaleValue( ScaleType type, Vec2 value )
			{
				this.type = type;
				this.value = value;
			}

			public ScaleType Type { get { return type; } }

			public Vec2 Value { get { return value; } }
		}

		/// <summary>Marks a property that a control's declaration holds, and that a clone copies.</summary>
		[AttributeUsage( AttributeTargets.Property )]
		public class SerializeAttribute : Attribute
		{
		}

		/// <summary>A child that its control keeps under the property of this name.</summary>
		public class StandardChildSlotItem
		{
			string name;
			EControl control;

			public StandardChildSlotItem( string name, EControl control )
			{
				this.name = name;
				this.control = control;
			}

			public string Name { get { return name; } }

			public EControl Control { get { return control; } }
		}

		static readonly Vec2 baseResolution = new Vec2( 1024, 768 );

		ScaleValue position = new ScaleValue( ScaleType.Parent, Vec2.Zero );
		ScaleValue size = new ScaleValue( ScaleType.Parent, new Vec2( 1, 1 ) );
		HorizontalAlign horizontalAlign;
		VerticalAlign verticalAlign;
		Texture backTexture;
		bool backTextureTile;
		bool sizeByBackTexture;
		bool topMost;
		bool shouldDetach;

		public event RenderUIDelegate RenderUI;

		public ScaleValue Position
		{
			get { return position; }
			set { position = value; }
		}

		/// <summary>Setting another size resizes the control and its children. While SizeByBackTexture
		/// is set, the size is the back texture's, in pixels.</summary>
		public ScaleValue Size
		{
			get
			{
				if( sizeByBackTexture && backTexture != null )
					return new ScaleValue( ScaleType.Pixel, new Vec2( backTexture.Size.X, backTexture.Size.Y ) );
				return size;
			}
			set
			{
				if( size.Type == value.Type && size.Value == value.Value )
					return;
				size = value;
				DoResize();
			}
		}

		public HorizontalAlign HorizontalAlign
		{
			get { return horizontalAlign; }
			set { horizontalAlign = value; }
		}

		public VerticalAlign VerticalAlign
		{
			get { return verticalAlign; }
			set { verticalAlign = value; }
		}

		public Texture BackTexture
		{
			get { return backTexture; }
			set { backTexture = value; }
		}

		public bool BackTextureTile
		{
			get { return backTextureTile; }
			set { backTextureTile = value; }
		}

		/// <summary>While set, the control is as large as its back texture in pixels; cleared, it keeps that size.</summary>
		public bool SizeByBackTexture
		{
			get { return sizeByBackTexture; }
			set
			{
				if( sizeByBackTexture == value )
					return;
				if( !value )
					size = Size;
				sizeByBackTexture = value;
				DoResize();
			}
		}

		/// <summary>A top-most control is rendered after its other siblings.</summary>
		public bool TopMost
		{
			get { return topMost; }
			set { topMost = value; }
		}

		protected virtual void OnResize()
		{
		}

		protected virtual void OnControlAttach( EControl control )
		{
		}

		protected virtual StandardChildSlotItem[] OnGetStandardChildSlots()
		{
			return new StandardChildSlotItem[ 0 ];
		}

		protected virtual void OnRenderUI( GuiRenderer renderer )
		{
			if( RenderUI != null )
				RenderUI( this, renderer );
		}

		/// <summary>Marks the control to be detached from its parent at the end of the frame.</summary>
		public void SetShouldDetach()
		{
			shouldDetach = true;
		}

		internal void DoResize()
		{
			OnResize();
			foreach( EControl child in controls.ToArray() )
				child.DoResize();
		}

		static Vec2 ScreenPixelSize
		{
			get { return EngineApp.Instance != null ? EngineApp.Instance.ScreenGuiRenderer.screenPixelSize : baseResolution; }
		}

		Vec2 ParentScreenSize
		{
			get { return parent != null ? parent.GetScreenSize() : new Vec2( 1, 1 ); }
		}

		Vec2 ToScreen( ScaleType type, Vec2 value )
		{
			switch( type )
			{
			case ScaleType.Parent:
				return value * ParentScreenSize;
			case ScaleType.Pixel:
				return value / ScreenPixelSize;
			case ScaleType.ScaleByResolution:
				return value / baseResolution;
			}
			return value;
		}

		Vec2 FromScreen( ScaleType type, Vec2 value )
		{
			switch( type )
			{
			case ScaleType.Parent:
				return value / ParentScreenSize;
			case ScaleType.Pixel:
				return value * ScreenPixelSize;
			case ScaleType.ScaleByResolution:
				return value * baseResolution;
			}
			return value;
		}

		/// <summary>The control's size in screen coordinates.</summary>
		public Vec2 GetScreenSize()
		{
			ScaleValue mySize = Size;
			return ToScreen( mySize.Type, mySize.Value );
		}

		/// <summary>The control's rectangle in screen coordinates: aligned in its parent's, then moved by its position.</summary>
		public Rect GetScreenRectangle()
		{
			Rect parentRect = parent != null ? parent.GetScreenRectangle() : new Rect( 0, 0, 1, 1 );
			Vec2 mySize = GetScreenSize();
			Vec2 offset = ToScreen( position.Type, position.Value );
			float left = Align( parentRect.Left, parentRect.Right, mySize.X, (int)horizontalAlign ) + offset.X;
			float top = Align( parentRect.Top, parentRect.Bottom, mySize.Y, (int)verticalAlign ) + offset.Y;
			return new Rect( left, top, left + mySize.X, top + mySize.Y );
		}

		// align: 0 at the start, 1 centred, 2 at the end.
		static float Align( float start, float end, float length, int align )
		{
			return align == 0 ? start : align == 1 ? ( start + end - length ) / 2 : end - length;
		}

		/// <summary>A value converted to an offset in the control's own coordinates (1 is the control's size).</summary>
		public Vec2 GetLocalOffsetByValue( ScaleValue value )
		{
			return ToScreen( value.Type, value.Value ) / GetScreenSize();
		}

		/// <summary>An offset in the control's own coordinates converted to a value of the scale type.</summary>
		public Vec2 GetOffsetByTypeFromLocal( ScaleType type, Vec2 offset )
		{
			return FromScreen( type, offset * GetScreenSize() );
		}

		/// <summary>A new control of the same class with the same settings and clones of the children;
		/// a child in a standard slot goes into the clone's slot of that name.</summary>
		public virtual object Clone()
		{
			EControl clone = (EControl)Activator.CreateInstance( GetType() );
			clone.name = name;
			clone.text = text;
			clone.visible = visible;
			clone.position = position;
			clone.size = size;
			clone.horizontalAlign = horizontalAlign;
			clone.verticalAlign = verticalAlign;
			clone.backTexture = backTexture;
			clone.backTextureTile = backTextureTile;
			clone.sizeByBackTexture = sizeByBackTexture;
			clone.topMost = topMost;
			foreach( PropertyInfo property in GetType().GetProperties() )
			{
				if( property.IsDefined( typeof( SerializeAttribute ), true ) && property.CanWrite &&
					!typeof( EControl ).IsAssignableFrom( property.PropertyType ) )
					property.SetValue( clone, property.GetValue( this, null ), null );
			}
			StandardChildSlotItem[] slots = OnGetStandardChildSlots();
			foreach( EControl child in controls )
			{
				StandardChildSlotItem slot = Array.Find( slots, s => s.Control == child );
				EControl childClone = (EControl)child.Clone();
				if( slot != null )
					GetType().GetProperty( slot.Name ).SetValue( clone, childClone, null );
				else
					clone.controls.Add( childClone );
			}
			return clone;
		}

		/// <summary>Renders the control, then its visible children, the top-most ones last.</summary>
		internal void DoRenderUI( GuiRenderer renderer )
		{
			renderer.drawingControl = this;
			OnRenderUI( renderer );
			EControl[] children = controls.ToArray();
			foreach( bool topMostPass in new bool[] { false, true } )
			{
				foreach( EControl child in children )
					if( child.visible && child.topMost == topMostPass && child.parent == this )
						child.DoRenderUI( renderer );
			}
		}

		internal void DetachMarkedControls()
		{
			foreach( EControl child in controls.ToArray() )
			{
				if( child.shouldDetach )
				{
					child.shouldDetach = false;
					controls.Remove( child );
				}
				else
					child.DetachMarkedControls();
			}
		}

		/// <summary>One frame of the screen: the UI pass, then the detaching of marked controls.</summary>
		internal void RenderFrame( GuiRenderer renderer )
		{
			renderer.drawnTexts.Clear();
			DoRenderUI( renderer );
			DetachMarkedControls();
		}

		/// <summary>For the screen dump: the rectangle of a control that does not fill its parent, and
		/// the texts that the control drew in the last frame.</summary>
		void AppendLayout( StringBuilder builder )
		{
			if( parent == null )
				return;
			Rect rect = GetScreenRectangle();
			Rect parentRect = parent.GetScreenRectangle();
			if( rect.LeftTop == parentRect.LeftTop && rect.RightBottom == parentRect.RightBottom )
				return;
			builder.Append( " at (" );
			for( int n = 0; n < 4; n++ )
				builder.Append( n == 0 ? "" : " " ).Append( rect[ n ].ToString( "0.###", CultureInfo.InvariantCulture ) );
			builder.Append( ')' );
		}

		void AppendDrawnTexts( StringBuilder builder, int indent )
		{
			if( EngineApp.Instance == null )
				return;
			foreach( var drawn in EngineApp.Instance.ScreenGuiRenderer.drawnTexts )
				if( drawn.Key == this )
					builder.Append( new string( ' ', indent * 2 ) ).Append( "text \"" ).Append( drawn.Value ).Append( "\"\n" );
		}

		public partial class ControlCollection
		{
			/// <summary>Moves the control to the start of the list: the first rendered.</summary>
			public void SendToBack( EControl control )
			{
				if( list.Remove( control ) )
					list.Insert( 0, control );
			}
		}
	}
}
