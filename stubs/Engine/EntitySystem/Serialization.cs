// Engine stand-in: the attributes of Engine.EntitySystem that mark serialized fields and the field
// that holds an entity's type, and the reading of such fields from a text block (settings objects
// and lists from its child blocks).
using System;
using System.Globalization;
using System.Reflection;
using Engine.Utils;

namespace Engine.EntitySystem
{
	[AttributeUsage( AttributeTargets.Field )]
	public class FieldSerializeAttribute : Attribute
	{
		string propertyName;

		public FieldSerializeAttribute( string propertyName )
		{
			this.propertyName = propertyName;
		}

		public string PropertyName { get { return propertyName; } }
	}

	[AttributeUsage( AttributeTargets.Field )]
	public class TypeFieldAttribute : Attribute
	{
	}

	static class FieldSerializer
	{
		const BindingFlags fieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Sets each [FieldSerialize] field of the object that the block names.</summary>
		public static bool Load( object owner, TextBlock block, out string error )
		{
			error = null;
			for( Type type = owner.GetType(); type != null && type != typeof( object ); type = type.BaseType )
			{
				foreach( FieldInfo field in type.GetFields( fieldFlags ) )
				{
					FieldSerializeAttribute attribute = (FieldSerializeAttribute)Attribute.GetCustomAttribute( field, typeof( FieldSerializeAttribute ) );
					if( attribute == null )
						continue;
					if( !block.IsAttributeExist( attribute.PropertyName ) )
					{
						TextBlock child = block.FindChild( attribute.PropertyName );
						if( child != null && field.GetValue( owner ) != null && !LoadChild( field.GetValue( owner ), child, out error ) )
							return false;
						continue;
					}
					string text = block.GetAttribute( attribute.PropertyName );
					try
					{
						field.SetValue( owner, ParseValue( field.FieldType, text ) );
					}
					catch( Exception e )
					{
						error = string.Format( "Invalid value \"{0}\" of \"{1}\": {2}", text, attribute.PropertyName, e.Message );
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>Reads a settings object (the child block's values) or a list (one child block an
		/// item: the item's values, or its text as the block's data).</summary>
		static bool LoadChild( object value, TextBlock block, out string error )
		{
			System.Collections.IList list = value as System.Collections.IList;
			if( list == null )
				return Load( value, block, out error );
			error = null;
			Type itemType = value.GetType().GetGenericArguments()[ 0 ];
			foreach( TextBlock itemBlock in block.Children )
			{
				object item = itemBlock.Data != "" ? ParseValue( itemType, itemBlock.Data ) : Activator.CreateInstance( itemType, true );
				if( itemBlock.Data == "" && !Load( item, itemBlock, out error ) )
					return false;
				list.Add( item );
			}
			return true;
		}

		internal static object ParseValue( Type type, string text )
		{
			if( type == typeof( string ) )
				return text;
			if( type.IsEnum )
				return Enum.Parse( type, text );
			if( typeof( EntityType ).IsAssignableFrom( type ) )
				return text == "" ? null : EntityTypes.Instance.GetByName( text );
			if( type.IsArray )
			{
				// An array's items stand one after another, apart by spaces ("10 20 30").
				string[] items = text.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
				Array array = Array.CreateInstance( type.GetElementType(), items.Length );
				for( int n = 0; n < items.Length; n++ )
					array.SetValue( ParseValue( type.GetElementType(), items[ n ] ), n );
				return array;
			}
			MethodInfo parse = type.GetMethod( "Parse", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof( string ) }, null );
			if( parse != null && !type.IsPrimitive )
				return parse.Invoke( null, new object[] { text } );
			return Convert.ChangeType( text, type, CultureInfo.InvariantCulture );
		}
	}
}
