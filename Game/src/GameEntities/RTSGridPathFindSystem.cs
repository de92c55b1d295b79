using System;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;

namespace GameEntities
{
	public class RTSGridPathFindSystemType : GridPathFindSystemType
	{
	}

	/// <summary>The grid the units of the map find their paths on (one a map); its type holds the
	/// grid's settings, such as the size of a field.</summary>
	public class RTSGridPathFindSystem : MapGeneralObject
	{
		static RTSGridPathFindSystem instance;

		[TypeField]
		RTSGridPathFindSystemType type = null;

		public RTSGridPathFindSystem()
		{
			instance = this;
		}

		public static RTSGridPathFindSystem Instance { get { return instance; } }

		public new RTSGridPathFindSystemType Type { get { return type; } }

		protected override void OnDestroy()
		{
			if( instance == this )
				instance = null;
			base.OnDestroy();
		}
	}
}
