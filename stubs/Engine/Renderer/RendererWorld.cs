// Engine stand-in: the renderer's world as data: its default camera.
using System;

namespace Engine.Renderer
{
	public class RendererWorld
	{
		static RendererWorld instance = new RendererWorld();
		Camera defaultCamera = new Camera();

		public static RendererWorld Instance { get { return instance; } }

		public Camera DefaultCamera { get { return defaultCamera; } }
	}
}
