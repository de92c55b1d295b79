// Engine stand-in: Engine.UISystem.ControlDeclarationManager, which makes controls from GUI files
// under the data folder. A GUI file is a text block: a block a control, named after its class
// (Control, Button, ListBox, ComboBox, CheckBox, TextBox, EditBox: the E... classes), its data the
// control's name, its children the child controls:
//   Control SkirmishWindow { Button mainMenu { text = Play  position = ScaleByResolution 400 600 } }
// Attributes: text, backColor ("r g b a"), position and size ("<ScaleType> x y"). A missing file is
// missing art: an empty control.
using System;
using System.Globalization;
using Engine.FileSystem;
using Engine.MathEx;
using Engine.Utils;

namespace Engine.UISystem
{
	public class ControlDeclarationManager
	{
		static ControlDeclarationManager instance = new ControlDeclarationManager();

		public static ControlDeclarationManager Instance { get { return instance; } }

		public EControl CreateControl( string path )
		{
			if( string.IsNullOrEmpty( path ) || !VirtualFile.Exists( path ) )
				return new EControl();
			TextBlock root = TextBlockUtils.LoadFromVirtualFile( path );
			if( root == null || root.Children.Count == 0 )
				return new EControl();
			return Create( root.Children[ 0 ] );
		}

		static EControl Create( TextBlock block )
		{
			Type type = FindClass( "E" + block.Name );
			if( type == null )
			{
				Log.Warning( "ControlDeclarationManager: Unknown control class \"{0}\".", block.Name );
				type = typeof( EControl );
			}
			EControl control = (EControl)Activator.CreateInstance( type );
			control.Name = block.Data;
			control.Text = block.GetAttribute( "text", "" );
			if( block.IsAttributeExist( "backColor" ) )
				control.BackColor = ColorValue.Parse( block.GetAttribute( "backColor" ) );
			if( block.IsAttributeExist( "position" ) )
				control.Position = ParseScaleValue( block.GetAttribute( "position" ) );
			if( block.IsAttributeExist( "size" ) )
				control.Size = ParseScaleValue( block.GetAttribute( "size" ) );
			foreach( TextBlock child in block.Children )
				control.Controls.Add( Create( child ) );
			return control;
		}

		static EControl.ScaleValue ParseScaleValue( string text )
		{
			string[] parts = text.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
			return new EControl.ScaleValue( (EControl.ScaleType)Enum.Parse( typeof( EControl.ScaleType ), parts[ 0 ] ),
				new Vec2( float.Parse( parts[ 1 ], CultureInfo.InvariantCulture ), float.Parse( parts[ 2 ], CultureInfo.InvariantCulture ) ) );
		}

		static Type FindClass( string name )
		{
			foreach( System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies() )
			{
				Type type = assembly.GetType( "Engine.UISystem." + name, false );
				if( type != null && typeof( EControl ).IsAssignableFrom( type ) )
					return type;
			}
			return null;
		}
	}
}
