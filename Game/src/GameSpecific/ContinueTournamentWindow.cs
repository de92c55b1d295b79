using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using Engine.MathEx;
using Engine.UISystem;

namespace GameSpecific
{
	/// <summary>
	/// The hub of the tournament under way (the one whose window was attached last): the day, its
	/// games in the player's tournament with their results, the standings, and one button: Play
	/// the player's game of the day (its game window launches a map), Next to have the day's games
	/// played without the player, or New once the tournament is over. Once the player's game of
	/// the day has a result, the day's other games are simulated and the next day comes.
	/// </summary>
	public abstract class ContinueTournamentWindow : DefaultMenuWindow
	{
		delegate DefaultMenuWindow CreateWindowDelegate();

		CreateWindowDelegate next;

		protected static TournamentWindow.TournamentSettings Settings
		{
			get { return TournamentWindow.Settings; }
		}

		protected static int Days
		{
			get { return TournamentWindow.PositionInTournamentForDayGamePositionInGame.Count; }
		}

		protected override string GUI
		{
			get { return ""; }
		}

		/// <summary>The window that launches the player's game.</summary>
		protected abstract TournamentGameWindow CreateGameWindow();

		protected abstract DefaultMenuWindow CreateNewTournamentWindow();

		/// <summary>Called as the hub is shown, and again once the day has changed.</summary>
		protected virtual void OnDayChanged()
		{
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			OnDefaultAttach();
			window.Name = "Tournament";
			OnDayChanged();
			int game = PlayerGame();
			if( game != -1 && Caps( Settings.Tournament, Settings.Day, TournamentWindow.PositionInTournamentForDayGamePositionInGame[ Settings.Day ][ game ][ 0 ] ) != -1 )
			{
				PlayDay();
				OnDayChanged();
				game = PlayerGame();
			}
			ProfilesWindow.Save( ProfilesWindow.CurrentProfile );

			int day = Math.Min( Settings.Day, Days - 1 );
			StringBuilder games = new StringBuilder();
			foreach( ReadOnlyCollection<int> positions in TournamentWindow.PositionInTournamentForDayGamePositionInGame[ day ] )
			{
				int caps0 = Caps( Settings.Tournament, day, positions[ 0 ] ), caps1 = Caps( Settings.Tournament, day, positions[ 1 ] );
				games.AppendFormat( caps0 < 0 ? "{0} - {3}\n" : "{0} {1} : {2} {3}\n", Name( positions[ 0 ] ), caps0, caps1, Name( positions[ 1 ] ) );
			}
			StringBuilder standings = new StringBuilder();
			List<int> ranks = Standings( Settings.Tournament );
			for( int rank = 0; rank < ranks.Count; rank++ )
				standings.AppendFormat( "{0}. {1} {2} won {3}:{4}\n", rank + 1, Name( ranks[ rank ] ),
					Settings.PositionsInTournamentDominatedForTournamentPositionInTournament[ Settings.Tournament ][ ranks[ rank ] ].Count,
					Settings.CapsWonForTournamentPositionInTournament[ Settings.Tournament ][ ranks[ rank ] ],
					Settings.CapsLostForTournamentPositionInTournament[ Settings.Tournament ][ ranks[ rank ] ] );
			AddControl( new EControl(), "Day", Settings.Day < Days ? string.Format( "Day {0} of {1}", Settings.Day + 1, Days ) : "Over" );
			AddControl( new EControl(), "Games", games.ToString() );
			AddControl( new EControl(), "Standings", standings.ToString() );

			string action;
			if( game != -1 )
			{
				action = "Play";
				next = delegate()
				{
					TournamentGameWindow.CurrentTournament = Settings.Tournament;
					TournamentGameWindow.CurrentGame = game;
					return CreateGameWindow();
				};
			}
			else if( Settings.Day < Days )
			{
				action = "Next";
				next = delegate()
				{
					PlayDay();
					return (DefaultMenuWindow)Activator.CreateInstance( GetType() );
				};
			}
			else
			{
				action = "New";
				next = CreateNewTournamentWindow;
			}
			EButton button = (EButton)AddControl( new EButton(), action, action );
			button.Size = new ScaleValue( ScaleType.ScaleByResolution, new Vec2( 200, 50 ) );
			button.Click += delegate( EButton sender ) { Continue( "" ); };
		}

		EControl AddControl( EControl control, string name, string text )
		{
			control.Name = name;
			control.Text = text;
			window.Controls.Add( control );
			return control;
		}

		/// <summary>Return: what the button does.</summary>
		public override bool Continue( string value )
		{
			ShowAnimation( delegate()
			{
				DetachWindow = next();
				SetShouldDetach();
			} );
			return true;
		}

		/// <summary>The player's game of the day (an index in the day's games); -1 when the player
		/// has none, or the tournament is over.</summary>
		static int PlayerGame()
		{
			if( Settings.Day >= Days )
				return -1;
			ReadOnlyCollection<ReadOnlyCollection<int>> games = TournamentWindow.PositionInTournamentForDayGamePositionInGame[ Settings.Day ];
			for( int game = 0; game < games.Count; game++ )
				foreach( int position in games[ game ] )
					if( Settings.AIPlayerIndexForTournamentPositionInTournament[ Settings.Tournament ][ position ] == -1 )
						return game;
			return -1;
		}

		static string Name( int position )
		{
			int aiPlayer = Settings.AIPlayerIndexForTournamentPositionInTournament[ Settings.Tournament ][ position ];
			return aiPlayer == -1 ? ProfilesWindow.CurrentProfile.DisplayName : TournamentWindow.AIPlayers[ aiPlayer ].Name;
		}

		/// <summary>The caps of the position in its game of the day in the tournament; -1 while the
		/// game has no result, -2 while it is launched.</summary>
		public static int Caps( int tournament, int day, int position )
		{
			int caps;
			return Settings.CapsForTournamentDayPositionInTournament.TryGetValue( tournament + ", " + day + ", " + position, out caps ) ? caps : -1;
		}

		/// <summary>Plays the day: each of its games in each tournament that has no result, or was
		/// launched and never finished, is simulated from no caps; then the next day comes, its maps
		/// not yet chosen.</summary>
		public static void PlayDay()
		{
			foreach( ReadOnlyCollection<int> positions in TournamentWindow.PositionInTournamentForDayGamePositionInGame[ Settings.Day ] )
				for( int tournament = 0; tournament < Settings.Tournaments; tournament++ )
					if( Caps( tournament, Settings.Day, positions[ 0 ] ) < 0 )
						TournamentResultWindow.CompleteResults( new int[ positions.Count ], tournament, positions );
			Settings.Day++;
			foreach( int[] maps in Settings.CurrentDayMapForTournamentGame )
				for( int n = 0; n < maps.Length; n++ )
					maps[ n ] = -1;
			ProfilesWindow.Save( ProfilesWindow.CurrentProfile );
		}

		/// <summary>The positions of the tournament, best first: by games won, then by caps won less
		/// caps lost, then by caps won.</summary>
		public static List<int> Standings( int tournament )
		{
			int[] capsWon = Settings.CapsWonForTournamentPositionInTournament[ tournament ];
			int[] capsLost = Settings.CapsLostForTournamentPositionInTournament[ tournament ];
			List<int>[] beaten = Settings.PositionsInTournamentDominatedForTournamentPositionInTournament[ tournament ];
			List<int> positions = new List<int>();
			for( int position = 0; position < Settings.PlayersPerTournament; position++ )
				positions.Add( position );
			positions.Sort( delegate( int a, int b )
			{
				int order = beaten[ b ].Count.CompareTo( beaten[ a ].Count );
				if( order == 0 )
					order = ( capsWon[ b ] - capsLost[ b ] ).CompareTo( capsWon[ a ] - capsLost[ a ] );
				if( order == 0 )
					order = capsWon[ b ].CompareTo( capsWon[ a ] );
				return order != 0 ? order : a.CompareTo( b );
			} );
			return positions;
		}
	}
}
