using Engine;
using Engine.FileSystem;
using Engine.EntitySystem;
using Engine.Renderer;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Utils;
using System.ComponentModel;

namespace GameCommon
{
	/// <summary>
	/// Base template for shader materials (Diffuse, Specular, Emission, Cubemap reflections, Normal mapping, Parallax mapping).
	/// </summary>
	public partial class ShaderBaseMaterial : HighLevelMaterial
	{
		[TypeConverter( typeof( ExpandableObjectConverter ) )]
		public partial class AnimationItem
		{
			/// <summary>
			/// Back-reference to the transform this animation belongs to; set only through the
			/// internal constructor, so every item is created by its owning transform.
			/// </summary>
			internal TransformItem Owner;
			Vec2 scrollSpeed;
			Vec2 scrollRound;
			float rotateSpeed;

			/// <summary>
			/// Internal so only code in this assembly can create items.
			/// </summary>
			internal AnimationItem( TransformItem owner )
			{
				Owner = owner;
			}
		}
	}
}
