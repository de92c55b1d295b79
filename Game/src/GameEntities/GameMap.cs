using System;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.UISystem;

namespace GameEntities
{
	public class GameMapType : MapType
	{
	}

	/// <summary>
	/// The map of a game. Once it and its objects are created (PostCreate) it is launched: its
	/// game type handler is made and <see cref="Launched"/> is raised.
	/// It carries the free camera's ranges, which the settings fill when the map leaves them unset.
	/// </summary>
	public class GameMap : Map
	{
		public delegate void LaunchedDelegate( GameMap map );

		/// <summary>The defaults of the game's camera.</summary>
		public class GameMapSettings
		{
			public float Camera_Border = 0.02f;
			public Range Camera_Free_AngleRange = new Range( 30, 80 );
			public Range Camera_Free_CenterOffsetRange = new Range( 100, 100 );
			public Range Camera_Free_DistanceRange = new Range( 10, 100 );
			public Vec2 Camera_Free_RotateSensitivity_MouseMove = new Vec2( 1, 1 );
			public Vec2 Camera_Free_ScrollSensitivity_Border = new Vec2( 1, 1 );
			public Vec2 Camera_Free_ScrollSensitivity_KeyPress = new Vec2( 1, 1 );
			public float Camera_Free_ZoomSensitivity = 1;
		}

		public static event LaunchedDelegate Launched;

		static GameMap instance;
		static GameMapSettings settings = new GameMapSettings();

		// Unset ranges (maximum below minimum, negative offset) are taken from the settings.
		[FieldSerialize( "camera_Free_AngleRange" )]
		Range camera_Free_AngleRange = new Range( 0, -1 );

		[FieldSerialize( "camera_Free_CenterOffsetRange" )]
		Range camera_Free_CenterOffsetRange = new Range( -1, -1 );

		[FieldSerialize( "camera_Free_DistanceRange" )]
		Range camera_Free_DistanceRange = new Range( 0, -1 );

		GameTypeHandler gameTypeHandler;
		EControl gameWindow;

		public GameMap()
		{
			instance = this;
		}

		public static new GameMap Instance { get { return instance; } }

		public static GameMapSettings Settings { get { return settings; } }

		/// <summary>The rules of the game played on the map; made when the map is launched.</summary>
		public GameTypeHandler GameTypeHandler { get { return gameTypeHandler; } }

		/// <summary>The control that shows the map; the screen when no window was given.</summary>
		public EControl GameWindow
		{
			get { return gameWindow ?? ScreenControlManager.Instance; }
			set { gameWindow = value; }
		}

		public Range Camera_Free_AngleRange
		{
			get { return camera_Free_AngleRange; }
			set { camera_Free_AngleRange = value; }
		}

		public Range Camera_Free_CenterOffsetRange
		{
			get { return camera_Free_CenterOffsetRange; }
			set { camera_Free_CenterOffsetRange = value; }
		}

		public Range Camera_Free_DistanceRange
		{
			get { return camera_Free_DistanceRange; }
			set { camera_Free_DistanceRange = value; }
		}

		protected override void OnPostCreate( bool loaded )
		{
			base.OnPostCreate( loaded );
			if( Engine.EngineApp.Instance != null && Engine.EngineApp.Instance.IsMapEditor )
				return;
			gameTypeHandler = new RTSGameTypeHandler();
			if( Launched != null )
				Launched( this );
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if( instance == this )
				instance = null;
		}
	}
}
