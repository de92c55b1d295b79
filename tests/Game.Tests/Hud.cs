/*
 * Tests the capture-the-flag display manager and the particle launch hooks on a fresh CtfMap. The
 * constructor first runs Program.CreateModules, as the program's start does. The HUD test writes
 * its own message templates, adds the HUD and a message display, moves runners across the stands
 * while stepping the map, and checks the queued sounds, the shown texts and the caps counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.SoundSystem;
using Engine.UISystem;
using GameEntities;
using Modules.CaptureTheFlag;
using Xunit;

namespace Game.Tests
{
	/// <summary>The capture-the-flag HUD, the unit feedback and the map-launch hooks, with the modules
	/// constructed as the start constructs them.</summary>
	public class HudTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own map, and Dispose
		/// releases it.
		/// </summary>
		CtfMap ctf = new CtfMap();

		public HudTests()
		{
			Program.CreateModules();
		}

		public void Dispose()
		{
			ctf.Dispose();
		}

		[Fact]
		public void TheHudShowsTheFlagEventsQueuesTheirSoundsAndCountsTheCaps()
		{
			// The texts of the event messages, in the group and under the keys that the HUD names.
			string group = TextDecoder.DecodeBase64Unicode( "RQB2AGUAbgB0AE0AZQBzAHMAYQBnAGUAcwA=" );
			// Writing straight into the translation table fixes the templates the HUD formats. For
			// example, "{0} {1} dropped" becomes "Red Runner dropped", and "{1} capped at {0}"
			// becomes "Runner capped at Blue".
			Dictionary<KeyValuePair<string, string>, string> texts = LanguageManager.Instance.translations;
			texts[ new KeyValuePair<string, string>( group, TextDecoder.DecodeBase64Unicode( "RQBuAGUAbQB5AEYAbABhAGcARAByAG8AcABwAGUAZAA=" ) ) ] = "{0} {1} dropped";
			texts[ new KeyValuePair<string, string>( group, "OwnFlagAttackedByEnemy" ) ] = "{1} capped at {0}";
			ECaptureTheFlagDisplayManager hud = new ECaptureTheFlagDisplayManager();
			EControl caps = new EControl();
			// The HUD writes the cap count into this named child, which reads "1" after the cap.
			caps.Name = TextDecoder.DecodeBase64Unicode( "XwA=" ) + 0;
			hud.Controls.Add( caps );
			hud.EnemyFlagDropped.Sound = "Sounds/tone.wav";
			hud.EnemyFlagCapped.Sound = "Sounds/tone.ogg";
			ScreenControlManager.Instance.Controls.Add( new EMessageDisplay() );
			ScreenControlManager.Instance.Controls.Add( hud );
			// This runner starts on the blue stand, so it takes the blue flag on the first step.
			Unit red = ctf.Runner( ctf.Red, ctf.BlueStand.Position );
			Unit red2 = ctf.Runner( ctf.Red, new Vec3( 0, -60, 0 ) );
			// The player's avatar is a red unit, so red's events count as the player's. The static
			// is cleared in finally so later tests are not affected.
			PlayerAvatar.AssociatedObject = ctf.Runner( ctf.Red, new Vec3( 0, 60, 0 ) );
			try
			{
				ctf.Map.PostCreate();
				CtfMap.Step( 0.1f );
				red.Position = Vec3.Zero;
				CtfMap.Step( 0.1f );
				// Dying away from the stands drops the flag, and one tick delta is enough for the
				// HUD to queue the drop sound.
				red.Die( null );
				CtfMap.Step( Entity.TickDelta );
				Assert.Equal( new[] { hud.EnemyFlagDropped }, hud.soundItems );
				Assert.Contains( "text \"Red Runner dropped\"", ScreenControlManager.Instance.DumpScreen() );

				red2.Position = Vec3.Zero;
				CtfMap.Step( 0.1f );
				// red2 has picked up the dropped flag at the origin and carries it to the red
				// stand, which counts as a cap.
				red2.Position = ctf.RedStand.Position;
				CtfMap.Step( Entity.TickDelta );
				Assert.Equal( new[] { hud.EnemyFlagCapped }, hud.soundItems );
				Assert.Contains( "text \"Runner capped at Blue\"", ScreenControlManager.Instance.DumpScreen() );
				Assert.Equal( "1", caps.Text );

				// The next step plays the queued sounds and empties the queue. The last two
				// channels are the drop sound and then the cap sound.
				CtfMap.Step( Entity.TickDelta );
				Assert.Empty( hud.soundItems );
				List<VirtualChannel> played = ECaptureTheFlagDisplayManager.channelGroup.channels;
				Assert.Equal( new[] { "Sounds/tone.wav", "Sounds/tone.ogg" }, played.ConvertAll( c => c.CurrentSound.Name ).GetRange( played.Count - 2, 2 ) );
			}
			finally
			{
				PlayerAvatar.AssociatedObject = null;
				ScreenControlManager.Instance.Controls.Remove( hud );
			}
		}

		[Fact]
		public void LaunchHooksKeepTheParticlesThatAUnitMadeOnTheMapGetsFromItsTypeAtItsAge()
		{
			// The type gets one attached particle system, whose emitters' rates are read after
			// each step.
			EntityTypes.Instance.LoadType( Run.Block( "type Sparkler\n{\n\tclass = Unit\n\tattachedObjects\n\t{\n\t\tparticle\n\t\t{\n" +
				"\t\t\tparticleName = Particles/Sparks.particle\n\t\t}\n\t}\n}\n" ).Children[ 0 ] );
			ctf.Map.PostCreate();
			Unit unit = (Unit)Entities.Instance.Create( EntityTypes.Instance.GetByName( "Sparkler" ), ctf.Map );
			unit.PostCreate();
			IList<ParticleEmitter> emitters = ( (MapObjectAttachedParticle)unit.AttachedObjects[ 0 ] ).ParticleSystem.Emitters;

			// A burst for a second; a pulse of half a second, then one a second after each.
			CtfMap.Step( .7f );
			// These rates are checked at 0.7 s.
			Assert.Equal( new float[] { 10, 0 }, emitters.Select( e => e.EmissionRate ) );
			// After another second the time is 1.7 s, and the rates are checked again.
			CtfMap.Step( 1 );
			Assert.Equal( new float[] { 0, 4 }, emitters.Select( e => e.EmissionRate ) );
		}
	}
}
