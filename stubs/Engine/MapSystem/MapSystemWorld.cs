// Engine stand-in: Engine.MapSystem.MapSystemWorld, which loads a map. A map file is a text block
// whose "type" block names the map's type and entity class (type Arena { class = GameMap }); the
// scene is not read, so the map starts empty. The map loaded before is destroyed first.
using Engine.EntitySystem;
using Engine.Utils;

namespace Engine.MapSystem
{
	public static class MapSystemWorld
	{
		/// <summary>Loads the map of the file and creates it; false (logged) when it cannot.</summary>
		public static bool MapLoad( string fileName )
		{
			TextBlock root = TextBlockUtils.LoadFromVirtualFile( fileName );
			TextBlock typeBlock = root != null ? root.FindChild( "type" ) : null;
			EntityType type = typeBlock != null ? EntityTypes.Instance.LoadType( typeBlock ) : null;
			if( type == null || !( type is MapType ) )
			{
				Log.Error( "MapSystemWorld: \"{0}\" is not a map.", fileName );
				return false;
			}
			if( Map.Instance != null )
				Map.Instance.SetDeleted();
			Entity map = Entities.Instance.Create( type, null );
			if( map == null )
			{
				Log.Error( "MapSystemWorld: \"{0}\" names no map class.", fileName );
				return false;
			}
			( (Map)map ).VirtualFileName = fileName;
			map.PostCreate();
			return true;
		}

		/// <summary>The object of the map whose physics model holds the body; null when none.</summary>
		public static MapObject GetMapObjectByBody( PhysicsSystem.Body body )
		{
			if( Map.Instance == null )
				return null;
			foreach( Entity child in Map.Instance.Children )
			{
				MapObject obj = child as MapObject;
				if( obj != null && obj.PhysicsModel != null && obj.PhysicsModel.Bodies.Contains( body ) )
					return obj;
			}
			return null;
		}
	}
}
