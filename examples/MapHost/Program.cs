// The map host: does the host's part for a map script. It builds a two-faction capture-the-flag map
// in code when the map launches (Data/Types/MapHost.type holds its types), launches the map with
// the chosen script through the game's own launch (the skirmish window: the map Maps/MapHost with
// its script assembly beside it), steps it on standard input and prints what the script shows.
//   MapHost <script> [Bronze|Silver|Gold|Idle]      e.g. MapHost 003_MapScript Gold
// Besides the engine's commands (click, tick, key, screen, quit ...) it takes:
//   cap player|ai     a runner of that side takes the other side's flag and brings it home
//   cast <n>          the player's production building casts its spell n
//   kill <type>       the units of that type die
//   enemy <type>      a unit of that type comes for the computer's side beside its building
//   count <type>      prints how many objects of that type the map has
//   look <name>       the camera looks at the object of that name (click GameWindow clicks it)
//   go <name>         the player's next spawned unit (each in turn) goes to that object (a region ...)
//   camera            prints where the camera is and the way it looks
//   leave             the player leaves the map (what the game's in-game menu, not in this code, would do)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Engine;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;
using GameEntities;
using GameSpecific;
using Modules.CaptureTheFlag;

namespace MapHost
{
	static class Program
	{
		static string difficulty;
		static MagicianUnit playerBase, aiBase;
		static FlagStand playerStand, aiStand;
		static string shown = "";
		static HashSet<EControl> windowsShown = new HashSet<EControl>();
		static int moves;

		static int Main( string[] args )
		{
			if( args.Length == 0 )
			{
				Console.WriteLine( "MapHost <script> [Bronze|Silver|Gold]: e.g. MapHost 003_MapScript" );
				return 1;
			}
			difficulty = args.Length > 1 ? args[ 1 ] : "Bronze";
			new EngineApp();
			Game.Program.CreateModules();

			// The script assembly beside the map, as the game finds a map's script.
			string script = Path.Combine( AppDomain.CurrentDomain.BaseDirectory, args[ 0 ].Replace( ".dll", "" ) + ".dll" );
			File.Copy( script, VirtualFileSystem.GetRealPathByVirtual( "Maps/MapHost/MapHost.dll" ), true );
			MapLaunchWindow.Faction[ 0 ] = MapLaunchWindow.Factions.IndexOf( (FactionType)EntityTypes.Instance.GetByName( "Red" ) );
			MapLaunchWindow.Faction[ 1 ] = MapLaunchWindow.Factions.IndexOf( (FactionType)EntityTypes.Instance.GetByName( "Blue" ) );
			// Subscribed before the launch subscribes the script's: the objects are there when it is made.
			GameMap.Launched += BuildMap;
			EngineApp.Instance.Tick += delegate( float delta ) { Report(); };
			RTSGameTypeHandler.ObjectSelected += delegate( MapObject obj ) { Console.WriteLine( "selected {0}", obj.Name ); };

			// As the player does: the skirmish window alone on the screen, as the single player window hands on
			// to it, the map chosen, Return. The launch takes it away; leaving the map shows the main screen.
			ScreenControlManager.Instance.Controls.Add( new SkirmishWindow() );
			if( !Execute( "tick 1\nkey Return\ntick 2" ) )
				return 1;
			string line;
			while( ( line = Console.ReadLine() ) != null && line.Trim() != "quit" )
				if( !Execute( line.Trim() ) )
					return 1;
			return 0;
		}

		/// <summary>Runs a command of the host or of the engine; false when the script stopped.</summary>
		static bool Execute( string line )
		{
			string[] words = line.Split( ' ' );
			string argument = words.Length == 2 ? words[ 1 ] : null;
			try
			{
				switch( argument != null || line == "camera" || line == "leave" ? words[ 0 ] : "" )
				{
				case "cap":
					bool ai = argument == "ai";
					Cap( ai ? aiBase.Faction : playerBase.Faction, ai ? aiStand : playerStand, ai ? playerStand : aiStand );
					break;
				case "cast":
					Cast( playerBase.Spells[ int.Parse( argument ) ] );
					break;
				case "kill":
					foreach( Entity entity in new List<Entity>( Map.Instance.Children ) )
						if( entity is Unit && entity.Type.Name == argument )
							( (Unit)entity ).Die( null );
					break;
				case "enemy":
					Create<Unit>( argument, aiBase.Faction, aiBase.Position - new Vec3( 5, 0, 0 ), null );
					break;
				case "count":
					Console.WriteLine( "{0}: {1}", argument, Map.Instance.Children.Count( e => e.Type.Name == argument ) );
					break;
				case "look":
					Look( (MapObject)Entities.Instance.GetByName( argument ) );
					break;
				case "camera":
					Camera camera = RendererWorld.Instance.DefaultCamera;
					Console.WriteLine( "camera at {0}, looking toward {1}", camera.Position, camera.Direction );
					break;
				case "leave":
					if( GameWorld.Instance == null )
						Log.Warning( "leave: no map is running." );
					else
						GameWorld.Instance.ExitMap();
					break;
				case "go":
					MapObject place = Entities.Instance.GetByName( argument ) as MapObject;
					if( place == null )
						Log.Warning( "go: no object \"{0}\" on the map.", argument );
					else if( playerBase.SpawnedUnits.Count == 0 )
						Log.Warning( "go: the player has no spawned unit." );
					else
						playerBase.SpawnedUnits[ moves++ % playerBase.SpawnedUnits.Count ].Position = place.Position;
					break;
				default:
					EngineApp.Instance.Run( new StringReader( line + "\n" ) );
					break;
				}
			}
			catch( Exception e )
			{
				Exception cause = e.GetBaseException();
				MethodBase site = null;
				foreach( System.Diagnostics.StackFrame frame in new System.Diagnostics.StackTrace( cause ).GetFrames() )
					if( site == null && frame.GetMethod().DeclaringType.Namespace != "System" && !( frame.GetMethod().DeclaringType.Namespace ?? "" ).StartsWith( "System." ) )
						site = frame.GetMethod();
				Console.WriteLine( "The script stopped: {0} in {1}.{2}", cause.GetType().Name, site.DeclaringType.Name, site.Name );
				return false;
			}
			Report();
			return true;
		}

		/// <summary>The map's objects, made as the map launches.</summary>
		static void BuildMap( GameMap map )
		{
			FactionType red = (FactionType)EntityTypes.Instance.GetByName( "Red" );
			FactionType blue = (FactionType)EntityTypes.Instance.GetByName( "Blue" );
			Entities.Instance.Create( EntityTypes.Instance.GetByName( "PathFind" ), map ).PostCreate();
			Create<MapObject>( "Ground", null, Vec3.Zero, "Ground" );
			playerStand = Create<FlagStand>( "PigStand", red, new Vec3( -40, 0, 0 ), "PigStand_0" );
			aiStand = Create<FlagStand>( "PigStand", blue, new Vec3( 40, 0, 0 ), "PigStand_1" );
			playerBase = Base( red, new Vec3( -50, 0, 0 ), "ProductionBuilding_0" );
			aiBase = Base( blue, new Vec3( 50, 0, 0 ), "ProductionBuilding_1" );
			Console.WriteLine( "{0} is played by {1}", aiBase.Name, aiBase.Intellect.Type.Name );
			Create<Unit>( "PowerPlant", red, new Vec3( -45, 10, 0 ), "PowerPlant_0" );
			Create<Unit>( "PowerPlant", blue, new Vec3( 45, 10, 0 ), "PowerPlant_1" );
			Create<MapObject>( "ClickingBox", null, new Vec3( 0, -10, 0 ), "ClickingBox_0" );
			Create<MagicianUnit>( "Builder", red, new Vec3( -30, 10, 0 ), "Builder_0" );
			string[] towers = { "RessourceTower", "SpellTowerA_Speed", "SpellTowerC_Protection", "SpellTowerD_Damage" };
			for( int n = 0; n < towers.Length; n++ )
				Create<Unit>( towers[ n ], null, new Vec3( -20 + 10 * n, -20, 0 ), towers[ n ] );
			for( int n = 0; n <= 33; n++ )
				Create<Region>( "HostRegion", null, new Vec3( -66 + 4 * n, 40, 0 ), "Region_" + n );
			// Tags of the map's author that the scripts look for.
			string[] tags = { "Moving Fence", "staticFences", "arrow1", "arrow2", "arrow3", "sign1", "sign3", "Fence 3a 3b 4a 4b 4c",
				"Trigger 4xxx (dritt) (viert) (fuenft) (sechst)" };
			for( int n = 0; n < tags.Length; n++ )
			{
				MapObject obj = Create<MapObject>( tags[ n ].Contains( "Fence" ) ? "Fence" : "Sign", null, new Vec3( -10 + 5 * n, 20, 0 ), null );
				obj.TextUserData = tags[ n ];
				if( tags[ n ].Contains( "Fence" ) )
					obj.Attach( new MapObjectAttachedParticle() );
			}
			string[] slots = { null, "Silver", "Gold" };
			for( int n = 0; n < slots.Length; n++ )
				Create<SpawnPoint>( "HostSpawnPoint", blue, new Vec3( 45, -10 - 5 * n, 0 ), null ).TextUserData = slots[ n ];
			Look( playerBase );
		}

		static T Create<T>( string type, FactionType faction, Vec3 position, string name ) where T : MapObject
		{
			T obj = (T)Entities.Instance.Create( EntityTypes.Instance.GetByName( type ), Map.Instance );
			if( name != null )
				obj.Name = name;
			if( obj is Unit )
				( (Unit)(MapObject)obj ).Faction = faction;
			else if( obj is FlagStand )
				( (FlagStand)(MapObject)obj ).Faction = faction;
			else if( obj is SpawnPoint )
				( (SpawnPoint)(MapObject)obj ).Faction = faction;
			obj.Position = position;
			obj.PostCreate();
			return obj;
		}

		/// <summary>A production building with its credits, played by the production building AI.</summary>
		static MagicianUnit Base( FactionType faction, Vec3 position, string name )
		{
			MagicianUnit unit = Create<MagicianUnit>( "ProductionBuilding", faction, position, name );
			AI ai = (AI)Entities.Instance.Create( EntityTypes.Instance.GetByName( "CtfAI" ), World.Instance );
			ai.Faction = faction;
			unit.Intellect = ai;
			// The computer's AI gets the difficulty once it controls its building (a difficulty may hand the
			// building to another intellect), then the building's intellect starts. The player's AI hands
			// the building to the player as it starts.
			if( faction != PlayerAvatar.Faction )
				ai.Difficulty = (AIDifficultyType)EntityTypes.Instance.GetByName( difficulty );
			unit.Intellect.PostCreate();
			return unit;
		}

		/// <summary>A runner of the faction takes the enemy's flag at its stand and brings it to its own.</summary>
		static void Cap( FactionType faction, FlagStand own, FlagStand enemy )
		{
			Unit runner = Create<Unit>( "Runner", faction, enemy.Position, null );
			EngineApp.Instance.Run( new StringReader( "tick 0.05\n" ) );
			runner.Position = own.Position;
			EngineApp.Instance.Run( new StringReader( "tick 0.05\n" ) );
			runner.SetShouldDelete();
		}

		static void Cast( Spell spell )
		{
			if( spell is SpellOnTarget )
				( (SpellOnTarget)spell ).SetTarget( playerBase );
			else
				spell.SetTarget( playerBase.Position + new Vec3( 0, 8, 0 ) );
			Console.WriteLine( spell.Perform() ? "cast {0}" : "{0} cannot be cast now", spell.Type.Name );
		}

		/// <summary>The camera looks down at the object from above its south side.</summary>
		static void Look( MapObject obj )
		{
			Camera camera = RendererWorld.Instance.DefaultCamera;
			camera.Position = obj.Position + new Vec3( 0, -20, 20 );
			camera.Direction = obj.Position - camera.Position;
		}

		/// <summary>Prints what changed: the script's state, the boxes it shows, the caps, the end.</summary>
		static void Report()
		{
			List<string> lines = new List<string>();
			object script = typeof( MapSciptFunctions.MapSciptFunctions ).GetField( "instance", BindingFlags.NonPublic | BindingFlags.Static ).GetValue( null );
			FieldInfo state = script != null ? script.GetType().GetField( "state", BindingFlags.NonPublic | BindingFlags.Instance ) : null;
			if( state != null )
				lines.Add( "state " + state.GetValue( script ) );
			if( playerStand != null )
				lines.Add( "caps player " + playerStand.Caps + ", ai " + aiStand.Caps );
			if( ChallengeResultWindow.CurrentMissionWon )
				lines.Add( "mission won, medal \"" + ChallengeResultWindow.CurrentMissionMedal + "\"" );
			if( playerStand != null && GameMap.Instance == null )
				lines.Add( "the map was left" );
			foreach( EControl control in ScreenControlManager.Instance.Controls )
			{
				if( !( control is MessageBoxWindow || control is TextBoxWindow ) || !control.Visible || !windowsShown.Add( control ) )
					continue;
				// A message box has its headline in Description, a text box in Text.
				bool box = control is MessageBoxWindow;
				Console.WriteLine( "{0} \"{1}\": \"{2}\"{3}", box ? "message box" : "text box", control.Controls[ box ? "Description" : "Text" ].Text,
					control.Controls[ box ? "Text" : "Description" ].Text, box ? " (click MessageBoxWindow/OK)" : "" );
			}
			string text = string.Join( "; ", lines.ToArray() );
			if( text != shown )
				Console.WriteLine( shown = text );
		}
	}
}
