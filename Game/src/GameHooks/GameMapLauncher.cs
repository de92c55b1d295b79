/*
 * Adds per-entity tracking to every Dynamic entity created after a map launches. The static
 * constructor subscribes OnMapLaunched to GameMap.Launched. Each launch subscribes OnCreateEntity
 * to the engine's entity-creation event, and arranges for that subscription to be removed when the
 * launched map is being destroyed. OnCreateEntity gives each new Dynamic its own
 * ParticleEmitterContext, holding an empty list of ParticleState records, and attaches that
 * context's OnTick to the entity's Tick event. The static helpers take and return plain object
 * values and cast them to engine types, so an argument of the wrong type throws
 * InvalidCastException.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using GameCommon;
using GameEntities;

namespace GameHooks
{
    [Initializable]
    partial class GameMapLauncher
    {
        /// <summary>
        /// Cached delegate, so the static constructor subscribes one reusable instance.
        /// </summary>
        static GameMap.LaunchedDelegate launchedHandler;
        /// <summary>
        /// One instance is shared across all launches, so the -= in CreateHandlerHolder matches a
        /// delegate added by the += in OnMapLaunched.
        /// </summary>
        static Entities.CreateDeleteEntityDelegate createEntityHandler;

        private sealed partial class ParticleEmitterContext
        {
            /// <summary>
            /// Per-entity storage, set in OnCreateEntity to a List&lt;ParticleState&gt;. It is
            /// typed object, so readers must cast it back.
            /// </summary>
            public object particleList;

            /// <summary>
            /// Each helper below casts its object argument to one engine type and reads or writes a
            /// single property.
            /// </summary>
            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static object GetAttachedObjects( object mapObject )
            {
                return ( (MapObject)mapObject ).AttachedObjects;
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static float GetStartTime( object particle )
            {
                return ( (MapObjectAttachedParticle)particle ).StartTime;
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static void SetStartTime( object particle, float startTime )
            {
                ( (MapObjectAttachedParticle)particle ).StartTime = startTime;
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static object GetParticleSystem( object particle )
            {
                return ( (MapObjectAttachedParticle)particle ).ParticleSystem;
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static object GetEmitters( object particleSystem )
            {
                return ( (ParticleSystem)particleSystem ).Emitters;
            }

            /// <summary>
            /// Duration and RepeatDelay come back as Range values, not single floats.
            /// </summary>
            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static Range GetDuration( object emitter )
            {
                return ( (ParticleEmitter)emitter ).Duration;
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static float GetLifeTime( object dynamicObject )
            {
                return ( (Dynamic)dynamicObject ).LifeTime;
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static Range GetRepeatDelay( object emitter )
            {
                return ( (ParticleEmitter)emitter ).RepeatDelay;
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static float GetEmissionRate( object emitter )
            {
                return ( (ParticleEmitter)emitter ).EmissionRate;
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static void SetEmissionRate( object emitter, float emissionRate )
            {
                ( (ParticleEmitter)emitter ).EmissionRate = emissionRate;
            }
        }

        /// <summary>
        /// Element type of particleList: a map object and its particle system, paired with a start
        /// time and an emission rate.
        /// </summary>
        class ParticleState
        {
            public object mapObject;
            public object particleSystem;
            public float startTime;
            public float emissionRate;
        }

        /// <summary>
        /// Keeps the creation-event delegate, so the map's Destroying callback can unsubscribe the
        /// delegate its launch added.
        /// </summary>
        private sealed class CreateHandlerHolder
        {
            public object createHandler;

            [MethodImpl( MethodImplOptions.NoInlining )]
            public void OnEntityDestroying( Entity entity )
            {
                // Looks up Entities.Instance again when the map is destroyed, instead of keeping
                // the instance used when subscribing.
                RemoveCreateEntityHandler( GetEntitiesInstance(), createHandler );
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static object GetEntitiesInstance()
            {
                return Entities.Instance;
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            internal static void RemoveCreateEntityHandler( object entities, object handler )
            {
                ( (Entities)entities ).CreateEntity -= (Entities.CreateDeleteEntityDelegate)handler;
            }
        }

        /// <summary>
        /// The null check reuses the cached delegate. A static constructor runs at most once, so
        /// Launched gets one subscription from here.
        /// </summary>
        static GameMapLauncher()
        {
            if( launchedHandler == null )
                launchedHandler = new GameMap.LaunchedDelegate( OnMapLaunched );
            GameMap.Launched += launchedHandler;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        static void OnMapLaunched( GameMap map )
        {
            // A new holder per launch ties one unsubscribe to each map. Without it the creation
            // handler would outlive the map, and later launches would stack subscriptions, running
            // OnCreateEntity several times per entity.
            CreateHandlerHolder holder = new CreateHandlerHolder();
            if( createEntityHandler == null )
                createEntityHandler = new Entities.CreateDeleteEntityDelegate( OnCreateEntity );
            holder.createHandler = createEntityHandler;
            AddCreateEntityHandler( GetEntitiesInstance(), holder.createHandler );
            AddDestroyingHandler( map, new Entity.DestroyingDelegate( holder.OnEntityDestroying ) );
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        static void OnCreateEntity( Entity entity )
        {
            // Non-Dynamic entities get no context and no tick handler.
            if( !( entity is Dynamic ) )
                return;
            // Each Dynamic gets its own context and list, so no state is shared between entities.
            // The list is assigned before OnTick is attached.
            ParticleEmitterContext context = new ParticleEmitterContext();
            context.particleList = new List<ParticleState>();
            AddTickHandler( entity, new Entity.TickDelegate( context.OnTick ) );
        }

        /// <summary>
        /// Same lookup as CreateHandlerHolder.GetEntitiesInstance, used here when subscribing.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        internal static object GetEntitiesInstance()
        {
            return Entities.Instance;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        internal static void AddCreateEntityHandler( object entities, object handler )
        {
            ( (Entities)entities ).CreateEntity += (Entities.CreateDeleteEntityDelegate)handler;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        internal static void AddDestroyingHandler( object entity, object handler )
        {
            ( (Entity)entity ).Destroying += (Entity.DestroyingDelegate)handler;
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        internal static void AddTickHandler( object entity, object handler )
        {
            ( (Entity)entity ).Tick += (Entity.TickDelegate)handler;
        }
    }
}
