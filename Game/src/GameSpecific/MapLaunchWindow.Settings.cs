using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;
using GameEntities;

namespace GameSpecific
{
	/// <summary>
	/// The settings of the map launch: the maps (the .map files under Maps), the factions and
	/// colours the two players take, the AI difficulties, the caps to win, the player names; and
	/// the launch itself: the window slides out, the map's preview fades in, the map is loaded
	/// (its script assembly, <see cref="ExtensionAssemblyPath"/>, is loaded first and its
	/// [Initializable] classes are made when the map is launched), the preview fades out over a
	/// count down, and the main screen comes back when the map is left.
	/// </summary>
	public abstract partial class MapLaunchWindow : FileBrowsingWindow
	{
		/// <summary>The choices of the launch that the profile keeps, for player 0 and player 1.</summary>
		[Serializable]
		public class MapLaunchSettings
		{
			/// <summary>The index of each player's AI difficulty among the difficulties (by name).</summary>
			public int[] Difficulty = new int[ 2 ];
			/// <summary>The index of each player's colour in <see cref="Colors"/>; -1 for none.</summary>
			public int[] Color = { 0, 1 };
			public bool[] ShowVeryEasyHard = new bool[ 2 ];
		}

		/// <summary>The colours a player may take, from the colours list's declaration: each an
		/// object[] of the colour and its name. Loaded when the main screen is first shown.</summary>
		public partial class ColorCollection : ReadOnlyCollection<object[]>
		{
			static object HJLJZyHjd = new List<object[]>();
			static object JDUhctG9K;

			public ColorCollection()
				: base( (List<object[]>)HJLJZyHjd )
			{
			}

			/// <summary>Made at the start (it is [Initializable]): loads the colours once the main
			/// screen shows.</summary>
			[GameCommon.Initializable]
			private sealed partial class ColorLoader
			{
				public ColorLoader()
				{
					JDUhctG9K = new Action<object>( OnMainScreenEnabledChanged );
					Game.Screens.MainScreen += (Action<object>)JDUhctG9K;
				}
			}
		}

		static object jq;
		static object jp = new List<string> { "", "" };
		static float jr;

		/// <summary>The map launched last: its display name, '\0', its file.</summary>
		static string Map;
		/// <summary>Each player's faction: an index in <see cref="Factions"/>.</summary>
		public static readonly int[] Faction = { 0, 1 };
		public static readonly ColorCollection Colors = new ColorCollection();
		public static int CapsToWin = 3;
		public static bool ComputerVsComputer;
		/// <summary>The AI difficulties of the game launched last.</summary>
		static int[] cHubpie1xy;
		static readonly ReadOnlyCollection<string> PlayerName = ( (List<string>)jp ).AsReadOnly();

		static string extensionAssemblyPath;

		/// <summary>The settings of the current profile.</summary>
		public static MapLaunchSettings Settings
		{
			get { return ProfilesWindow.CurrentProfile.MapLaunchSettings; }
		}

		/// <summary>The factions, by name.</summary>
		public static ReadOnlyCollection<FactionType> Factions
		{
			get { return TypesOf<FactionType>( null ).AsReadOnly(); }
		}

		/// <summary>The AI difficulties, by name.</summary>
		internal static object QdnboClHUS
		{
			get { return TypesOf<AIDifficultyType>( CompareDifficulties ); }
		}

		/// <summary>The script assembly loaded with the map: the window's script, else the one
		/// beside the map launched with its name (Maps/Arena/Arena.map: Maps/Arena/Arena.dll).</summary>
		public static string ExtensionAssemblyPath
		{
			get
			{
				if( extensionAssemblyPath != null || Map == null )
					return extensionAssemblyPath;
				return Path.ChangeExtension( Map.Substring( Map.IndexOf( '\0' ) + 1 ), "dll" );
			}
			set { extensionAssemblyPath = value; }
		}

		protected abstract ResultWindow ResultWindow { get; }

		/// <summary>The script assembly that the window launches its maps with; none by default.</summary>
		protected virtual string Script
		{
			get { return null; }
		}

		/// <summary>Caps to win that the window sets; 0 leaves the player's choice.</summary>
		protected virtual int CapsToWinPreset
		{
			get { return 0; }
		}

		protected virtual bool ComputerVsComputerCustomizable
		{
			get { return true; }
		}

		/// <summary>The AI of each player that the window sets; null (or a null item) leaves the choice.</summary>
		protected virtual ReadOnlyCollection<AIDifficultyType> DifficultyPreset
		{
			get { return null; }
		}

		/// <summary>The player's faction that the window sets; null leaves the choice.</summary>
		protected virtual FactionType FactionPreset
		{
			get { return null; }
		}

		static List<T> TypesOf<T>( Comparison<T> comparison ) where T : EntityType
		{
			List<T> types = new List<T>();
			foreach( EntityType type in EntityTypes.Instance.Types )
				if( type is T )
					types.Add( (T)type );
			types.Sort( comparison ?? delegate( T a, T b ) { return string.CompareOrdinal( a.Name, b.Name ); } );
			return types;
		}

		protected override void OnAttach()
		{
			ExtensionAssemblyPath = Script;
			if( CapsToWinPreset != 0 )
				CapsToWin = CapsToWinPreset;
			if( !ComputerVsComputerCustomizable )
				ComputerVsComputer = false;
			if( FactionPreset != null )
				Faction[ 0 ] = Factions.IndexOf( FactionPreset );
			base.OnAttach();
		}

		/// <summary>The map files (virtual paths) under the data folder's Maps.</summary>
		protected override string[] GetFiles()
		{
			string maps = VirtualFileSystem.GetRealPathByVirtual( "Maps" );
			if( !Directory.Exists( maps ) )
				return new string[ 0 ];
			string[] files = Directory.GetFiles( maps, "*.map", SearchOption.AllDirectories );
			for( int n = 0; n < files.Length; n++ )
				files[ n ] = files[ n ].Substring( VirtualFileSystem.ResourceDirectory.Length + 1 ).Replace( '\\', '/' );
			return files;
		}

		private sealed class LoadRequest
		{
			public string FileName;
			public MapLaunchWindow Owner;
		}

		private sealed partial class LoadState
		{
			public LoadRequest Request;
			public GameMap.LaunchedDelegate LaunchedHandler;
			/// <summary>The count down's text box over the screen.</summary>
			public object Z8qMvfw4L;
			/// <summary>The map's preview image.</summary>
			public object eOZKN0QRQ;

			/// <summary>Fades the map's preview out while the count down runs; game input comes back at zero.</summary>
			private sealed class vuUHvivktqfbZsNgmf2
			{
				public object MVHx8ZaS7;
				public object wqejaSXaM;
				public object Aj2Gryb4C;
				public int kXbwjIQQQ;
				public float CQU5ehLHN;
				public int cbY3Z0wy0;
				public object D1FTSTqnO;

				public void Pumvt19aD( EControl sender, GuiRenderer renderer )
				{
					kXbwjIQQQ++;
					float seconds = kXbwjIQQQ * RendererWorld.Instance.FrameRenderTimeStep;
					EControl overlay = (EControl)( (L9DcTPv1SJceRSAxYDl)MVHx8ZaS7 ).Pumvt19aD;
					float alpha = Math.Max( 0, 1 - seconds );
					overlay.BackColor = new ColorValue( 0, 0, 0, alpha );
					overlay.Controls[ 0 ].ColorMultiplier = new ColorValue( 1, 1, 1, alpha );

					ETextBox countdown = (ETextBox)( (LoadState)wqejaSXaM ).Z8qMvfw4L;
					int secondsLeft = (int)Math.Ceiling( CQU5ehLHN - seconds );
					if( secondsLeft != cbY3Z0wy0 )
					{
						cbY3Z0wy0 = secondsLeft;
						countdown.Text = secondsLeft > 0 ? secondsLeft.ToString() : "";
					}
					if( seconds < CQU5ehLHN )
						return;
					ScreenControlManager.Instance.RenderUI -= (EControl.RenderUIDelegate)D1FTSTqnO;
					countdown.SetShouldDetach();
					GameEntities.Input.Enabled = true;
				}
			}

			/// <summary>Holds the control that shows the map's preview while it loads.</summary>
			private sealed class uEcx7UvgtAyNhdnqHkq
			{
				public object Pumvt19aD;
			}

			/// <summary>Fades the map's preview in; then the launch window goes, and the map is
			/// loaded. Leaving the map shows the main screen.</summary>
			private sealed partial class met48HvtRk8KF0JIyO2
			{
				const float fadeSeconds = 0.5f;

				public void Pumvt19aD( EControl sender, GuiRenderer renderer )
				{
					vZUSa8Msn++;
					EControl preview = (EControl)( (uEcx7UvgtAyNhdnqHkq)WiKVGQEhr ).Pumvt19aD;
					float alpha = Math.Min( 1, vZUSa8Msn * RendererWorld.Instance.FrameRenderTimeStep / fadeSeconds );
					preview.Controls[ 0 ].ColorMultiplier = new ColorValue( 1, 1, 1, alpha );
					if( alpha < 1 )
						return;
					preview.RenderUI -= (EControl.RenderUIDelegate)lr;
					preview.SetShouldDetach();

					LoadRequest request = (LoadRequest)chTQNKuVq;
					request.Owner.SetShouldDetach();
					if( !MapSystemWorld.MapLoad( request.FileName ) )
					{
						GameEntities.Input.Enabled = true;
						Game.Screens.ShowMainScreen();
						return;
					}
					GameMap.Instance.Destroying += delegate( Entity map ) { Game.Screens.ShowMainScreen(); };
				}
			}
		}

		/// <summary>Makes a script class of the map's script assembly once the map is launched.</summary>
		private sealed class InitializerState
		{
			public ConstructorInfo Constructor;
			public GameMap.LaunchedDelegate LaunchedHandler;

			public void OnMapLaunched( GameMap map )
			{
				GameMap.Launched -= LaunchedHandler;
				Constructor.Invoke( null );
			}
		}

		private sealed class FactionReference
		{
			public FactionType Faction;
		}

		private sealed class DifficultyComboReference
		{
			public EComboBox Combo;
		}

		/// <summary>A faction's entry point on the minimap of the map selected: shown while a
		/// player plays the faction.</summary>
		private sealed class MarkerState
		{
			public FactionReference Faction;
			public DifficultyComboReference DifficultyCombo;
			public EControl Marker;

			public void OnComboSelectedIndexChange( EComboBox sender )
			{
				Marker.Visible = Factions[ MapLaunchWindow.Faction[ 0 ] ] == Faction.Faction ||
					Factions[ MapLaunchWindow.Faction[ 1 ] ] == Faction.Faction;
			}
		}

		/// <summary>Ties a marker to the window's combos until another map is selected: then the
		/// marker goes and the handlers are removed.</summary>
		private sealed class MarkerBinding
		{
			public MarkerState State;
			public FactionReference Faction;
			public DifficultyComboReference DifficultyCombo;
			public MapLaunchWindow Owner;
			public EComboBox.SelectedIndexChangeDelegate ComboHandler;
			public object SelectionChangeHandler;

			public void OnSelectionChange( string file )
			{
				Owner.SelectionChange -= (SelectionChangeDelegate)SelectionChangeHandler;
				if( DifficultyCombo.Combo != null )
					DifficultyCombo.Combo.SelectedIndexChange -= ComboHandler;
				State.Marker.SetShouldDetach();
			}
		}

		// The scopes that the handlers of the faction colour, the AI difficulty and the difficulty
		// check box share.
		private sealed class rOUNs0vrNT5NIyQ4cQ7
		{
			public object Pumvt19aD;
		}

		private sealed class BfDuWGvAuLwA0pixlT0
		{
			public object Pumvt19aD;
		}

		private sealed class Gl91UGv9GkHK4VN4f4W
		{
			public object Pumvt19aD;
		}

		private sealed class OxAhX2vbjZWA0ZnsX0Z
		{
			public object dSomtIFRE;
		}
	}
}
