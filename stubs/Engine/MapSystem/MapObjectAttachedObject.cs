// Engine stand-in: Engine.MapSystem objects attached to a map object (MapObject.Attach): an
// attached map object moves with its owner, and is deleted with it unless it is to be detached.
using System;

namespace Engine.MapSystem
{
	public class MapObjectAttachedObject
	{
		internal MapObject owner;
		bool visible = true;

		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}
	}

	public class MapObjectAttachedMapObject : MapObjectAttachedObject
	{
		MapObject mapObject;
		bool detachOnOwnerDestroy;

		public MapObject MapObject
		{
			get { return mapObject; }
			set { mapObject = value; }
		}

		/// <summary>Whether the object stays on the map, detached, when its owner is destroyed.</summary>
		public bool DetachOnOwnerDestroy
		{
			get { return detachOnOwnerDestroy; }
			set { detachOnOwnerDestroy = value; }
		}
	}
}
