using System.Collections.Generic;
using System.Collections.ObjectModel;
using Engine.EntitySystem;
using GameEntities;
using Modules.CaptureTheFlag;

namespace GameSpecific
{
	/// <summary>The window shown once a launched map is left (the launch makes it before the map
	/// loads and puts it in <see cref="MainMenuWindow.ResultWindow"/>); continuing leaves it for its
	/// detach window. Meanwhile it keeps the caps of each faction's flag stand as the stand goes
	/// with the map; once shown, it has the results (<see cref="Caps"/>, <see cref="won"/>) and
	/// hands them to <see cref="OnResultsRetrieved"/>.</summary>
	public abstract class ResultWindow : PostMapWindow
	{
		/// <summary>Set when the map's script marked the player's mission won: its medal, or "" without one.</summary>
		protected static string won;

		/// <summary>The caps of each player of the game, in the order of <see cref="MapLaunchWindow.Faction"/>
		/// (the player first).</summary>
		protected int[] Caps;

		readonly Dictionary<FactionType, int> capsOfFaction = new Dictionary<FactionType, int>();

		protected ResultWindow()
		{
			ChallengeResultWindow.SetCurrentMissionWon( null );
			Entities.Instance.CreateEntity += OnCreateEntity;
		}

		void OnCreateEntity( Entity entity )
		{
			FlagStand stand = entity as FlagStand;
			if( stand != null )
				stand.Destroying += delegate( Entity sender ) { if( stand.Faction != null ) capsOfFaction[ stand.Faction ] = stand.Caps; };
		}

		protected override void OnAttach()
		{
			Entities.Instance.CreateEntity -= OnCreateEntity;
			won = ChallengeResultWindow.CurrentMissionWon ? ChallengeResultWindow.CurrentMissionMedal ?? "" : null;
			ReadOnlyCollection<FactionType> factions = MapLaunchWindow.Factions;
			Caps = new int[ MapLaunchWindow.Faction.Length ];
			for( int n = 0; n < Caps.Length; n++ )
				if( MapLaunchWindow.Faction[ n ] < factions.Count )
					capsOfFaction.TryGetValue( factions[ MapLaunchWindow.Faction[ n ] ], out Caps[ n ] );
			base.OnAttach();
			OnResultsRetrieved();
		}

		protected virtual void OnResultsRetrieved()
		{
		}
	}
}
