using Engine.Renderer;
using Engine.UISystem;
using GameEntities;

namespace MapScript
{
	/// <summary>The tests' map script: made when its map is launched, it shows a message box; its
	/// OK leaves the map.</summary>
	[GameCommon.Initializable]
	public class MapScript
	{
		public MapScript()
		{
			ScreenControlManager.Instance.Controls.Add( new MessageBoxWindow( "The arena's script runs.", "Arena",
				delegate( EButton sender ) { GameWorld.Instance.ExitMap(); }, HorizontalAlign.Center, VerticalAlign.Center,
				MessageBoxWindow.Attribute.OkButton ) );
		}
	}
}
