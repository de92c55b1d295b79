/*
 * Wraps single engine members in static methods that take and return plain object, casting each
 * argument to its engine type inside the call, so callers never name those types directly.
 * Together they cover reading and setting an intellect's faction, finding an entity type by name
 * or building one from a class name, creating an entity under a parent and calling its PostCreate,
 * giving a unit an intellect, and setting the player avatar's object. Each method is marked
 * NoInlining so it stays a separate call.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using Engine;
using Engine.EntitySystem;
using Engine.MathEx;
using Engine.MapSystem;
using Engine.Renderer;

using Engine.PhysicsSystem;
using Engine.Utils;
using GameEntities;


namespace Modules.CaptureTheFlag
{

    public partial class CaptureTheFlagProductionBuildingAI : AI
    {
        private sealed partial class EngineCalls
        {
            /// <summary>
            /// The casts here and below throw InvalidCastException when an argument holds the wrong
            /// engine type.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetFaction(object intellect)
            {
                return ((Intellect)intellect).Faction;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetPlayerAvatarObject(object unit)
            {
                // A null argument passes the cast and reaches the static setter as null.
                PlayerAvatar.AssociatedObject = (Unit)unit;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetEntityTypes()
            {
                return EntityTypes.Instance;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
            {
                return System.Type.GetTypeFromHandle(handle);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetMemberName(object member)
            {
                return ((MemberInfo)member).Name;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetEntityTypeByName(object entityTypes, object name)
            {
                return ((EntityTypes)entityTypes).GetByName((string)name);
            }

            /// <summary>
            /// The ClassInfo this returns is the type CreateType casts its third argument to, so
            /// the value can be passed straight on.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetClassInfo(object entityTypes, object className)
            {
                return ((EntityTypes)entityTypes).GetClassInfoByEntityClassName((string)className);
            }

            /// <summary>
            /// ManualCreateType gets the name as a string and the class info as
            /// EntityTypes.ClassInfo.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object CreateType(object entityTypes, object name, object classInfo)
            {
                return ((EntityTypes)entityTypes).ManualCreateType((string)name, (EntityTypes.ClassInfo)classInfo);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetEntities()
            {
                return Entities.Instance;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetParent(object entity)
            {
                return ((Entity)entity).Parent;
            }

            /// <summary>
            /// Type must be an EntityType and parent an Entity; a null parent passes the cast and
            /// is handed to Create as null.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object CreateEntity(object entities, object type, object parent)
            {
                return ((Entities)entities).Create((EntityType)type, (Entity)parent);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void PostCreate(object entity)
            {
                ((Entity)entity).PostCreate();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetFaction(object intellect, object faction)
            {
                ((Intellect)intellect).Faction = (FactionType)faction;
            }

            /// <summary>
            /// The intellect argument must be an Intellect or null for the cast to succeed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetIntellect(object unit, object intellect)
            {
                ((Unit)unit).Intellect = (Intellect)intellect;
            }
        }
    }
}
