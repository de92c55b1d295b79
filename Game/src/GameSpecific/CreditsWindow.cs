/*
 * Builds a scrolling credits screen from the text file GUI/Credits.txt. On attach it starts the
 * credits music, clones a section-title prototype and an item prototype from the loaded GUI, and
 * creates one title control per block of lines, with each following line added as an item inside
 * that title. All spacing is taken from the positions of pairs of prototype controls in the
 * layout. A render callback then moves the whole container up each frame and sends it back to the
 * bottom once the last item has left the screen.
 */
using System;
using System.IO;
using System.Text;
using Engine;
using Engine.EntitySystem;
using Engine.Renderer;
using Engine.UISystem;
using Engine.MapSystem;
using Engine.Utils;
using Engine.FileSystem;
using Engine.MathEx;
using GameCommon;

namespace GameSpecific
{
	public class CreditsWindow : DefaultMenuWindow
	{
		protected override string GUI
		{
			get { return "GUI/CreditsWindow.gui"; }
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get { return new MainMenuWindow(); }
		}

		protected override Pair<HorizontalAlign, VerticalAlign> AnimationAlignment
		{
			get { return new Pair<HorizontalAlign, VerticalAlign>(HorizontalAlign.Right, VerticalAlign.Center); }
		}

		protected override void OnAttach()
		{
			base.OnAttach();

			// start music here so it starts at very beginning of croll
			GameMusic.MusicPlay("Sounds/Music/Credits.ogg", true);

			OnDefaultAttach();

			// Captured by the render callback below; it stays null if no item line was read, and
			// then the credits never wrap around.
			EControl lastControl = null;

			try
			{
				EControl itemPrototype = (EControl)window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype"].Controls["MenuItemPrototype"].Clone();
				EControl middlePrototype = (EControl)window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype"].Clone();
				EControl.ScaleValue position = window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype2"].Position;
				EControl.ScaleValue middlePosition = window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype"].Position;
				// composedPosition is the gap between the two title prototypes minus the second
				// item's offset; for example, titles at Y 0.2 and 0.6 with the second item at 0.1
				// give 0.3 on Y.
				Vec2 composedPosition = position.Value - middlePosition.Value;
				EControl.ScaleValue item2Position = window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype"].Controls["MenuItemPrototype2"].Position;
				composedPosition = composedPosition - item2Position.Value;
				Vec2 itemPosition = window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype"].Controls["MenuItemPrototype"].Position.Value;
				// deltaYOffset is the step between consecutive item lines, taken from the two item
				// prototypes.
				Vec2 deltaYOffset = window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype"].Controls["MenuItemPrototype2"].Position.Value -
					window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype"].Controls["MenuItemPrototype"].Position.Value;
				Vec2 beginningPos = window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype"].Position.Value;

				// The layout prototypes are detached and unnamed; only the clones made above serve
				// as templates.
				window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype"].SetShouldDetach();
				window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype"].Name = "";
				window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype2"].SetShouldDetach();
				window.Controls["WindowPrototype"].Controls["MiddleMenuPrototype2"].Name = "";
				Vec2 currentOffset = beginningPos;
				bool isTitle = true;
				int controlIndex = -1;
				using (StreamReader file = new StreamReader(VirtualFile.Open("GUI/Credits.txt"), Encoding.UTF8))
				using (StringReader reader = new StringReader(file.ReadToEnd()))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						// A blank line ends a section, so the next non-empty line becomes a title.
						if (string.IsNullOrEmpty(line))
						{
							isTitle = true;
							continue;
						}

						if (isTitle)
						{
							controlIndex++;

							try
							{
								// Places the new title below the previous one: the previous
								// title's position plus its last item's position plus
								// composedPosition. For the first title, or whenever the lookup or
								// lastControl fails, the exception is swallowed and currentOffset
								// keeps its value, which is beginningPos for the first title.
								Vec2 offset = window.Controls["WindowPrototype"].Controls["MenuNamePrototype" + (controlIndex - 1)].Position.Value;

								currentOffset = offset + lastControl.Position.Value + composedPosition;
							}
							catch (Exception)
							{
							}

							EControl title = (EControl)middlePrototype.Clone();
							title.Text = line;
							title.Position = new EControl.ScaleValue(EControl.ScaleType.Screen, currentOffset);
							window.Controls["WindowPrototype"].Controls.Add(title);
							title.Name = "MenuNamePrototype" + controlIndex;
							isTitle = false;
							// Items are children of the title, so their offsets restart from the
							// item prototype's position relative to it.
							currentOffset = itemPosition;
						}
						else
						{
							// we add a new control each new line
							EControl item = (EControl)itemPrototype.Clone();
							item.Text = line;
							item.Position = new EControl.ScaleValue(EControl.ScaleType.Screen, currentOffset);
							window.Controls["WindowPrototype"].Controls["MenuNamePrototype" + controlIndex].Controls.Add(item);
							lastControl = item;
							currentOffset = currentOffset + deltaYOffset;
						}
					}
				}
			}
			catch (Exception e)
			{
				// A failure finding prototypes or reading the file is only logged; any controls
				// already added stay on screen.
				Log.Warning("Credits: {0}", e.Message);
			}

			RenderUI += delegate(EControl sender, GuiRenderer renderer)
			{
				Vec2 position = window.Controls["WindowPrototype"].Position.Value;
				// Moves up by 0.1 screen units per second of frame time; once the last item is
				// above the top edge, the container jumps back to Y 1.0 and the credits loop.
				position = position - 0.1f * RendererWorld.Instance.FrameRenderTimeStep * Vec2.YAxis;
				if (lastControl != null && lastControl.GetScreenPosition().Y < -0.005f)
				{
					position.Y = 1.0f;
				}
				window.Controls["WindowPrototype"].HorizontalAlign = HorizontalAlign.Left;
				window.Controls["WindowPrototype"].VerticalAlign = VerticalAlign.Top;
				window.Controls["WindowPrototype"].Position = new EControl.ScaleValue(EControl.ScaleType.Screen, position);
			};
		}
	}
}
