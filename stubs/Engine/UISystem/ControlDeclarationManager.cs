// Engine stand-in: Engine.UISystem.ControlDeclarationManager, which makes controls from GUI files
// under the data folder. A GUI file is a text block: a block a control, named after its class (the
// class "E" and that name, of any loaded assembly, derived from EControl: Control, Button, MiniMap,
// CaptureTheFlagDisplayManager ...), its data the control's name, its attributes set through the
// control's properties of those names (text, position ... ; values as types read them, a scale value
// "<ScaleType> x y"), its children the child controls:
//   Control SkirmishWindow { Button mainMenu { text = Play  position = ScaleByResolution 400 600 } }
// A missing file is missing art: an empty control.
using System;
using System.Globalization;
using System.Reflection;
using Engine.EntitySystem;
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
			Type type = EntityTypes.FindClass( "E" + block.Name, typeof( EControl ) );
			if( type == null )
			{
				Log.Warning( "ControlDeclarationManager: Unknown control class \"{0}\".", block.Name );
				type = typeof( EControl );
			}
			EControl control = (EControl)Activator.CreateInstance( type );
			control.Name = block.Data;
			foreach( TextBlock.Attribute attribute in block.Attributes )
			{
				PropertyInfo property = Array.Find( type.GetProperties(), p => p.Name == attribute.Name ) ??
					Array.Find( type.GetProperties(), p => string.Equals( p.Name, attribute.Name, StringComparison.OrdinalIgnoreCase ) );
				if( property == null || !property.CanWrite )
					Log.Warning( "ControlDeclarationManager: \"{0}\" has no property \"{1}\".", block.Name, attribute.Name );
				else
					property.SetValue( control, property.PropertyType == typeof( EControl.ScaleValue ) ? ParseScaleValue( attribute.Value ) :
						FieldSerializer.ParseValue( property.PropertyType, attribute.Value ), null );
			}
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
	}
}
