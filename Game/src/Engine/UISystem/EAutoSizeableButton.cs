/*
 * Makes a button that can resize itself to fit its text. When it is attached outside the resource
 * editor, it measures the text with its own font or the screen renderer's default font,
 * translating the text first if localization is set. Clone also copies each child control's size
 * onto the matching child of the clone.
 */
using System.ComponentModel;
using Engine;
using Engine.UISystem;
using Engine.Renderer;
using Engine.MathEx;

namespace Engine.UISystem
{
	[BaseTemplate]
	public class EAutoSizeableButton : EButton
	{
		static EAutoSizeableButton()
		{
		}

		#region Properties
		public enum NullableBool
		{
			Default,
			True,
			False
		}

		bool autoSize;

		[DefaultValue( false )]
		[Category( "Auto Sizeable Button" )]
		[SerializeAttribute]
		public bool AutoSize
		{
			get { return autoSize; }
			set { autoSize = value; }
		}

		/// <summary>
		/// Held as object and cast back to the renderer's Font type on every read.
		/// </summary>
		object font;

		[Category( "Auto Sizeable Button" )]
		[SerializeAttribute]
		public Engine.Renderer.Font Font
		{
			get { return (Engine.Renderer.Font)font; }
			set { font = value; }
		}

		NullableBool supportLocalization;

		[Category( "Auto Sizeable Button" )]
		[SerializeAttribute]
		[DefaultValue( NullableBool.True )]
		public NullableBool SupportLocalization
		{
			// Only True routes the text through translation; Default and False both measure the
			// raw text.
			get { return supportLocalization; }
			set { supportLocalization = value; }
		}
		#endregion

		protected override void OnAttach()
		{
			base.OnAttach();

			if( EngineApp.Instance.IsResourceEditor )
				return;

			// The handler runs once right away, so the size is computed at attach time only.
			EControl.DefaultEventDelegate handler = null;
			handler = delegate( EControl control )
				{
					if( AutoSize )
					{
						// The width is the text length divided by the aspect ratio, and the height
						// is the font height; both are then scaled by the pixel offset for one
						// screen unit.
						Size = new ScaleValue( ScaleType.Pixel, new Vec2( ( Font ?? EngineApp.Instance.ScreenGuiRenderer.DefaultFont ).GetTextLength(
							SupportLocalization == NullableBool.True ? LanguageManager.Instance.Translate( "System", Text ) : Text ) /
							EngineApp.Instance.ScreenGuiRenderer.AspectRatio, ( Font ?? EngineApp.Instance.ScreenGuiRenderer.DefaultFont )
							.Height ) * ScreenControlManager.Instance.GetOffsetByTypeFromLocal( ScaleType.Pixel, 1.0f / ScreenControlManager.Instance.GetScreenSize() ) );
					}
				};
			handler( this );
		}

		public override object Clone()
		{
			EControl clone = (EControl)base.Clone();

			// Children are matched by index, so the clone must have at least as many children as
			// this control, in the same order.
			for( int n = 0; n < Controls.Count; n++ )
			{
				clone.Controls[ n ].Size = Controls[ n ].Size;
			}

			return clone;
		}
	}
}
