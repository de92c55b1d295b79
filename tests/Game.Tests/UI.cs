/*
 * Checks custom UI controls, the debug overlay, materials and a property editor by building them
 * on a fresh EngineApp, ticking the app with text commands and reading screen rectangles, fields
 * or screen dumps. The expandable-control tests share CenteredFrame, a 512 by 384 pixel frame in
 * the middle of the screen, and Slot, which builds border controls sized and placed in fractions
 * of that frame. A tick lets the frame stretch those slots to the screen edges. Private state is
 * reached by reflection where no public member shows it. The editor tests swap ResourceUtils'
 * picker delegate for a scripted chooser and restore it afterwards.
 */
using System;
using System.ComponentModel;
using Bitmap = System.Drawing.Bitmap;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using Engine;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;
using Engine.Utils;
using GameCommon;
using Xunit;

namespace Game.Tests
{
	public class AutoSizeableButtonTests
	{
		[Fact]
		public void AttachedButtonTakesTheSizeOfItsCaptionOnlyWithAutoSize()
		{
			new EngineApp();
			// Only the first button has AutoSize; both get the same caption.
			EAutoSizeableButton button = new EAutoSizeableButton { Text = "Play", AutoSize = true };
			EAutoSizeableButton fixedButton = new EAutoSizeableButton { Text = "Play" };
			ScreenControlManager.Instance.Controls.Add( button );
			ScreenControlManager.Instance.Controls.Add( fixedButton );

			Font font = EngineApp.Instance.ScreenGuiRenderer.DefaultFont;
			// Auto-sizing sets the size in pixels; the expected width is the caption's length
			// divided by 4/3, and the expected height is the font's.
			Assert.Equal( EControl.ScaleType.Pixel, button.Size.Type );
			Assert.Equal( font.GetTextLength( "Play" ) / ( 4f / 3f ), button.GetScreenSize().X, 4 );
			Assert.Equal( font.Height, button.GetScreenSize().Y, 4 );
			// Without AutoSize the size is left as it was, which here is the whole screen.
			Assert.Equal( new Vec2( 1, 1 ), fixedButton.GetScreenSize() );
		}
	}

	public class ExpandableControlTests
	{
		/// <summary>
		/// Position and size are fractions of the parent; with these alignments a position of -1 or
		/// 1 puts the slot just outside the frame on that side.
		/// </summary>
		static EControl Slot( HorizontalAlign horizontal, VerticalAlign vertical, Vec2 position, Vec2 size )
		{
			return new EControl { HorizontalAlign = horizontal, VerticalAlign = vertical,
				Position = new EControl.ScaleValue( EControl.ScaleType.Parent, position ),
				Size = new EControl.ScaleValue( EControl.ScaleType.Parent, size ) };
		}

		static EExpandableControl CenteredFrame()
		{
			new EngineApp();
			AspectRatio.Normalize( EngineApp.Instance.ScreenGuiRenderer.AspectRatio );
			// 512 by 384 pixels, centred: on the starting screen it spans 0.25 to 0.75 across, as
			// the asserts below depend on.
			EExpandableControl frame = new EExpandableControl { HorizontalAlign = HorizontalAlign.Center, VerticalAlign = VerticalAlign.Center,
				Size = new EControl.ScaleValue( EControl.ScaleType.Pixel, new Vec2( 512, 384 ) ) };
			ScreenControlManager.Instance.Controls.Add( frame );
			return frame;
		}

		[Fact]
		public void BorderSlotsReachTheScreenEdgesAtTheNextFrameAndAfterAResize()
		{
			EExpandableControl frame = CenteredFrame();
			frame.Left = Slot( HorizontalAlign.Right, VerticalAlign.Top, new Vec2( -1, 0 ), new Vec2( 0.1f, 1 ) );
			frame.Right = Slot( HorizontalAlign.Left, VerticalAlign.Top, new Vec2( 1, 0 ), new Vec2( 0.1f, 1 ) );
			frame.Top = Slot( HorizontalAlign.Left, VerticalAlign.Bottom, new Vec2( 0, -1 ), new Vec2( 1, 0.1f ) );
			// The bottom slot is assigned twice; the replaced one must leave the frame's children
			// by the next tick.
			EControl oldBottom = Slot( HorizontalAlign.Left, VerticalAlign.Top, new Vec2( 0, 1 ), new Vec2( 1, 0.1f ) );
			frame.Bottom = oldBottom;
			frame.Bottom = Slot( HorizontalAlign.Left, VerticalAlign.Top, new Vec2( 0, 1 ), new Vec2( 1, 0.1f ) );
			// Before any tick the slot is still a tenth of the frame's width beside it: 0.25 -
			// 0.05 = 0.2.
			Assert.Equal( 0.2f, frame.Left.GetScreenRectangle().Left, 4 );

			// One tick stretches each slot from the frame to its screen edge: the left one now
			// spans 0 to 0.25.
			EngineApp.Instance.Run( new StringReader( "tick 0.04\n" ) );
			Assert.DoesNotContain( oldBottom, frame.Controls );
			Assert.Equal( 0, frame.Left.GetScreenRectangle().Left, 4 );
			Assert.Equal( 0.25f, frame.Left.GetScreenRectangle().Right, 4 );
			Assert.Equal( 1, frame.Right.GetScreenRectangle().Right, 4 );
			Assert.Equal( 0, frame.Top.GetScreenRectangle().Top, 4 );
			Assert.Equal( 1, frame.Bottom.GetScreenRectangle().Bottom, 4 );

			// A larger screen leaves the frame smaller in screen terms: the slots grow again.
			EngineApp.Instance.Run( new StringReader( "resize 2048 1536\ntick 0.04\n" ) );
			// At 2048 pixels the 512-pixel frame is a quarter of the width, centred at 0.375 to
			// 0.625, so the left slot now reaches 0.375.
			Assert.Equal( 0.375f, frame.Left.GetScreenRectangle().Right, 4 );
			Assert.Equal( 0, frame.Left.GetScreenRectangle().Left, 4 );
			Assert.Equal( 1, frame.Bottom.GetScreenRectangle().Bottom, 4 );
		}

		[Fact]
		public void TiledSlotGrowsByAnOddNumberOfWholeTiles()
		{
			// A 16 by 16 PNG is written into the resources so the texture manager has a real tile
			// to load.
			string file = Path.Combine( VirtualFileSystem.ResourceDirectory, "Tests", "Tile16.png" );
			Directory.CreateDirectory( Path.GetDirectoryName( file ) );
			using( Bitmap bitmap = new Bitmap( 16, 16 ) )
				bitmap.Save( file, System.Drawing.Imaging.ImageFormat.Png );

			EExpandableControl frame = CenteredFrame();
			EControl left = Slot( HorizontalAlign.Right, VerticalAlign.Top, new Vec2( -1, 0 ), new Vec2( 0.1f, 1 ) );
			left.BackTexture = TextureManager.Instance.Load( "Tests/Tile16.png" );
			left.BackTextureTile = true;
			// With tiling and SizeByBackTexture, the expansion sizes the slot in whole 16-pixel
			// tiles and then clears the flag.
			left.SizeByBackTexture = true;
			frame.Left = left;
			EngineApp.Instance.Run( new StringReader( "tick 0.04\n" ) );

			// 256 pixels reach the screen's edge: 16 tiles, rounded up to 17.
			Assert.False( left.SizeByBackTexture );
			Assert.Equal( EControl.ScaleType.Pixel, left.Size.Type );
			Assert.Equal( new Vec2( 17 * 16, 16 ), left.Size.Value );
			// 17 tiles are 272 pixels, more than the 256 to the edge, yet the slot's right edge
			// still sits at the frame, 0.25.
			Assert.Equal( 0.25f, left.GetScreenRectangle().Right, 4 );
		}
	}

	public class DebugInfoTests
	{
		[Fact]
		public void OverlayShowsTheLast18MessagesAndComesBackWhenRemoved()
		{
			new EngineApp();
			// Clearing the private values field drops messages left in this static manager by
			// earlier tests.
			typeof( DebugInfoManager ).GetField( "values", BindingFlags.Static | BindingFlags.NonPublic ).SetValue( null, null );
			DebugInfoManager.StaticDebugInfo += () => "static";
			// Twenty messages, of which the overlay keeps the last 18.
			for( int n = 1; n <= 20; n++ )
				DebugInfoManager.DebugInfo = "message " + n;

			string screen = Run.Captured( () => EngineApp.Instance.Run( new StringReader( "tick 0.04\nscreen\n" ) ) );
			Assert.Contains( "[DebugOverlayControl]", screen );
			// The static text comes first, then the numbered messages starting at 3.
			Assert.Contains( "text \"static\"\n    text \"3: message 3\"\n", screen );
			Assert.Contains( "text \"20: message 20\"\n", screen );
			Assert.DoesNotContain( "2: message 2", screen );

			// The overlay is the only screen control.
			EControl overlay = ScreenControlManager.Instance.Controls[ 0 ];
			ScreenControlManager.Instance.Controls.Remove( overlay );
			// 0.9 seconds after removal it is still gone; another 0.2 seconds brings it back.
			EngineApp.Instance.Run( new StringReader( "tick 0.9\n" ) );
			Assert.Equal( 0, ScreenControlManager.Instance.Controls.Count );
			screen = Run.Captured( () => EngineApp.Instance.Run( new StringReader( "tick 0.2\nscreen\n" ) ) );
			Assert.Contains( "text \"20: message 20\"\n", screen );
		}
	}

	public class MaterialTests
	{
		[Fact]
		public void WaterPlaneBuildsItsFixedPipelineMaterialAgainOnFogChangesUntilDeleted()
		{
			new EngineApp();
			// The bare WaterPlane class with no settings, so its material is built from defaults.
			EntityType type = EntityTypes.Instance.LoadType( Run.Block( "type Water\n{\n\tclass = WaterPlane\n}\n" ).Children[ 0 ] );
			WaterPlane water = (WaterPlane)Entities.Instance.Create( type, null );
			water.PostCreate();
			HighLevelMaterial material = (HighLevelMaterial)typeof( WaterPlane ).GetField( "material", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( water );

			Assert.True( material.IsBaseMaterialInitialized() );
			// One technique with one fixed-function pass: a set ambient, black diffuse and no
			// vertex program parameters.
			Pass pass = Assert.Single( Assert.Single( material.BaseMaterial.Techniques ).Passes );
			Assert.Equal( new ColorValue( 0.2f, 0.5f, 0.8f ), pass.Ambient );
			Assert.Equal( new ColorValue( 0, 0, 0 ), pass.Diffuse );
			Assert.Null( pass.VertexProgramParameters );

			// FogChanged is read from the scene manager's event field and raised by hand; with no
			// subscribers left the field is null and the call does nothing.
			Action<bool> fogChanged = fogModeChanged => Run.Field<SceneManager.FogChangedDelegate>( SceneManager.Instance, "FogChanged" )?.Invoke( fogModeChanged );
			fogChanged( true );
			// Raising it rebuilds the base material, so the pass is a new object.
			Assert.NotSame( pass, Assert.Single( Assert.Single( material.BaseMaterial.Techniques ).Passes ) );

			// After deletion and a tick the material is freed, and a fog change no longer brings
			// it back.
			water.SetShouldDelete();
			EngineApp.Instance.Run( new StringReader( "tick 0.04\n" ) );
			Assert.False( material.IsBaseMaterialInitialized() );
			fogChanged( true );
			Assert.False( material.IsBaseMaterialInitialized() );
		}

		[Fact]
		public void ShaderBaseMaterialFallsBackToAFixedFunctionPassWithItsLayers()
		{
			new EngineApp();
			ShaderBaseMaterial material = new ShaderBaseMaterial();
			// Without a shader the base material gets a fixed-function pass built from the
			// material's own properties.
			material.UpdateBaseMaterial();
			Pass pass = Assert.Single( Assert.Single( material.BaseMaterial.Techniques ).Passes );
			Assert.Equal( material.DiffuseScale, pass.Ambient );
			Assert.Equal( new ColorValue( 1, 1, 1 ), pass.Diffuse );
			Assert.Equal( material.SpecularShininess, pass.Shininess );
			Assert.True( pass.DepthWrite );
			// No maps are set, so the pass has no texture units.
			Assert.Empty( Run.Field<System.Collections.Generic.List<TextureUnitState>>( pass, "textureUnitStates" ) );

			// A new texture rebuilds the material; the emission layer is added on top, and its
			// scale is inverted (an axis of 0 stays 0) and centred by the scroll.
			material.EmissionMap.Transform.Scale = new Vec2( 0.5f, 0 );
			material.EmissionMap.Texture = "Glow.png";
			pass = Assert.Single( Assert.Single( material.BaseMaterial.Techniques ).Passes );
			Assert.Equal( new ColorValue( 0, 0, 0 ), pass.SelfIllumination );
			TextureUnitState unit = Assert.Single( Run.Field<System.Collections.Generic.List<TextureUnitState>>( pass, "textureUnitStates" ) );
			Assert.Equal( "Glow.png", Run.Field<string>( unit, "textureName" ) );
			Assert.Equal( LayerBlendOperation.Add, Run.Field<LayerBlendOperation>( unit, "colorOperation" ) );
			// Scale 0.5 inverts to 2 and 0 stays 0; the scroll values match -(1 - scale) / 2 of
			// the set scale: 0.5 gives -0.25 and 0 gives -0.5.
			Assert.Equal( new Vec2( 2, 0 ), unit.TextureScale );
			Assert.Equal( new Vec2( -0.25f, -0.5f ), unit.TextureScroll );
		}
	}

	public class FileBrowsingEditorTests
	{
		class Settings
		{
			/// <summary>
			/// Three properties with the editor: one with two extensions, one with none, one with
			/// an extension and a display name.
			/// </summary>
			[Editor( typeof( FileBrowsingEditor ), typeof( UITypeEditor ) )]
			[FileBrowsingEditor.Extension( "ogg", "wav" )]
			public string Music { get; set; }

			[Editor( typeof( FileBrowsingEditor ), typeof( UITypeEditor ) )]
			public string Any { get; set; }

			[Editor( typeof( FileBrowsingEditor ), typeof( UITypeEditor ) )]
			[FileBrowsingEditor.Extension( "map" ), DisplayName( "Start map" )]
			public string Map { get; set; }
		}

		/// <summary>
		/// Carries only the property descriptor; every other member returns null or does nothing.
		/// </summary>
		class Context : ITypeDescriptorContext
		{
			public PropertyDescriptor PropertyDescriptor { get; set; }
			public IContainer Container { get { return null; } }
			public object Instance { get { return null; } }
			public void OnComponentChanged() { }
			public bool OnComponentChanging() { return true; }
			public object GetService( Type serviceType ) { return null; }
		}

		static object Edit( string property, object value, string[] offered, Func<string[], string> choose )
		{
			PropertyDescriptor descriptor = TypeDescriptor.GetProperties( typeof( Settings ) )[ property ];
			UITypeEditor editor = (UITypeEditor)descriptor.GetEditor( typeof( UITypeEditor ) );
			// The picker delegate is static, so the old one is kept and restored in the finally
			// block even if editing throws.
			ResourceUtils.DoUITypeEditorEditValueDelegateType old = ResourceUtils.DoUITypeEditorEditValueDelegate;
			ResourceUtils.DoUITypeEditorEditValueDelegate = delegate( string type, ref string name, Predicate<string> filter )
			{
				// The editor's filter picks from the offered list; choose gets what passes, and
				// returning null acts as Cancel and leaves name unchanged.
				string chosen = choose( Array.FindAll( offered, filter ) );
				if( chosen == null )
					return false;
				name = chosen;
				return true;
			};
			try
			{
				// EditValue gets no service provider and returns either the chosen file or the
				// value passed in.
				return editor.EditValue( new Context { PropertyDescriptor = descriptor }, null, value );
			}
			finally
			{
				ResourceUtils.DoUITypeEditorEditValueDelegate = old;
			}
		}

		[Fact]
		public void PickerOffersOnlyTheFilesOfThePropertysExtensions()
		{
			// Besides matching files, the list holds a name with a trailing .bak and an empty
			// name, neither of which matches.
			string[] files = { "Sounds/Theme.ogg", "Sounds/Click.wav", "Maps/Arena.map", "Sounds/Theme.ogg.bak", "" };
			string[] accepted = null;
			// The chooser records what it was offered and takes the second entry.
			Assert.Equal( "Sounds/Click.wav", Edit( "Music", "Sounds/Theme.ogg", files, found => ( accepted = found )[ 1 ] ) );
			Assert.Equal( new[] { "Sounds/Theme.ogg", "Sounds/Click.wav" }, accepted );

			// Cancelled: the value stays. Without an Extension attribute no file is offered.
			Assert.Equal( "Sounds/Theme.ogg", Edit( "Music", "Sounds/Theme.ogg", files, found => null ) );
			Assert.Equal( "x", Edit( "Any", "x", files, found => { Assert.Empty( found ); return null; } ) );
			// A property shown under another name offers its own extensions.
			Assert.Equal( "Maps/Arena.map", Edit( "Map", "", files, found => Assert.Single( found ) ) );
		}
	}
}
