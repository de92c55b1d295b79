/*
 * Abstract base for windows shown after a map. Attaching turns off the background map and mouse
 * relative mode, then runs the base attach followed by the default attach.
 */
namespace GameSpecific
{
	public abstract class PostMapWindow : ContinueOnlyWindow
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected PostMapWindow()
		{
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Each read creates a new main menu window instead of reusing one.
				return new MainMenuWindow();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void OnAttach()
		{
			CreateBackgroundMap = false;
			Engine.EngineApp.Instance.MouseRelativeMode = false;
			base.OnAttach();
			OnDefaultAttach();
		}
	}
}
