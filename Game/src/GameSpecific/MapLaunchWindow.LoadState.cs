/*
 * Carries one load request through its two stages. OnShowAnimation runs when the show animation
 * calls back. It records the launch settings, starts replay recording, finds a preview image and
 * hides the window. It then adds a full-screen preview whose image PreviewFadeIn fades in each
 * frame while game input is off. OnMapLaunched runs when the map has launched. It attaches the
 * game window, input and camera, builds the countdown text box over a black overlay showing the
 * same PreviewTexture, and lets CountdownFade run it. Destroying the map tears all of this down.
 */
namespace GameSpecific;

using System.Collections.Generic;
using System.IO;
using Engine;
using Engine.FileSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;
using GameEntities;

public abstract partial class MapLaunchWindow : FileBrowsingWindow
{
    private sealed partial class LoadState
    {
        public void OnMapLaunched(GameMap e)
        {
            OverlayReference overlayHolder = new OverlayReference();
            // The handler removes itself first, so it serves only this launch.
            GameMap.Launched -= LaunchedHandler;

            // The map's game window, below the countdown and the script's boxes: the game's camera and
            // rules take the player's mouse and keys in it; it goes with the map.
            EControl gameWindow = ControlDeclarationManager.Instance.CreateControl("GUI/GameWindow.gui");
            // The map's game type handler must be an RTSGameTypeHandler; the cast throws
            // otherwise.
            RTSGameTypeHandler rules = (RTSGameTypeHandler)e.GameTypeHandler;
            e.GameWindow = gameWindow;
            ScreenControlManager.Instance.Controls.Add(gameWindow);
            Game.FreeCameraTypeHandler.Instance.SetAttached(gameWindow);
            gameWindow.MouseDown += rules.GameWindow_MouseDown;
            GameEntities.Input.AddListener(rules);

            EControl display = new EControl();
            display.Name = StringCodec.DecodeBase64Text("RABpAHMAcABsAGEAeQA=");
            display.HorizontalAlign = HorizontalAlign.Center;
            display.VerticalAlign = VerticalAlign.Center;

            ETextBox textBox = new ETextBox();
            // Published through CountdownTextBox so that code outside this method can reach the
            // text box.
            CountdownTextBox = textBox;
            textBox.Font = FontManager.Instance.LoadFont(EngineApp.Instance.ScreenGuiRenderer.DefaultFont.Name, 1f);
            textBox.TextColor = new ColorValue(1f, 0f, 0f);
            textBox.MouseCover = true;
            textBox.TopMost = true;
            textBox.Controls.Add(display);

            // A black, opaque overlay sized to the aspect-corrected screen. Its single child shows
            // PreviewTexture, which OnShowAnimation set; if no image was found there, the picture
            // is empty.
            EControl overlay = new EControl();
            overlayHolder.Overlay = overlay;
            overlay.Controls.Add(new EControl());
            overlay.BackColor = new ColorValue(0f, 0f, 0f, 1f);
            overlay.Position = new EControl.ScaleValue(EControl.ScaleType.Screen, AspectRatio.Correct(new Vec2(0f, 0f), false));
            overlay.Size = new EControl.ScaleValue(EControl.ScaleType.Screen, AspectRatio.Correct(new Rect(0f, 0f, 1f, 1f), false).GetSize());

            EControl picture = overlay.Controls[0];
            picture.HorizontalAlign = HorizontalAlign.Center;
            picture.VerticalAlign = VerticalAlign.Center;
            picture.SizeByBackTexture = true;
            picture.BackTexture = (Texture)PreviewTexture;

            display.Controls.Add(overlay);
            ScreenControlManager.Instance.Controls.Add(textBox);

            // The fade starts at zero frames and zero shown seconds with a 5-second length. It is
            // driven by every screen RenderUI and reaches the overlay through the holder object.
            CountdownFade fade = new CountdownFade();
            fade.Overlay = overlayHolder;
            fade.State = this;
            fade.Request = Request;
            fade.Frames = 0;
            fade.Seconds = 5f;
            fade.SecondsShown = 0;
            EControl.RenderUIDelegate render;
            // The delegate is kept in a local so the Destroying handler below can unsubscribe this
            // exact instance.
            fade.RenderHandler = render = new EControl.RenderUIDelegate(fade.OnRenderUI);
            ScreenControlManager.Instance.RenderUI += render;
            // The map's window and its countdown go with it.
            e.Destroying += delegate
            {
                rules.DropBuildingPlace("");
                GameEntities.Input.RemoveListener(rules);
                gameWindow.SetShouldDetach();
                ScreenControlManager.Instance.RenderUI -= render;
                textBox.SetShouldDetach();
            };
        }

        public void OnShowAnimation()
        {
            LoadRequest launch = Request;
            MapLaunchWindow window = launch.Owner;
            string mapPath = launch.FileName;

            // The display name and the path are joined by a '\0' so both can be split back apart.
            MapLaunchWindow.Map = string.Concat(window.DisplayName(mapPath), '\0', mapPath);

            MapLaunchSettings settings = MapLaunchWindow.Settings;
            // The array takes Settings' length, but only the first two entries are copied.
            MapLaunchWindow.LaunchedDifficulty = new int[settings.Difficulty.Length];
            for (int i = 0; i < 2; i++)
            {
                MapLaunchWindow.LaunchedDifficulty[i] = settings.Difficulty[i];
                if (MapLaunchWindow.Colors.Count > 0)
                {
                    MapLaunchWindow.Factions[MapLaunchWindow.Faction[i]].Color = (ColorValue)MapLaunchWindow.Colors[settings.Color[i]][0];
                }
                string playerName = window.GetPlayerName(i);
                // A null name from GetPlayerName leaves the existing entry unchanged.
                if (playerName != null)
                {
                    ((List<string>)MapLaunchWindow.playerNames)[i] = playerName;
                }
            }

            // In computer-versus-computer games the player has no faction. Otherwise the player
            // takes faction 0, and the profile's display name (empty if null) replaces name 0 set
            // in the loop above.
            if (MapLaunchWindow.ComputerVsComputer)
            {
                PlayerAvatar.Faction = null;
            }
            else
            {
                PlayerAvatar.Faction = MapLaunchWindow.Factions[MapLaunchWindow.Faction[0]];
                ((List<string>)MapLaunchWindow.playerNames)[0] = ((ProfilesWindow.CurrentProfile.DisplayName == null) ? "" : ProfilesWindow.CurrentProfile.DisplayName);
            }

            MainMenuWindow.ResultWindow = window.ResultWindow;
            window.DetachWindow = null;
            // Replays neither load extension assemblies nor start a new recording. When recording,
            // the human player's name is passed as is and the others are translated.
            if (!(window is ReplaysWindow))
            {
                window.LoadExtensionAssemblies(Path.GetDirectoryName(mapPath));
                List<string> texts = new List<string>();
                for (int j = 0; j < 2; j++)
                {
                    texts.Add(MapLaunchWindow.ComputerVsComputer || j != 0 ? LanguageManager.Instance.Translate(string.Empty, MapLaunchWindow.Identity(MapLaunchWindow.PlayerName[j])) : MapLaunchWindow.PlayerName[j]);
                }
                ReplaysWindow.StartRecording(mapPath, MapLaunchWindow.CapsToWin, texts[0], texts[1], settings.Color[0], settings.Color[1], MapLaunchWindow.Faction[0]);
            }

            PreviewReference preview = new PreviewReference();
            EControl previewControl = new EControl();
            preview.Preview = previewControl;
            previewControl.Controls.Add(new EControl());
            EControl previewImage = previewControl.Controls[0];

            string[] extensions = new string[]
            {
                "",
                StringCodec.DecodeBase64Text("dABnAGEA"),
                StringCodec.DecodeBase64Text("ZABkAHMA"),
                "",
                StringCodec.DecodeBase64Text("YgBtAHAA"),
                StringCodec.DecodeBase64Text("ZwBpAGYA"),
                StringCodec.DecodeBase64Text("cABzAGQA"),
                StringCodec.DecodeBase64Text("aABkAHIA")
            };
            // Stops at the first candidate that yields a texture. The result goes to
            // PreviewTexture for OnMapLaunched.
            foreach (string extension in extensions)
            {
                string imagePath = Path.GetDirectoryName(mapPath) + "" + extension;
                if (VirtualFile.Exists(imagePath))
                {
                    previewImage.BackTexture = TextureManager.Instance.Load(imagePath);
                }
                if (previewImage.BackTexture != null)
                {
                    break;
                }
            }
            PreviewTexture = previewImage.BackTexture;

            window.Visible = false;
            previewControl.BackColor = new ColorValue(0f, 0f, 0f, 0f);
            previewControl.Position = new EControl.ScaleValue(EControl.ScaleType.Screen, AspectRatio.Correct(new Vec2(0f, 0f), false));
            previewControl.Size = new EControl.ScaleValue(EControl.ScaleType.Screen, AspectRatio.Correct(new Rect(0f, 0f, 1f, 1f), false).GetSize());
            // The image starts fully transparent, so the fade-in raises its alpha from zero.
            previewImage.ColorMultiplier = new ColorValue(1f, 1f, 1f, 0f);
            previewImage.HorizontalAlign = HorizontalAlign.Center;
            previewImage.VerticalAlign = VerticalAlign.Center;
            previewImage.SizeByBackTexture = true;
            ScreenControlManager.Instance.Controls.Add(previewControl);

            PreviewFadeIn fadeIn = new PreviewFadeIn();
            fadeIn.Preview = preview;
            fadeIn.State = this;
            fadeIn.Request = Request;
            // Game input is off while the preview fades in.
            GameEntities.Input.Enabled = false;
            fadeIn.Frames = 0;
            EControl.RenderUIDelegate render;
            fadeIn.RenderHandler = render = new EControl.RenderUIDelegate(fadeIn.OnRenderUI);
            // The fade is driven by the preview control's own RenderUI, not the screen manager's.
            previewControl.RenderUI += render;
        }

        /// <summary>
        /// Boxes the overlay control so LoadState and the countdown fade can share it.
        /// </summary>
        private sealed class OverlayReference
        {
            public object Overlay;
        }

        private sealed partial class PreviewFadeIn
        {
            public object Preview;

            public object State;

            public object Request;

            public int Frames;

            public object RenderHandler;
        }
    }
}
