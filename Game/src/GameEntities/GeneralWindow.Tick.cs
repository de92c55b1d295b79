using Engine.UISystem;

namespace GameEntities
{
	/// <summary>
	/// A window of the game's own: it raises <see cref="Tick"/> at each step of the screen and
	/// keeps the time it has been on the screen.
	/// </summary>
	public partial class GeneralWindow : EControl
	{
		public delegate void TickDelegate( EControl sender, float delta );

		float time;

		public event TickDelegate Tick;

		/// <summary>The seconds stepped since the window was attached.</summary>
		protected float Time
		{
			get { return time; }
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			time = 0;
		}

		protected override void OnTick( float delta )
		{
			base.OnTick( delta );
			time += delta;
			if( Tick != null )
				Tick( this, delta );
		}
	}
}
