// Engine stand-in: Engine.SoundSystem.EditorSoundUITypeEditor, the property-grid editor that picks a
// sound file (an attribute target only: the stand-in has no property grid of its own).
using System.Drawing.Design;

namespace Engine.SoundSystem
{
	public class EditorSoundUITypeEditor : UITypeEditor
	{
	}
}
