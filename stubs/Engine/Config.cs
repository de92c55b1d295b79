// Engine stand-in: the engine's configuration (EngineApp.Config). A class registers its static
// fields marked [Config( group, name )]; they take their values from the configuration file
// "Engine.config" of the data folder (or the RAM archive), a text block with a child block a group:
//   Environment
//   {
//   	natFacilitatorURI = 127.0.0.1
//   }
// A value that the file does not hold leaves its field as it is.
using System;
using System.ComponentModel;
using System.Reflection;
using Engine.FileSystem;
using Engine.Utils;

namespace Engine
{
	[AttributeUsage( AttributeTargets.Field )]
	public class ConfigAttribute : Attribute
	{
		public ConfigAttribute( string group, string name )
		{
			Group = group;
			Name = name;
		}

		public string Group { get; private set; }

		public string Name { get; private set; }
	}

	public class EngineConfig
	{
		public const string FileName = "Engine.config";

		/// <summary>Sets the type's [Config] static fields from the configuration file.</summary>
		public void RegisterClassParameters( Type type )
		{
			TextBlock block = VirtualFile.Exists( FileName ) ? TextBlockUtils.LoadFromVirtualFile( FileName ) : null;
			if( block == null )
				return;
			foreach( FieldInfo field in type.GetFields( BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic ) )
			{
				ConfigAttribute config = (ConfigAttribute)Attribute.GetCustomAttribute( field, typeof( ConfigAttribute ) );
				TextBlock group = config != null ? block.FindChild( config.Group ) : null;
				if( group != null && group.IsAttributeExist( config.Name ) )
					field.SetValue( null, TypeDescriptor.GetConverter( field.FieldType ).ConvertFromInvariantString( group.GetAttribute( config.Name ) ) );
			}
		}
	}
}
