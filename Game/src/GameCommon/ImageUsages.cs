/*
 * Declares an empty abstract base class with no members.
 */
using Engine;
using Engine.UISystem;
using Engine.MapSystem;

namespace GameCommon
{
    public abstract class ImageUsages
    {
    }
}
