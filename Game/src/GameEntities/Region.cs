using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;

namespace GameEntities
{
	public class RegionType : MapObjectType
	{
	}

	/// <summary>
	/// An area of the map: the box around its position as large as its scale. Each step it finds
	/// the objects inside and tells of those that came in and went out.
	/// </summary>
	public class Region : MapObject
	{
		public delegate void ObjectInOutDelegate( Entity sender, MapObject obj );

		List<MapObject> objectsInRegion = new List<MapObject>();

		public event ObjectInOutDelegate ObjectIn;
		public event ObjectInOutDelegate ObjectOut;

		public IList<MapObject> ObjectsInRegion { get { return objectsInRegion.AsReadOnly(); } }

		public bool IsInside( Vec3 point )
		{
			Vec3 offset = point - Position;
			return Math.Abs( offset.X ) <= Scale.X / 2 && Math.Abs( offset.Y ) <= Scale.Y / 2 && Math.Abs( offset.Z ) <= Scale.Z / 2;
		}

		protected override void OnTick()
		{
			base.OnTick();
			List<MapObject> inside = new List<MapObject>();
			foreach( Entity entity in Parent.Children )
			{
				MapObject obj = entity as MapObject;
				if( obj != null && !( obj is Region ) && !obj.IsSetDeleted && IsInside( obj.Position ) )
					inside.Add( obj );
			}
			List<MapObject> before = objectsInRegion;
			objectsInRegion = inside;
			foreach( MapObject obj in before )
				if( !inside.Contains( obj ) && ObjectOut != null )
					ObjectOut( this, obj );
			foreach( MapObject obj in inside )
				if( !before.Contains( obj ) && ObjectIn != null )
					ObjectIn( this, obj );
		}
	}
}
