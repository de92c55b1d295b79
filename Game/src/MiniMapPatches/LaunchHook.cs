/*
 * Forces minimap icons to be drawn while a building place is being chosen, for the life of each
 * launched map. The static constructor hooks map launch. Each launch adds the icon handler to the
 * minimap and ties its removal to the map instance's Destroying event, so the handler is detached
 * when that map is destroyed.
 */
using System.Runtime.CompilerServices;
using Engine;
using GameEntities;
using Engine.EntitySystem;
using Engine.MapSystem;
using GameCommon;
using Engine.UISystem;


namespace MiniMapPatches {
    [GameCommon.Initializable]
    class LaunchHook {
	private static GameMap.LaunchedDelegate launchedHandler;
	private static EMiniMap.DrawConditionalIconDelegate drawIconHandler;

	[MethodImpl(MethodImplOptions.NoInlining)]
	static LaunchHook() { if (launchedHandler == null ) launchedHandler = OnMapLaunched; GameMap.Launched += launchedHandler; }

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void OnMapLaunched( GameMap map ) {
	    var state = new DestroyHandlerState ();
	    if (drawIconHandler == null) {
		drawIconHandler = OnDrawConditionalIcon;
	    }
	    // The handler is cached in a static field, so the delegate removed in OnEntityDestroying
	    // is the same one added here.
	    state.drawHandler = drawIconHandler ;

	    AddDrawIconHandler ( state.drawHandler ) ;
	    AddDestroyingHandler ( GetMapInstance() , new Entity.DestroyingDelegate ( state.OnEntityDestroying ) ) ;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void OnDrawConditionalIcon ( MapObject mapObject, ref bool draw ) {
	    if ( SpellConstructBuilding.ChoosingBuildingPlace == null ) {
		return;
	    }

	    // The first chosen object is excluded. Every other object gets draw set to true, and draw
	    // is never set to false here.
	    if ( SpellConstructBuilding.ChoosingBuildingPlace [ 0 ] == mapObject ) {
		return;
	    }

	    draw = true ;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AddDrawIconHandler ( object handler ) {
	    EMiniMap.DrawConditionalIcon += ( EMiniMap.DrawConditionalIconDelegate ) handler;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static object GetMapInstance () {
	    return GameMap.Instance;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal static void AddDestroyingHandler ( object entity, object handler ) {
	    (( Entity ) entity).Destroying += ( Entity.DestroyingDelegate ) handler;
	}

	private sealed class DestroyHandlerState {
	    public object drawHandler;

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public void OnEntityDestroying ( Entity entity ) {
		// Runs when the map entity is destroyed and detaches the handler added on that launch.
		RemoveDrawIconHandler ( drawHandler );
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    internal static void RemoveDrawIconHandler ( object handler ) {
		EMiniMap.DrawConditionalIcon -= ( EMiniMap.DrawConditionalIconDelegate ) handler;
	    }
	}
    }
}
