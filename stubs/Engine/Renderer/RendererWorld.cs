// Engine stand-in: the renderer's world as data: the render system (no device: not Direct3D, no
// shader model, so materials build their fixed-function techniques), the scene manager's fog event,
// the default viewport with its compositors, and the default camera.
using System;
using System.Collections.Generic;

namespace Engine.Renderer
{
	public class RenderSystem
	{
		static RenderSystem instance = new RenderSystem();

		public static RenderSystem Instance { get { return instance; } }

		public bool IsDirect3D()
		{
			return false;
		}

		public bool HasShaderModel3()
		{
			return false;
		}
	}

	public class SceneManager
	{
		public delegate void FogChangedDelegate( bool fogModeChanged );

		static SceneManager instance = new SceneManager();

		public static SceneManager Instance { get { return instance; } }

		/// <summary>Raised when the scene's fog changes (the stand-in's scene has no fog to change).</summary>
		public event FogChangedDelegate FogChanged;
	}

	public class CompositorInstance
	{
		public bool RealEnabled { get; set; }
	}

	public class Viewport
	{
		List<CompositorInstance> compositorInstances = new List<CompositorInstance>();

		public IList<CompositorInstance> CompositorInstances { get { return compositorInstances; } }
	}

	public class RendererWorld
	{
		static RendererWorld instance = new RendererWorld();
		Viewport defaultViewport = new Viewport();
		Camera defaultCamera = new Camera();

		public static RendererWorld Instance { get { return instance; } }

		public Viewport DefaultViewport { get { return defaultViewport; } }

		public Camera DefaultCamera { get { return defaultCamera; } }

		/// <summary>The time between two frames: the stand-in renders a frame at each step of the world.</summary>
		public float FrameRenderTimeStep { get { return Engine.EntitySystem.Entity.TickDelta; } }
	}
}
