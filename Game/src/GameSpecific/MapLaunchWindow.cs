using GameEntities;
using Engine.UISystem;
using Engine.Renderer;
using Engine.SoundSystem;
using Engine;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Utils;
using Engine.FileSystem;

namespace GameSpecific
{
	///<summary>
	/// handles the a map launch process including selection of map, faction and difficulty
	///</summary>
	public abstract partial class MapLaunchWindow : FileBrowsingWindow
	{
		protected MapLaunchWindow() 
		{
		}
	}
}
