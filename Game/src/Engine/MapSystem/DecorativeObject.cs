/*
 * Entity subclass that exposes a read-only DecorativeObjectType and logs a fatal message from its
 * constructor.
 */
using System;
using System.ComponentModel;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;

using Engine.Renderer;
using Engine.Utils;

namespace Engine.MapSystem
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class DecorativeObject : Entity
    {
        [TypeField()]
        private DecorativeObjectType type;
        
        internal DecorativeObject()
        {
            // This is the class's only constructor, so every creation of the entity reaches this
            // fatal log call.
            Log.Fatal("DecorativeObject: Creation of entity is forbidden.");
        }


        public DecorativeObjectType Type
        {
            get { return type; }
        }
        
    }

}
