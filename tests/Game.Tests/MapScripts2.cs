using Xunit;

namespace Game.Tests
{
	public class MapScripts2Tests
	{
		const string Caps = "cap {0}\ncap {0}\ncap {0}\ntick 1\n";
		const string Stop = "The script stopped: NullReferenceException in MapSciptFunctions.ShowTimerGUILocal\n";

		/// <summary>Each script through the map host from its launch: it shows its task, lets the spells it names be cast
		/// and ends at three caps of a side, won with the computer's medal or the map left. The scripts that show the
		/// timer stop there, right after their launch: its GUI file and control are blank hidden strings.</summary>
		[Theory]
		[InlineData( "019_MapScript", "", "state Start; caps player 0, ai 0", Stop )]
		[InlineData( "020_MapScript Gold", "player", "text box \"Welcome_Headline\": \"03_Spell_11_Welcome\"",
			"state Idle; caps player 3, ai 0; mission won, medal \"Goldmedal_Won\"\n" )]
		[InlineData( "021_MapScript", "", "state Start; caps player 0, ai 0", Stop )]
		[InlineData( "022_MapScript", "", "state Start; caps player 0, ai 0", Stop )]
		[InlineData( "023_MapScript", "", "state Start; caps player 0, ai 0", Stop )]
		[InlineData( "024_MapScript Silver", "ai", "text box \"Welcome_Headline\": \"03_Spell_03_Welcome\"",
			"state Idle; caps player 0, ai 3; the map was left\n" )]
		[InlineData( "025_MapScript Silver", "cast 1\ncast 4\nplayer", "SpawnScout cannot be cast now\ncast Protection01_Shield\n",
			"state Idle; caps player 3, ai 0; mission won, medal \"Silvermedal_Won\"\n" )]
		[InlineData( "026_MapScript", "", "state Start; caps player 0, ai 0", Stop )]
		[InlineData( "027_MapScript Bronze", "cast 2\ncast 3\nai", "cast SpawnDisruptor\nSpeed01_Boost cannot be cast now\n",
			"state Idle; caps player 0, ai 3; the map was left\n" )]
		[InlineData( "033_MapScript", "", "state Start; caps player 0, ai 0", Stop )]
		public void AScriptRunsFromItsLaunchToItsEnd( string arguments, string commands, string shown, string end )
		{
			int side = commands.LastIndexOf( '\n' ) + 1;
			string input = commands == "" ? "" : "tick 1\n" + commands.Substring( 0, side ) + string.Format( Caps, commands.Substring( side ) );
			string output = MapScriptTests.RunHost( arguments, input ).Replace( "\r\n", "\n" );

			Assert.Contains( shown, output );
			Assert.EndsWith( end, output );
		}
	}
}
