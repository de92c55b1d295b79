/*
 * Turns a finished tournament game's caps into tournament standings. OnResultsRetrieved maps each
 * cap slot to its tournament position and AI player, swaps the human's position into slot 0, then
 * calls CompleteResults. If nobody reached 3 caps, CompleteResults awards extra caps at random
 * until someone does. It then records caps won, caps lost, per-day caps, games played and
 * positions dominated in TournamentWindow.Settings, and saves the current profile. Finally the
 * winner's AI player index is moved to the front of the list passed to
 * OnWinnerAIPlayerIndexRetrieved, which subclasses may override.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GameSpecific
{
	public abstract class TournamentResultWindow : ResultWindow
	{
		protected override void OnResultsRetrieved()
		{
			int resultCount = this.Caps.Length;

			int[] positionInPositionForCapIndex = new int[ resultCount ];
			List<int> winnerIndices = new List<int>();
			for( int n = 0; n < resultCount; n++ )
			{
			   positionInPositionForCapIndex[ n ] = TournamentWindow.PositionInTournamentForDayGamePositionInGame[ TournamentWindow.Settings.Day ][ TournamentGameWindow.CurrentGame ][ n ];
			   winnerIndices.Add( TournamentWindow.Settings.AIPlayerIndexForTournamentPositionInTournament[ TournamentWindow.Settings.Tournament ][ positionInPositionForCapIndex[ n ] ] );
			}

			//player first
			for( int n = 1; n < resultCount; n++ )
				if( TournamentWindow.Settings.AIPlayerIndexForTournamentPositionInTournament[ TournamentGameWindow.CurrentTournament ][ positionInPositionForCapIndex[ n ] ] == -1 )
			{
				// Only the position array is swapped, so the human's tournament position lands in
				// slot 0 while Caps keeps its order.
				int currentFirstWinnerIndex = positionInPositionForCapIndex[ 0 ];
				positionInPositionForCapIndex[ 0 ] = positionInPositionForCapIndex[ n ];
				positionInPositionForCapIndex[ n ] = currentFirstWinnerIndex;
			}

			int winnerAIPlayerIndex;
			CompleteResults( Caps, TournamentGameWindow.CurrentTournament, Array.AsReadOnly<int>( positionInPositionForCapIndex ), out winnerAIPlayerIndex );
			// Remove drops only the first matching entry, and the winner is then put at the front.
			winnerIndices.Remove( winnerAIPlayerIndex );
			winnerIndices.Insert( 0, winnerAIPlayerIndex );
			OnWinnerAIPlayerIndexRetrieved( winnerIndices.AsReadOnly() );
		}

		public static void CompleteResults( int[] caps, int tournament, ReadOnlyCollection<int> positionInTournamentForPositionInGame )
		{
			int winnerIndex;
			CompleteResults( caps, tournament, positionInTournamentForPositionInGame, out winnerIndex );
		} 

		public static void CompleteResults( int[] caps, int tournament, ReadOnlyCollection<int> positionInTournamentForPositionInGame, out int winnerAIPlayerIndex )
		{
			int topCaps = -1;
			int topCapsValue = 0;

			List<object[]> results = null;
			// Loops until the top slot holds at least 3 caps. Ties keep the earliest slot, because
			// only a strictly larger count replaces it.
			while( topCapsValue < 3 )
			{
				for( int n = 0; n < positionInTournamentForPositionInGame.Count; n++ )
					if( topCapsValue < caps[ n ] )
				{
					topCapsValue = caps[ n ];
					topCaps = n;
				}

				if( topCapsValue < 3 )
				{
					if( results == null )
					{
						results = new List<object[]>();
						for( int n = 0; n < positionInTournamentForPositionInGame.Count; n++ )
						{
							int aiPlayerIndex = TournamentWindow.Settings.AIPlayerIndexForTournamentPositionInTournament[ tournament ][ positionInTournamentForPositionInGame[ n ] ];
							if( aiPlayerIndex != -1 )
							{
								// AI weight is index / AIPlayers.Count + 1, so it lies between 1
								// and 2 and grows with the index. The human gets 0, so it is
								// picked only if the random draw is 0.
								results.Add( new object[] { n, (float)aiPlayerIndex / TournamentWindow.AIPlayers.Count + 1 } );
							} else
							{
								results.Add( new object[] { n, 0f } );
							}
						}
                  results.Sort( delegate( object[] o1, object[] o2 )
                  {
                     float f1 = ( float )o1[ 1 ];
                     float f2 = ( float )o2[ 1 ];
                     if( f1 == f2 )
                        return 0;
                     if( f1 > f2 )
                        return 1;
                     return -1;
                  } );
					}
					float sum = 0;
					results.ForEach( delegate( object[] element )
					{
						sum += ( float )element[ 1 ];
					} );
					// Weighted draw: e.g. with 4 AI players at indices 1 and 3, the weights 1.25
					// and 1.75 sum to 3.0. A draw of 0.5 gives 1.5; subtracting 1.25 leaves 0.25,
					// and subtracting 1.75 goes below 0, so the index-3 slot gets the cap.
					sum *= ( float )DefaultMenuWindow.Random.NextDouble();
					object[] result = null;
					foreach( object[] element in results )
					{
						result = element;
						sum -= ( float )element[ 1 ];
						if( sum <= 0 )
							break;
					}
					if( result != null )
						caps[ ( int )result[ 0 ] ]++;
				}
			}

			// The winner's AI index is read from TournamentGameWindow.CurrentTournament's table,
			// not from the tournament argument; -1 means the human won.
			winnerAIPlayerIndex = TournamentWindow.Settings.AIPlayerIndexForTournamentPositionInTournament[ TournamentGameWindow.CurrentTournament ][ positionInTournamentForPositionInGame[ topCaps ] ];

			for( int n = 0; n < positionInTournamentForPositionInGame.Count; n++ )
			{
				for( int n2 = 0; n2 < positionInTournamentForPositionInGame.Count; n2++ )
					if( n != n2 )
				{
					// Caps lost are the other slots' caps: with final caps 3, 1, 0 the slots lose
					// 1, 3 and 4.
					TournamentWindow.Settings.CapsLostForTournamentPositionInTournament[ tournament ][ positionInTournamentForPositionInGame[ n ] ] += 
						caps[ n2 ];
				}

				//won caps
				TournamentWindow.Settings.CapsWonForTournamentPositionInTournament[ tournament ][ positionInTournamentForPositionInGame[ n ] ] += caps[ n ];

            // Overwrites the -2 marker written by TournamentGameWindow.Load with the final caps.
            TournamentWindow.Settings.CapsForTournamentDayPositionInTournament[tournament + ", " + TournamentWindow.Settings.Day + ", " + positionInTournamentForPositionInGame[ n ]] = caps[n];

				TournamentWindow.Settings.GamesPlayedForTournamentPositionInTournament[ tournament ][ positionInTournamentForPositionInGame[ n ] ]++;

				//positions dominated
				if( n != topCaps )
				{
					TournamentWindow.Settings.PositionsInTournamentDominatedForTournamentPositionInTournament[ tournament ][ positionInTournamentForPositionInGame[ topCaps ] ].Add( 
						positionInTournamentForPositionInGame[ n ] );
				}
			}

			ProfilesWindow.Save( ProfilesWindow.CurrentProfile );
		}

		protected virtual void OnWinnerAIPlayerIndexRetrieved( ReadOnlyCollection<int> aiPlayerIndicesWinnerFirst )
		{
		}
	}
}
