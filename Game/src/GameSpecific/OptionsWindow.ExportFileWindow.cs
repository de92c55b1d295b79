/*
 * Handles the save click of an export dialog by writing the options window's static controls text
 * to FilePath, overwriting any existing file. It then plays the options window's show animation
 * and marks Control for detaching once that animation ends.
 */
namespace GameSpecific
{
	public partial class OptionsWindow : DefaultMenuWindow
	{
		private partial class ExportFileWindow : FileBrowsingWindow
		{
			private sealed class SaveButtonHandler
			{
				public string FilePath;
				public Engine.UISystem.EControl Control;

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				public void OnClick(Engine.UISystem.EButton button)
				{
					// A null button only skips the label change, and the file is still written.
					if (button != null)
					{
						button.Parent.Parent.Parent.Text = StringCodec.DecodeBase64Text("TwBLACcAZAA=");
					}

					System.IO.File.WriteAllText(FilePath, OptionsWindow.controls);
					((OptionsWindow)Control.Parent.Parent).ShowAnimation(OnShowAnimationFinished);
				}

				[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
				private void OnShowAnimationFinished()
				{
					Control.SetShouldDetach();
				}
			}
		}
	}
}
