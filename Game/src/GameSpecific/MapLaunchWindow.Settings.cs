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
			static object colors = new List<object[]>();
			static object mainScreenHandler;

			public ColorCollection()
				: base( (List<object[]>)colors )
			{
			}

			/// <summary>Made at the start (it is [Initializable]): loads the colours once the main
			/// screen shows.</summary>
			[GameCommon.Initializable]
			private sealed partial class ColorLoader
			{
				public ColorLoader()
				{
					mainScreenHandler = new Action<object>( OnMainScreenEnabledChanged );
					Game.Screens.MainScreen += (Action<object>)mainScreenHandler;
				}
			}
		}

		static object mapLaunched;
		static object playerNames = new List<string> { "", "" };
		static float countdownEnd;

		/// <summary>The map launched last: its display name, '\0', its file.</summary>
		static string Map;
		/// <summary>Each player's faction: an index in <see cref="Factions"/>.</summary>
		public static readonly int[] Faction = { 0, 1 };
		public static readonly ColorCollection Colors = new ColorCollection();
		public static int CapsToWin = 3;
		public static bool ComputerVsComputer;
		/// <summary>The AI difficulties of the game launched last.</summary>
		static int[] LaunchedDifficulty;
		static readonly ReadOnlyCollection<string> PlayerName = ( (List<string>)playerNames ).AsReadOnly();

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
		internal static object AIDifficulties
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
			public object CountdownTextBox;
			/// <summary>The map's preview image.</summary>
			public object PreviewTexture;

			/// <summary>Fades the map's preview out while the count down runs; game input comes back at zero.</summary>
			private sealed class CountdownFade
			{
				public object Overlay;
				public object State;
				public object Request;
				public int Frames;
				public float Seconds;
				public int SecondsShown;
				public object RenderHandler;

				public void OnRenderUI( EControl sender, GuiRenderer renderer )
				{
					Frames++;
					float seconds = Frames * RendererWorld.Instance.FrameRenderTimeStep;
					EControl overlay = (EControl)( (OverlayReference)Overlay ).Overlay;
					float alpha = Math.Max( 0, 1 - seconds );
					overlay.BackColor = new ColorValue( 0, 0, 0, alpha );
					overlay.Controls[ 0 ].ColorMultiplier = new ColorValue( 1, 1, 1, alpha );

					ETextBox countdown = (ETextBox)( (LoadState)State ).CountdownTextBox;
					int secondsLeft = (int)Math.Ceiling( Seconds - seconds );
					if( secondsLeft != SecondsShown )
					{
						SecondsShown = secondsLeft;
						countdown.Text = secondsLeft > 0 ? secondsLeft.ToString() : "";
					}
					if( seconds < Seconds )
						return;
					ScreenControlManager.Instance.RenderUI -= (EControl.RenderUIDelegate)RenderHandler;
					countdown.SetShouldDetach();
					GameEntities.Input.Enabled = true;
				}
			}

			/// <summary>Holds the control that shows the map's preview while it loads.</summary>
			private sealed class PreviewReference
			{
				public object Preview;
			}

			/// <summary>Fades the map's preview in; then the launch window goes, and the map is
			/// loaded. Leaving the map shows the main screen.</summary>
			private sealed partial class PreviewFadeIn
			{
				const float fadeSeconds = 0.5f;

				public void OnRenderUI( EControl sender, GuiRenderer renderer )
				{
					Frames++;
					EControl preview = (EControl)( (PreviewReference)Preview ).Preview;
					float alpha = Math.Min( 1, Frames * RendererWorld.Instance.FrameRenderTimeStep / fadeSeconds );
					preview.Controls[ 0 ].ColorMultiplier = new ColorValue( 1, 1, 1, alpha );
					if( alpha < 1 )
						return;
					preview.RenderUI -= (EControl.RenderUIDelegate)RenderHandler;
					preview.SetShouldDetach();

					LoadRequest request = (LoadRequest)Request;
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
		private sealed class FactionScope
		{
			public object Faction;
		}

		private sealed class AIScope
		{
			public object Intellect;
		}

		private sealed class ChangeScope
		{
			public object Handler;
		}

		private sealed class ComboScope
		{
			public object Combo;
		}
	}
}
