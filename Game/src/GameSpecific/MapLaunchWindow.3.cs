#region Using Directives
using Engine.Renderer;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.UISystem;
using GameCommon;

using Engine;
using Engine.MathEx;
using Engine.FileSystem;
using Engine.MathEx;
using GameEntities;
#endregion

namespace GameSpecific
{
}
