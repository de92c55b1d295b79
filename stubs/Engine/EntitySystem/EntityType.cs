// Engine stand-in: Engine.EntitySystem.EntityType and EntityTypes. A type is read from a text
// block ("type Name { class = EntityClass  field = value }"); its class is the entity class name
// with "Type" appended, and its [FieldSerialize] fields take the block's values. A type whose
// entity class the program lacks loads, but creates no entities. The app loads the type files
// (*.type, each holding type blocks) under the data folder at its start: all their types are made
// before their settings are read, so the types may name each other in any order.
using System;
using System.Collections.Generic;
using Engine.Utils;

namespace Engine.EntitySystem
{
	public class EntityType
	{
		internal string name = "";
		internal Type entityClass;

		public string Name { get { return name; } }

		/// <summary>Whether the map editor may place entities of the type.</summary>
		public bool AllowEditorCreate { get; set; }

		/// <summary>Whether entities of the type may go without a name.</summary>
		public bool AllowEmptyName { get; set; }

		/// <summary>Called once the type's settings are read.</summary>
		protected virtual void OnLoaded()
		{
		}

		internal void DoLoaded()
		{
			OnLoaded();
		}

		public override string ToString()
		{
			return name;
		}
	}

	public sealed class EntityTypes
	{
		static EntityTypes instance;
		Dictionary<string, EntityType> types = new Dictionary<string, EntityType>();

		public static EntityTypes Instance
		{
			get
			{
				if( instance == null )
					instance = new EntityTypes();
				return instance;
			}
		}

		/// <summary>The types loaded.</summary>
		public ICollection<EntityType> Types { get { return types.Values; } }

		public EntityType GetByName( string name )
		{
			EntityType type;
			types.TryGetValue( name ?? "", out type );
			return type;
		}

		/// <summary>Creates the type that a "type" block describes and registers it under its name.</summary>
		public EntityType LoadType( TextBlock block )
		{
			EntityType type = CreateType( block );
			return type != null && ReadType( type, block ) ? type : null;
		}

		/// <summary>Creates the type of the block's class, registered under its name; its settings unread.</summary>
		EntityType CreateType( TextBlock block )
		{
			string className = block.GetAttribute( "class" );
			Type typeClass = FindClass( className + "Type", typeof( EntityType ) );
			Type entityClass = FindClass( className, typeof( Entity ) );
			if( typeClass == null || typeClass.IsAbstract )
			{
				Log.Error( "EntityTypes: Unknown entity class \"{0}\" of type \"{1}\".", className, block.Data );
				return null;
			}
			EntityType type = (EntityType)Activator.CreateInstance( typeClass, true );
			type.name = block.Data;
			type.entityClass = entityClass;
			types[ type.name ] = type;
			return type;
		}

		/// <summary>Reads the type's settings from its block; a type whose settings are wrong is dropped.</summary>
		bool ReadType( EntityType type, TextBlock block )
		{
			string error;
			if( !FieldSerializer.Load( type, block, out error ) )
			{
				Log.Error( "EntityTypes: Type \"{0}\": {1}", block.Data, error );
				types.Remove( type.name );
				return false;
			}
			type.DoLoaded();
			return true;
		}

		/// <summary>Loads the types of each type file (*.type) under the data folder.</summary>
		public void LoadTypeFiles()
		{
			string folder = FileSystem.VirtualFileSystem.ResourceDirectory;
			if( !System.IO.Directory.Exists( folder ) )
				return;
			string[] files = System.IO.Directory.GetFiles( folder, "*.type", System.IO.SearchOption.AllDirectories );
			Array.Sort( files, StringComparer.Ordinal );
			List<TextBlock> blocks = new List<TextBlock>();
			foreach( string file in files )
			{
				TextBlock root = TextBlockUtils.LoadFromVirtualFile( file.Substring( folder.Length + 1 ) );
				if( root == null )
					continue;
				foreach( TextBlock block in root.Children )
					if( block.Name == "type" )
						blocks.Add( block );
			}
			List<EntityType> made = blocks.ConvertAll( CreateType );
			for( int n = 0; n < blocks.Count; n++ )
				if( made[ n ] != null )
					ReadType( made[ n ], blocks[ n ] );
		}

		/// <summary>An entity class, as types name it.</summary>
		public class ClassInfo
		{
			internal Type entityClass;
		}

		/// <summary>The entity class of that name; null when the program has none.</summary>
		public ClassInfo GetClassInfoByEntityClassName( string name )
		{
			Type entityClass = FindClass( name, typeof( Entity ) );
			return entityClass != null ? new ClassInfo { entityClass = entityClass } : null;
		}

		/// <summary>The types whose entities are of the class or of a class derived from it.</summary>
		public List<EntityType> GetTypesBasedOnClass( ClassInfo classInfo )
		{
			List<EntityType> result = new List<EntityType>();
			foreach( EntityType type in types.Values )
				if( classInfo != null && type.entityClass != null && classInfo.entityClass.IsAssignableFrom( type.entityClass ) )
					result.Add( type );
			return result;
		}

		/// <summary>Creates a type of the class with its default settings, registered under the name.</summary>
		public EntityType ManualCreateType( string name, ClassInfo classInfo )
		{
			EntityType type = (EntityType)Activator.CreateInstance( FindClass( classInfo.entityClass.Name + "Type", typeof( EntityType ) ), true );
			type.name = name;
			type.entityClass = classInfo.entityClass;
			types[ name ] = type;
			type.DoLoaded();
			return type;
		}

		/// <summary>The class of that name (or full name) that derives from the base class.</summary>
		internal static Type FindClass( string name, Type baseClass )
		{
			foreach( System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies() )
			{
				Type[] classes;
				try
				{
					classes = assembly.GetTypes();
				}
				catch( System.Reflection.ReflectionTypeLoadException e )
				{
					classes = e.Types;
				}
				foreach( Type type in classes )
					if( type != null && ( type.Name == name || type.FullName == name ) && baseClass.IsAssignableFrom( type ) )
						return type;
			}
			return null;
		}
	}
}
