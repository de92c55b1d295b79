/*
 * Drives the skirmish arena through the real menus and game window, then checks the HUD, the spell
 * buttons, the minimap and mouse clicks. The constructor starts the program and prepares the
 * arena's factions. It loads entity types from text, subscribes Build to GameMap.Launched, and
 * presses Return in a new SkirmishWindow, so the map launches and Build fills it before any test
 * body runs. Tests send command text through MenuTests.Input and read the dumped screen back.
 * ClickAt aims the default camera so that a click on the game window lands on a chosen place.
 * Dispose unsubscribes and deletes whatever map is left.
 */
using System;
using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.SoundSystem;
using Engine.UISystem;
using GameEntities;
using GameSpecific;
using Modules.CaptureTheFlag;
using Xunit;

namespace Game.Tests
{
	/// <summary>The arena launched through the skirmish window, with its game window: the player (the
	/// elves, in blue) plays a base of credits, beside a builder, on a ground; the dwarves play in red;
	/// each side has a flag stand.</summary>
	public class GameWindowTests : IDisposable
	{
		FactionType elves, dwarves;
		/// <summary>
		/// Build assigns these and the two stands as the map launches, so they are null until the
		/// constructor's Return key has launched the map.
		/// </summary>
		MagicianUnit playerBase, builder;
		FlagStand elvesStand, dwarvesStand;

		public GameWindowTests()
		{
			MenuTests.Start();
			elves = MenuTests.LaunchableArena();
			// LaunchableArena loads the Dwarves type, so this lookup has to come after it.
			dwarves = (FactionType)EntityTypes.Instance.GetByName( "Dwarves" );
			// The dwarves play in red.
			MapLaunchWindow.Settings.Color[ 1 ] = 0;
			// Build creates objects by these names, so the types have to exist before the launch.
			// The numbers surface in the first test: CreditStore caps Credits at 100 and
			// SpawnRunner costs 10, so the counter goes from "100/100" to "90/100".
			foreach( Engine.Utils.TextBlock block in Run.Block( @"
type Credits { class = Resource }
type CreditStore
{
	class = ResourceRegenerator
	resource = Credits
	resourceMax = 100
}
type ArenaFlag { class = Flag }
type ArenaStand
{
	class = FlagStand
	flag = ArenaFlag
}
type Ground
{
	class = MapObject
	physicsModel = models/ground.physics
}
type Walker { class = MoveAI }
type Runner
{
	class = UnitWithBodyMovement
	maxVelocity = 10
	physicsModel = models/post.physics
	initialAI = Walker
	sounds
	{
		item
		{
			sound = Sounds/tone.wav
			usage = Ordered
		}
		item
		{
			sound = Sounds/tone.ogg
			usage = Selected
		}
	}
}
type SpawnRunner
{
	class = SpellSpawn
	unitType = Runner
	resource = Credits
	resourceExpense = 10
}
type Tower { class = Unit }
type BuildTower
{
	class = SpellConstructBuilding
	buildingType = Tower
	resource = Credits
}
type Builder
{
	class = MagicianUnit
	spells = BuildTower
	physicsModel = models/post.physics
	initialAI = Walker
	attachedObjects { mapObject { type = CreditStore } }
}
type Hasted { class = Influence }
type Haste
{
	class = SpellAddInfluence
	influenceType = Hasted
	influenceTime = 5
	resource = Credits
}
type Base
{
	class = MagicianUnit
	spells = SpawnRunner Haste
	attachedObjects { mapObject { type = CreditStore } }
}
type CtfAI { class = CaptureTheFlagProductionBuildingAI }
" ).Children )
				EntityTypes.Instance.LoadType( block );
			// Subscribing before the launch makes Build run while the map is being created, so
			// every field is set once the constructor returns.
			GameMap.Launched += Build;
			ScreenControlManager.Instance.Controls.Add( new SkirmishWindow() );
			// Return launches the map from the skirmish window, and the two seconds of ticks let
			// the launch finish.
			MenuTests.Input( "tick 1\nkey Return\ntick 2\n" );
		}

		public void Dispose()
		{
			GameMap.Launched -= Build;
			// The first test leaves the map itself, so Instance can already be null here.
			if( GameMap.Instance != null )
				GameMap.Instance.SetShouldDelete();
			// A short step lets the deletion happen before the next test constructs a new arena.
			MenuTests.Input( "tick 0.1\n" );
		}

		/// <summary>The map's objects, made as it launches; the player's base is played by the capture-the-flag AI.</summary>
		void Build( GameMap map )
		{
			Create<MapObject>( "Ground", null, Vec3.Zero );
			elvesStand = Create<FlagStand>( "ArenaStand", elves, new Vec3( -20, 0, 0 ) );
			dwarvesStand = Create<FlagStand>( "ArenaStand", dwarves, new Vec3( 20, 0, 0 ) );
			playerBase = Create<MagicianUnit>( "Base", elves, new Vec3( -30, 0, 0 ) );
			// The AI is created in the World rather than on the map. It gets the elves' faction
			// and becomes the base's intellect before PostCreate, so it starts already knowing its
			// side.
			AI ai = (AI)Entities.Instance.Create( EntityTypes.Instance.GetByName( "CtfAI" ), World.Instance );
			ai.Faction = elves;
			playerBase.Intellect = ai;
			ai.PostCreate();
			builder = Create<MagicianUnit>( "Builder", elves, new Vec3( -25, 10, 0 ) );
		}

		T Create<T>( string type, FactionType faction, Vec3 position ) where T : MapObject
		{
			// The cast throws if the named type's class does not derive from T.
			T obj = (T)Entities.Instance.Create( EntityTypes.Instance.GetByName( type ), Map.Instance );
			// Only units and flag stands take a faction, so the null passed for Ground is never
			// stored.
			if( obj is Unit )
				( (Unit)(MapObject)obj ).Faction = faction;
			else if( obj is FlagStand )
				( (FlagStand)(MapObject)obj ).Faction = faction;
			obj.Position = position;
			// Faction and position are set before PostCreate, so the object starts where it
			// belongs.
			obj.PostCreate();
			return obj;
		}

		/// <summary>The camera looks down at the place: a click in the game window goes there.</summary>
		static string ClickAt( Vec3 place )
		{
			Camera camera = RendererWorld.Instance.DefaultCamera;
			// The camera sits 20 behind on Y and 20 above, looking at the place. For the builder
			// at (-25, 10, 0), the camera is at (-25, -10, 20) and looks along (0, 20, -20).
			camera.Position = place + new Vec3( 0, -20, 20 );
			camera.Direction = place - camera.Position;
			return MenuTests.Input( "click GameWindow\n" );
		}

		string MiniMap()
		{
			// Keeps the text after the minimap's header up to the next '[', which holds only the
			// minimap's own entries. The 0.04 s tick lets the minimap refresh, and the index [1]
			// throws if no minimap is shown.
			return MenuTests.Input( "tick 0.04\nscreen\n" ).Split( new string[] { "MiniMap [EMiniMap]" }, StringSplitOptions.None )[ 1 ].Split( '[' )[ 0 ];
		}

		[Fact]
		public void TheGameWindowShowsTheHudTheMinimapAndTheSpellButtonsThatCastForTheCreditsShown()
		{
			string screen = MenuTests.Input( "screen\n" );
			Assert.Matches( "  GameWindow \\[EControl\\]\n    CaptureTheFlag \\[ECaptureTheFlagDisplayManager\\] \\(hidden\\).*\n(.*\n)*    MiniMap \\[EMiniMap\\]" +
				"(.*\n)*    Spells \\[EQueuedConsumerButtonContainer\\](.*\n)*    Credits \\[EResourceCounter\\] \"100/100\"(.*\n)*  MessageBoxWindow", screen );
			Assert.Same( GameMap.Instance.GameWindow, ScreenControlManager.Instance.Controls[ "GameWindow" ] );

			// spell#0 is SpawnRunner, the base's first spell, so clicking it spawns one runner and
			// spends 10 credits.
			screen = MenuTests.Input( "tick 6\nclick GameWindow/Spells/spell#0/Button\ntick 0.04\nscreen\n" );
			Assert.Single( playerBase.SpawnedUnits );
			Assert.Contains( "Credits [EResourceCounter] \"90/100\"", screen );
			// The bar's inner control is checked by its coordinates: (0.957 - 0.781) / (0.977 -
			// 0.781) = 0.176 / 0.196, about 0.9, which matches 90 of 100 credits.
			Assert.Matches( "CreditsBar \\[EResourceBar\\] at \\(0.781 0.957 0.977 0.99\\)\n      \\(unnamed\\) \\[EControl\\] at \\(0.781 0.957 0.957 0.99\\)", screen );

			// A cap: the HUD shows.
			Unit runner = playerBase.SpawnedUnits[ 0 ];
			// Standing on the dwarves' stand takes their flag, and the next move onto the elves'
			// stand caps it, which shows the HUD.
			runner.Position = dwarvesStand.Position;
			MenuTests.Input( "tick 0.1\n" );
			runner.Position = elvesStand.Position;
			Assert.Contains( "CaptureTheFlag [ECaptureTheFlagDisplayManager] at", MenuTests.Input( "tick 0.1\nscreen\n" ) );
			Assert.Equal( 1, elvesStand.Caps );

			// The window goes with the map.
			Assert.DoesNotContain( "GameWindow", MenuTests.Input( "click MessageBoxWindow/OK\ntick 4\nscreen\n" ) );
		}

		[Fact]
		public void AClickedUnitIsSelectedOrTakesTheActiveSpellAndABuildersSpellBuildsWhereTheMapIsClickedWhileTheMinimapMarksThePlaces()
		{
			MenuTests.Input( "tick 6\n" );
			// Reads UnitFeedback's private channel group by reflection. Only the channels added
			// after `before` count as this test's sounds.
			List<VirtualChannel> played = Run.Field<ChannelGroup>( typeof( Modules.UnitFeedback ), "channelGroup" ).channels;
			int before = played.Count;
			Unit runner = Create<Unit>( "Runner", elves, new Vec3( 0, -10, 0 ) );
			( (OrderableAI)runner.Intellect ).Order = new MoveAI.MoveOrder( dwarvesStand );
			// Selecting the runner plays its Ordered sound, then its Selected sound, in the order
			// the list is compared.
			ClickAt( runner.Position );
			Assert.Same( runner, GameMap.Instance.GameTypeHandler.EmphasizedObject );
			Assert.Equal( new[] { "Sounds/tone.wav", "Sounds/tone.ogg" }, played.GetRange( before, played.Count - before ).ConvertAll( c => c.CurrentSound.Name ) );

			// A spell on a target from its button: the unit clicked takes it.
			MenuTests.Input( "click GameWindow/Spells/spell#1/Button\ntick 0.1\n" );
			// With Haste (spell#1) active, this click hands the runner a Hasted influence, which
			// shows up among its children.
			ClickAt( runner.Position );
			Assert.Contains( runner.Children, e => e.Type.Name == "Hasted" );

			// The builder selected, its spell joins the base's; its button starts the choice of a place.
			ClickAt( builder.Position );
			// With the builder selected, its BuildTower joins the base's two spells as spell#2.
			// While a place is being chosen, the minimap shows a conditional icon.
			MenuTests.Input( "tick 0.1\nclick GameWindow/Spells/spell#2/Button\ntick 0.04\n" );
			Assert.Contains( "Runner: conditional icon", MiniMap() );
			// Escape ends the choice and clears the icon.
			MenuTests.Input( "key Escape\n" );
			Assert.DoesNotContain( "conditional icon", MiniMap() );
			// A right mouse press ends the choice just as Escape does.
			MenuTests.Input( "click GameWindow/Spells/spell#2/Button\ntick 0.04\nmousedown Right\n" );
			Assert.DoesNotContain( "conditional icon", MiniMap() );

			MenuTests.Input( "click GameWindow/Spells/spell#2/Button\ntick 0.04\n" );
			// The tower stands exactly at the clicked point, and the choice ends after the build.
			ClickAt( new Vec3( -10, 10, 0 ) );
			Unit tower = (Unit)new List<Entity>( Map.Instance.Children ).Find( e => e.Type.Name == "Tower" );
			Assert.Equal( new Vec3( -10, 10, 0 ), tower.Position );
			Assert.Null( SpellConstructBuilding.ChoosingBuildingPlace );
			Assert.DoesNotContain( "conditional icon", MiniMap() );
		}

		[Fact]
		public void TheMinimapShowsTheFlagBearerInTheEnemysColourAndTheChildrenOfAnObject()
		{
			// At the origin the runner has no "Runner:" entry on the minimap. Once it stands on
			// the dwarves' stand it bears their flag and is listed in red (1 0 0 1), the dwarves'
			// colour. The base's entry lists its spells as its children.
			Unit runner = Create<Unit>( "Runner", elves, Vec3.Zero );
			Assert.DoesNotContain( "\"Runner:", MiniMap() );
			runner.Position = dwarvesStand.Position;
			Assert.Contains( "Runner: FlagBearer (1 0 0 1)", MiniMap() );
			Assert.Contains( "Base: SpawnRunner Haste (1 1 1 1)", MiniMap() );
		}
	}
}
