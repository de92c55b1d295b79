/*
 * Hooks a mouse-down handler onto each button the base container adds and treats a spell as
 * possible when its IsPossible flag is set. On a left press of an enabled button, the handler
 * plays the click sound, then passes to the RTS handler's DoSpell the parent control's name minus
 * a prefix as long as a decoded constant.
 */
using Engine.FileSystem;
using Engine.MapSystem;
using Engine.Renderer;
using Engine.SoundSystem;
using Game;
using GameEntities;
using System.Runtime.CompilerServices;

namespace Engine.UISystem {
    [BaseTemplate]
    public class EConsumerButtonContainer : EConsumerButtonContainerBase {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EConsumerButtonContainer() {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClickAdd(EButton button) {
            button.MouseDown += this.Button_MouseDown;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool OnSpellIsPossible(Spell spell) {
            return spell.IsPossible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Button_MouseDown(EControl sender, EMouseButtons button) {
            // Disabled buttons and non-left presses return early, so neither sound nor spell
            // fires.
            if (!sender.Enable)
                return;
            if (button != EMouseButtons.Left)
                return;

            // The sound is created only when a path is set and that file exists.
            if (!string.IsNullOrEmpty(SoundClick) && VirtualFile.Exists(SoundClick)) {
                Sound sound = SoundWorld.Instance.SoundCreate(SoundClick, SoundMode.None);
                // A null sound is skipped at half volume's place, but the spell call below still
                // runs.
                if (sound != null)
                    SoundWorld.Instance.SoundPlay(sound, null, 0.5f);
            }

            ((RTSGameTypeHandler)GameMap.Instance.GameTypeHandler).DoSpell(sender.Parent.Name.Substring(StringCodec.DecodeBase64String("sRiUqyijbUtWNrxBoUZc_yCHWAdY4wd4WpJaHK9Ugkg=").Length));
        }
    }
}
