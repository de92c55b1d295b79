/*
 * Routes a clicked button to the options item containing it, so each item handles its own button
 * press.
 */
using Engine;
using Engine.Renderer;
using Engine.Utils;
using Engine.MathEx;
using Engine.SoundSystem;
using Engine.UISystem;
using Engine.MapSystem;
using GameEntities;
using GameCommon;

namespace GameSpecific
{
	/// <summary>
	/// Window for options.
	/// </summary>
	public partial class OptionsWindow : DefaultMenuWindow
	{
		/// <summary>
		/// The sender's direct parent must be an OptionItem, or the cast throws.
		/// </summary>
		static void Button_Click( EButton sender )
		{
			( (OptionItem)sender.Parent ).ButtonClicked();
		}
	}
}
