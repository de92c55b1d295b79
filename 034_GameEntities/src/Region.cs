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

		[TypeField]
		RegionType type = null;

		List<MapObject> objectsInRegion = new List<MapObject>();

		public event ObjectInOutDelegate ObjectIn;
		public event ObjectInOutDelegate ObjectOut;

		public new RegionType Type { get { return type; } }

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

	public class SpawnPointType : MapObjectExtendedType
	{
	}

	/// <summary>A place where the spawn spells of its faction's magician put the new units, while
	/// it has spawn slots.</summary>
	public class SpawnPoint : MapObjectExtended, IFactioned
	{
		[TypeField]
		SpawnPointType type = null;

		[FieldSerialize( "faction" )]
		FactionType faction;

		[FieldSerialize( "numberSpawnSlots" )]
		int numberSpawnSlots = 1;

		public new SpawnPointType Type { get { return type; } }

		public FactionType Faction
		{
			get { return faction; }
			set { faction = value; }
		}

		/// <summary>0 closes the spawn point.</summary>
		public int NumberSpawnSlots
		{
			get { return numberSpawnSlots; }
			set { numberSpawnSlots = value; }
		}
	}
}
