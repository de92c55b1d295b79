using System.Collections.Generic;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;

namespace GameHooks
{
    partial class GameMapLauncher
    {
        private sealed partial class ParticleEmitterContext
        {
            /// <summary>
            /// Keeps the particle systems attached to the dynamic object at the object's age: each
            /// system runs from the start time it was attached with plus the object's life time, and
            /// each emitter emits (at the rate it was attached with) only while that time is within
            /// its duration, or within a later duration after each repeat delay. A duration of 0 does
            /// not end; the upper bounds of the ranges are taken.
            /// </summary>
            public void OnTick( Entity entity )
            {
                List<ParticleState> states = (List<ParticleState>)particleList;
                float lifeTime = GetLifeTime( entity );
                foreach( MapObjectAttachedObject attached in (IList<MapObjectAttachedObject>)GetAttachedObjects( entity ) )
                {
                    MapObjectAttachedParticle particle = attached as MapObjectAttachedParticle;
                    if( particle == null || GetParticleSystem( particle ) == null )
                        continue;
                    object system = GetParticleSystem( particle );
                    IList<ParticleEmitter> emitters = (IList<ParticleEmitter>)GetEmitters( system );
                    // One state an emitter, in the emitters' order, made when the system is first seen.
                    List<ParticleState> systemStates = states.FindAll( s => s.mapObject == particle && s.particleSystem == system );
                    if( systemStates.Count == 0 )
                    {
                        foreach( ParticleEmitter emitter in emitters )
                        {
                            ParticleState state = new ParticleState();
                            state.mapObject = particle;
                            state.particleSystem = system;
                            state.startTime = GetStartTime( particle );
                            state.emissionRate = GetEmissionRate( emitter );
                            systemStates.Add( state );
                        }
                        states.AddRange( systemStates );
                    }
                    float time = systemStates.Count != 0 ? systemStates[ 0 ].startTime + lifeTime : lifeTime;
                    SetStartTime( particle, time );
                    for( int n = 0; n < emitters.Count && n < systemStates.Count; n++ )
                    {
                        float duration = GetDuration( emitters[ n ] ).Maximum;
                        float repeatDelay = GetRepeatDelay( emitters[ n ] ).Maximum;
                        bool emitting = duration <= 0 || time < duration || ( repeatDelay > 0 && time % ( duration + repeatDelay ) < duration );
                        SetEmissionRate( emitters[ n ], emitting ? systemStates[ n ].emissionRate : 0 );
                    }
                }
            }
        }
    }
}
