/*
 * A menu window that releases relative mouse mode when attached, and restores it on continue, then
 * detaches only after its animation finishes.
 */
using System.Runtime.CompilerServices;
using Engine.Utils;
using GameEntities;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;
using Engine.FileSystem;
using Engine;

namespace GameSpecific
{
	public abstract class ContinueOnlyWindow : DefaultMenuWindow
	{
		[MethodImpl( MethodImplOptions.NoInlining )]
		protected ContinueOnlyWindow()
		{
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		protected override void OnAttach()
		{
			base.OnAttach();

			if( EngineApp.Instance.MouseRelativeMode )
				EngineApp.Instance.MouseRelativeMode = false;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public override bool Exit( string value )
		{
			// Only a null or empty value forwards to Continue with a decoded argument; every call
			// returns true regardless.
			if( string.IsNullOrEmpty( value ) )
				Continue( StringCodec.DecodeBase64Text( "MQA=" ) );
			return true;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public override bool Continue( string value )
		{
			EngineApp.Instance.MouseRelativeMode = true;
			// Detaching is deferred to the animation callback so the window stays up while it
			// plays.
			ShowAnimation( OnContinueAnimationFinished );
			return true;
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		void OnContinueAnimationFinished()
		{
			SetShouldDetach();
		}
	}
}
