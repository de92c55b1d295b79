using System;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;

namespace Game
{
	/// <summary>
	/// How the camera that shows the map behaves. Attached to the control that shows the map (its
	/// owner), the handler gets the app's ticks and the owner's renders and mouse moves, and listens
	/// to the input's actions; it is detached when the map is destroyed.
	/// </summary>
	public abstract class CameraTypeHandler
	{
		static Degree fov;

		EControl owner;
		Entity map;

		/// <summary>The field of view of the game's camera; 0: the map's.</summary>
		public static Degree Fov
		{
			get { return fov; }
		}

		public void SetAttached( EControl owner )
		{
			SetDetached();
			this.owner = owner;
			map = Map.Instance;
			if( map != null )
				map.Destroying += OnMapDestroying;
			EngineApp.Instance.Tick += Owner_Tick;
			owner.RenderUI += Owner_RenderUI;
			owner.MouseMove += Owner_MouseMove;
			GameEntities.Input.AddListener( this );
			OnOwnerAttach( owner );
		}

		public void SetDetached()
		{
			if( owner == null )
				return;
			if( map != null )
				map.Destroying -= OnMapDestroying;
			EngineApp.Instance.Tick -= Owner_Tick;
			owner.RenderUI -= Owner_RenderUI;
			owner.MouseMove -= Owner_MouseMove;
			GameEntities.Input.RemoveListener( this );
			owner = null;
			map = null;
		}

		void Owner_Tick( float delta )
		{
			OnTick( owner, delta );
		}

		void Owner_RenderUI( EControl sender, GuiRenderer renderer )
		{
			OnRender( sender, renderer );
		}

		void Owner_MouseMove( EControl sender )
		{
			OnMouseMove( sender );
		}

		protected virtual void OnOwnerAttach( EControl owner )
		{
		}

		protected virtual void OnMapDestroying( Entity map )
		{
			SetDetached();
		}

		protected virtual void OnTick( EControl owner, float delta )
		{
		}

		protected virtual void OnRender( EControl owner, GuiRenderer renderer )
		{
		}

		protected virtual void OnMouseMove( EControl owner )
		{
		}

		/// <summary>Puts the camera back to where it starts; true when it did.</summary>
		public virtual bool ResetCamera( string value )
		{
			return false;
		}
	}
}
