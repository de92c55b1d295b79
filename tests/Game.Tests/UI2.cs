using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Net;
using Bitmap = System.Drawing.Bitmap;
using Engine;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;
using EventSerialization;
using Game;
using GameEntities;
using Lidgren.Network;
using Xunit;

namespace Game.Tests
{
	/// <summary>A launched game map whose player plays a magician with a pool of mana (20 at most);
	/// the map is deleted after each test.</summary>
	public class ManaMap : IDisposable
	{
		public void Dispose()
		{
			if( GameMap.Instance != null )
				GameMap.Instance.SetShouldDelete();
			Input( "tick 0.04\n" );
		}

		public static ResourceRegenerator Launch( string spellTypes, string spells )
		{
			new EngineApp();
			foreach( Engine.Utils.TextBlock block in Run.Block( "type ManaMap\n{\n\tclass = GameMap\n}\n" +
				"type Mana\n{\n\tclass = Resource\n}\n" +
				"type ManaPool\n{\n\tclass = ResourceRegenerator\n\tresource = Mana\n\tresourceMax = 20\n}\n" + spellTypes +
				"type Wizard\n{\n\tclass = MagicianUnit\n\tspells = " + spells + "\n}\n" ).Children )
				EntityTypes.Instance.LoadType( block );
			GameMap map = (GameMap)Entities.Instance.Create( EntityTypes.Instance.GetByName( "ManaMap" ), null );
			MagicianUnit wizard = (MagicianUnit)Entities.Instance.Create( EntityTypes.Instance.GetByName( "Wizard" ), map );
			wizard.PostCreate();
			ResourceRegenerator pool = (ResourceRegenerator)Entities.Instance.Create( EntityTypes.Instance.GetByName( "ManaPool" ), map );
			pool.PostCreate();
			wizard.Attach( new MapObjectAttachedMapObject { MapObject = pool } );
			PlayerAvatar.AssociatedObject = wizard;
			map.PostCreate();
			return pool;
		}

		public static void Input( string commands )
		{
			EngineApp.Instance.Run( new StringReader( commands ) );
		}
	}

	public class SpellButtonTests : ManaMap
	{
		[Fact]
		public void AClickQueuesTheSpellWhichIsCastWhileTheResourceCoversTheQueue()
		{
			ResourceRegenerator pool = ManaMap.Launch( "type Fireball\n{\n\tclass = Spell\n\tresource = Mana\n\tresourceExpense = 8\n}\n", "Fireball" );
			ScreenControlManager.Instance.Controls.Add( new EQueuedConsumerButtonContainer { Name = "Spells" } );

			// The three clicks find the button enabled; the third spell would overdraw the pool: dropped.
			ManaMap.Input( "tick 0.04\nclick Spells/spell#0/Button\nclick Spells/spell#0/Button\nclick Spells/spell#0/Button\ntick 0.04\n" );
			Assert.Equal( 4, pool.Resource );

			// 4 left: the button is disabled and its clicks are not queued.
			ManaMap.Input( "click Spells/spell#0/Button\n" );
			pool.Resource = 20;
			ManaMap.Input( "tick 0.04\n" );
			Assert.Equal( 20, pool.Resource );
			Assert.True( ScreenControlManager.Instance.Controls[ "Spells/spell#0/Button" ].Enable );
		}
	}

	public class ResourceBarTests : ManaMap
	{
		[Fact]
		public void BarFillsTheOpaquePartOfItsTextureByTheResourceFractionAndTheCounterShowsIt()
		{
			string file = Path.Combine( VirtualFileSystem.ResourceDirectory, "Tests", "Bar10.png" );
			Directory.CreateDirectory( Path.GetDirectoryName( file ) );
			using( Bitmap bitmap = new Bitmap( 10, 2 ) )
			{
				for( int x = 2; x < 9; x++ )
					bitmap.SetPixel( x, 1, System.Drawing.Color.Red );
				bitmap.Save( file, System.Drawing.Imaging.ImageFormat.Png );
			}
			ResourceRegenerator pool = ManaMap.Launch( "", "" );
			ResourceType mana = (ResourceType)EntityTypes.Instance.GetByName( "Mana" );
			Texture texture = TextureManager.Instance.Load( "Tests/Bar10.png" );
			EResourceBar left = new EResourceBar { Resource = mana, BarTexture = texture };
			EResourceBar right = new EResourceBar { Resource = mana, BarTexture = texture, Align = EResourceBar.Alignment.Right };
			EResourceCounter counter = new EResourceCounter { Resource = mana, Text = "\"{0}/{1}\"" };
			foreach( EControl control in new EControl[] { left, right, counter } )
				ScreenControlManager.Instance.Controls.Add( control );

			// The texture is opaque from 0.2 to 0.9 across: a quarter of the pool fills to 0.2 + 0.7 / 4.
			pool.Resource = 5;
			ManaMap.Input( "tick 0.04\n" );
			Assert.Equal( 0.375f, left.Controls[ 0 ].Size.Value.X, 4 );
			Assert.Equal( new Rect( 0, 0, 0.375f, 1 ), left.Controls[ 0 ].BackTextureCoord );
			Assert.Equal( 1 - 0.275f, right.Controls[ 0 ].Position.Value.X, 4 );
			Assert.Equal( "5/20", counter.Text );

			// Empty and full stay 0 and 1.
			pool.Resource = 0;
			ManaMap.Input( "tick 0.04\n" );
			Assert.Equal( 0, left.Controls[ 0 ].Size.Value.X );
			pool.Resource = 20;
			ManaMap.Input( "tick 0.04\n" );
			Assert.Equal( 1, left.Controls[ 0 ].Size.Value.X );
			Assert.Equal( "20/20", counter.Text );
		}
	}

	public class FreeCameraTests : ManaMap
	{
		[Fact]
		public void TheCameraOfALaunchedMapMovesZoomsKeepsInTheMapsRangesCentresAndResets()
		{
			new EngineApp();
			AspectRatio.Normalize( EngineApp.Instance.ScreenGuiRenderer.AspectRatio );
			new Simulation();
			EntityTypes.Instance.LoadType( Run.Block( "type CameraMap\n{\n\tclass = GameMap\n}\n" ).Children[ 0 ] );
			GameMap map = (GameMap)Entities.Instance.Create( EntityTypes.Instance.GetByName( "CameraMap" ), null );
			map.Camera_Free_DistanceRange = new Range( 10, 50 );
			map.PostCreate();
			// As the launch attaches it to the map's game window and turns the game's input on after its countdown.
			FreeCameraTypeHandler camera = FreeCameraTypeHandler.Instance;
			camera.SetAttached( ScreenControlManager.Instance );
			GameEntities.Input.Enabled = true;

			// Reset: at the top of the distance range, turned to 90 degrees, half way up the angle range (30 to 80).
			Assert.Equal( new Vec3( 0, 0, 50 ), camera.Position );
			Assert.True( camera.Direction.Equals( new SphereDir( MathFunctions.PI / 2, MathFunctions.DegToRad( 55 ) ).GetVector(), 0.0001f ) );

			// It looks down, against the direction, and Forward goes where it looks. At the top of the range a
			// move that also lifts is cut whole.
			ManaMap.Input( "keydown W\ntick 0.5\nkeydown Q\ntick 0.5\nkeyup W\nkeyup Q\n" );
			Vec3 looks = RendererWorld.Instance.DefaultCamera.Direction;
			Assert.True( looks.Z < 0 && looks.Y < 0 );
			Assert.InRange( camera.Position.Y, -10.1f, -9.9f );
			Assert.Equal( 50, camera.Position.Z );

			// Zooming in goes down along the direction, not below the range.
			ManaMap.Input( "keydown R\ntick 10\nkeyup R\n" );
			Assert.Equal( 10, camera.Position.Z, 4 );

			// Moving right for long with the boost stops at the map's centre offset (100).
			ManaMap.Input( "keydown D\nkeydown Shift\ntick 3\nkeyup D\nkeyup Shift\n" );
			Assert.Equal( -100, camera.Position.X );

			// The mouse at the top edge scrolls forward.
			float y = camera.Position.Y;
			ManaMap.Input( "mouse 0.5 0.01\ntick 0.1\nmouse 0.5 0.5\n" );
			Assert.True( camera.Position.Y < y );

			// Centred on a point: it is in the middle of the screen after the next frame.
			camera.CenterOn( new Vec3( -60, 30, 0 ) );
			ManaMap.Input( "tick 0.04\n" );
			Camera view = RendererWorld.Instance.DefaultCamera;
			Ray ray = view.GetCameraToViewportRay( new Vec2( 0.5f, 0.5f ) );
			Assert.True( ray.GetPointOnRay( -ray.Origin.Z / ray.Direction.Z ).Equals( new Vec3( -60, 30, 0 ), 0.01f ) );

			// Held, the middle button turns the mouse to relative mode (from the second step): moves turn the camera.
			ManaMap.Input( "mousedown Middle\ntick 0.1\nmouse 0.25 0\nmouseup Middle\ntick 0.04\n" );
			Assert.Equal( MathFunctions.PI / 2 + 0.25f, SphereDir.FromVector( camera.Direction ).Horizontal, 4 );
			Assert.False( EngineApp.Instance.MouseRelativeMode );

			ManaMap.Input( "key Home\n" );
			Assert.Equal( 50, camera.Position.Z );
		}
	}

	/// <summary>A game with a message display and a chat box on its screen.</summary>
	public class ChatGame : GameInstance
	{
		public bool Pump()
		{
			NetPeer peer = (NetPeer)Network.Peer;
			NetMessageType type;
			NetConnection sender;
			peer.ReadMessage( new NetBuffer(), out type, out sender );
			return peer.Connections.Count != 0 && peer.Connections[ 0 ].Status == NetConnectionStatus.Connected;
		}

		public void ShowChat( string userData )
		{
			UserDataBlock.Set( this, new List<object[]> { new object[] { userData } } );
			ScreenControlManager.Instance.Controls.Add( new EMessageDisplay { Name = "Messages" } );
			ScreenControlManager.Instance.Controls.Add( new EChatBox { Name = "Chat" } );
		}

		public string Input( string commands )
		{
			EngineApp.Instance.Run( new StringReader( commands ) );
			return ScreenControlManager.Instance.Controls[ "Chat" ].Controls[ 0 ].Text;
		}

		/// <summary>The texts that the message display drew in the next step.</summary>
		public string Messages()
		{
			string screen = Run.Captured( () => EngineApp.Instance.Run( new StringReader( "tick 0.04\nscreen\n" ) ) );
			List<string> shown = new List<string>();
			foreach( Capture text in Regex.Match( screen, "\n  Messages \\[EMessageDisplay\\][^\n]*\n((    text \"[^\n]*\n)*)" ).Groups[ 2 ].Captures )
				shown.Add( text.Value.Trim() );
			return string.Join( ", ", shown );
		}
	}

	public class ChatBoxTests
	{
		[Fact]
		public void AMessageTypedAndSentShowsInBothGamesInTheSendersColourAndComesBackFromTheHistory()
		{
			AppDomain[] domains = new AppDomain[ 2 ];
			ChatGame[] games = new ChatGame[ 2 ];
			int[] ports = new int[ 2 ];
			try
			{
				for( int n = 0; n < 2; n++ )
				{
					domains[ n ] = AppDomain.CreateDomain( "Chat" + n, null, AppDomain.CurrentDomain.SetupInformation );
					games[ n ] = (ChatGame)domains[ n ].CreateInstanceAndUnwrap( typeof( ChatGame ).Assembly.FullName, typeof( ChatGame ).FullName );
					ports[ n ] = games[ n ].Start();
				}
				games[ 0 ].Connect( ports[ 1 ] );
				for( int n = 0; n < 500 && !( games[ 0 ].Pump() & games[ 1 ].Pump() ); n++ )
					System.Threading.Thread.Sleep( 20 );
				for( int n = 0; n < 2; n++ )
				{
					games[ n ].LaunchMap();
					games[ n ].ShowChat( "**Red*" + ( n == 0 ? "Ann*0 1 0 1" : "Bob" ) );
				}

				// Return opens the box, with the sender's name; Return sends.
				Assert.Equal( "Ann_hi", games[ 0 ].Input( "tick 0.04\nkey Return\ntext hi\n" ) );
				Assert.Equal( "Ann_", games[ 0 ].Input( "key Return\n" ) );
				for( int n = 0; n < 20 && games[ 1 ].Messages() == ""; n++ )
					games[ 1 ].Input( "tick 0.04\n" );
				Assert.Equal( "text \"Ann_hi\"", games[ 0 ].Messages() );
				Assert.Equal( "text \"Ann_hi\"", games[ 1 ].Messages() );

				// Up brings the last message back.
				Assert.Equal( "Ann_hi", games[ 0 ].Input( "key Return\nkey Up\n" ) );
			}
			finally
			{
				foreach( AppDomain domain in domains )
					if( domain != null )
						AppDomain.Unload( domain );
			}
		}
	}
}
