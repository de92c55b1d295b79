using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Engine.EntitySystem;

namespace GameEntities
{
	/// <summary>Data that code keeps beside objects: one value of each type per owner, dropped
	/// with an owner entity when it is destroyed.</summary>
	public static class UserDataBlock
	{
		static Dictionary<object, Dictionary<Type, object>> blocks = new Dictionary<object, Dictionary<Type, object>>();

		public static void Set<T>( object owner, T value )
		{
			Dictionary<Type, object> block;
			if( !blocks.TryGetValue( owner, out block ) )
			{
				blocks.Add( owner, block = new Dictionary<Type, object>() );
				if( owner is Entity )
					( (Entity)owner ).Destroying += delegate( Entity entity ) { blocks.Remove( entity ); };
			}
			block[ typeof( T ) ] = value;
		}

		public static bool Get<T>( object owner, out T value )
		{
			Dictionary<Type, object> block;
			object data;
			if( owner != null && blocks.TryGetValue( owner, out block ) && block.TryGetValue( typeof( T ), out data ) )
			{
				value = (T)data;
				return true;
			}
			value = default( T );
			return false;
		}

		/// <summary>The values of the type that all owners keep; false when there is none.</summary>
		public static bool Get<T>( out ReadOnlyCollection<T> values )
		{
			List<T> list = new List<T>();
			foreach( Dictionary<Type, object> block in blocks.Values )
			{
				object data;
				if( block.TryGetValue( typeof( T ), out data ) )
					list.Add( (T)data );
			}
			values = list.AsReadOnly();
			return list.Count != 0;
		}
	}
}
