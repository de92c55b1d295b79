/*
 * Declares a map object type that adds nothing beyond what MapObjectType provides.
 */
using System.Runtime.CompilerServices;
using Engine.MapSystem;

namespace Modules.CaptureTheFlag
{
	public class RoutePointType : MapObjectType
	{
		[MethodImpl( MethodImplOptions.NoInlining )]
		public RoutePointType()
		{
		}

		static RoutePointType()
		{
		}
	}
}
