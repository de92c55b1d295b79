// Placeholder of two classes that the UI-controls issue (9) writes in full: the free camera's
// position, direction and centring, and the input listeners, as far as the HUD calls them. Delete
// this file when that FreeCameraTypeHandler and GameEntities.Input join the build.
using System.Collections.Generic;
using Engine.MathEx;
using Engine.UISystem;

namespace Game
{
	public class FreeCameraTypeHandler
	{
		static FreeCameraTypeHandler instance = new FreeCameraTypeHandler();

		public static FreeCameraTypeHandler Instance { get { return instance; } }

		public Vec3 Position { get; set; }

		public Vec3 Direction { get; set; }

		public void CenterOn( Vec3 position )
		{
			Position = position;
		}
	}
}

namespace GameEntities
{
	public static class Input
	{
		static List<EControl> listeners = new List<EControl>();

		public static void AddListener( EControl listener )
		{
			listeners.Add( listener );
		}

		public static void RemoveListener( EControl listener )
		{
			listeners.Remove( listener );
		}
	}
}
