namespace Modules.CaptureTheFlag
{
	public partial class RoutePoint
	{
		public partial class RoutePointCollectionItem
		{
			/// <summary>A link from the origin to the successor; the mirror is the origin's twin,
			/// which holds the mirrored link.</summary>
			public RoutePointCollectionItem( RoutePoint origin, RoutePoint successor, RoutePoint mirror )
			{
				this.origin = origin;
				_successor = successor;
				_mirror = mirror;
			}
		}
	}
}
