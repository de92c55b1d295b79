/*
 * Map preview and launch for the map launch window. OnSelectionChange shows the selected map's
 * preview image and places markers read from a serialized data file beside it. Load subscribes to
 * GameMap.Launched and starts the show animation, which hands control to LoadState.
 * LoadExtensionAssemblies finds assemblies for the map and registers, for each type marked
 * Initializable, a handler that runs on the next map launch. MarkerDataBinder limits the types
 * that marker data may contain.
 */
namespace GameSpecific;

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Engine.EntitySystem;
using Engine.FileSystem;
using Engine.MathEx;
using Engine.Renderer;
using Engine.UISystem;
using GameCommon;
using GameEntities;

public abstract partial class MapLaunchWindow : FileBrowsingWindow
{
	/// <summary>
	/// Forwards a launch to the static mapLaunched delegate, which is stored as object and
	/// therefore cast, and only when one is set.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void OnMapLaunched(GameMap e)
	{
		if (mapLaunched != null)
		{
			((GameMap.LaunchedDelegate)mapLaunched)(e);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void OnDetach()
	{
		// The current map is detached and progress bars are reset before the base detach runs.
		MenuWindow.CurrentMap.Detached();
		MenuWindow.ResetProgressBars();
		base.OnDetach();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void OnSelectionChange(string file)
	{
		// Windows without the preview control skip the whole preview and marker step.
		if (window.Controls[StringCodec.DecodeBase64Text("TQBpAG4AaQBNAGEAcAA=")] == null)
		{
			return;
		}

		DifficultyComboReference difficultyCombo = new DifficultyComboReference();
		// The difficulty combo is looked up by a composed name with index 0; it may be null, which
		// is checked before subscribing.
		difficultyCombo.Combo = (EComboBox)window.Controls[StringCodec.DecodeBase64Text("RABpAGYAZgBpAGMAdQBsAHQAeQBDAG8AbQBiAG8AIQBJAG0A") + 0 + StringCodec.DecodeBase64Text("IQA=")];

		Texture texture = null;
		// The candidates are tried in order and the first existing file wins. If none exists, the
		// texture stays null and clears the preview's image below.
		string[] extensions = new string[8];
		extensions[0] = StringCodec.DecodeBase64Text("");
		extensions[1] = StringCodec.DecodeBase64Text("dABnAGEA");
		extensions[2] = StringCodec.DecodeBase64Text("ZABkAHMA");
		extensions[3] = StringCodec.DecodeBase64Text("");
		extensions[4] = StringCodec.DecodeBase64Text("YgBtAHAA");
		extensions[5] = StringCodec.DecodeBase64Text("ZwBpAGYA");
		extensions[6] = StringCodec.DecodeBase64Text("cABzAGQA");
		extensions[7] = StringCodec.DecodeBase64Text("aABkAHIA");
		foreach (string extension in extensions)
		{
			// The file name must contain a dot: LastIndexOf returns -1 without one, and Substring
			// throws.
			if (VirtualFile.Exists(string.Concat(file.Substring(0, file.LastIndexOf('.')), StringCodec.DecodeBase64Text(""), extension)))
			{
				texture = TextureManager.Instance.Load(string.Concat(file.Substring(0, file.LastIndexOf('.')), StringCodec.DecodeBase64Text(""), extension));
				break;
			}
		}

		window.Controls[StringCodec.DecodeBase64Text("TQBpAG4AaQBNAGEAcAA=")].BackTexture = texture;
		// The control is resized to the image's pixel size only when it is visible and an image
		// was found.
		if (window.Controls[StringCodec.DecodeBase64Text("TQBpAG4AaQBNAGEAcAA=")].Visible && texture != null)
		{
			window.Controls[StringCodec.DecodeBase64Text("TQBpAG4AaQBNAGEAcAA=")].Size = new EControl.ScaleValue(EControl.ScaleType.Pixel, texture.Size.ToVec2());
		}

		// Without a marker data file, only the preview is shown.
		if (!VirtualFile.Exists(string.Concat(file.Substring(0, file.LastIndexOf('.')), StringCodec.DecodeBase64Text(""))))
		{
			return;
		}

		// Every type in the stream is first resolved through MarkerDataBinder, so data with any
		// other type stops Deserialize with an exception. The stream is closed either way.
		IFormatter formatter = new BinaryFormatter();
		formatter.Binder = new MarkerDataBinder();
		object data = null;
		Stream stream = VirtualFile.Open(string.Concat(file.Substring(0, file.LastIndexOf('.')), StringCodec.DecodeBase64Text("")));
		try
		{
			data = formatter.Deserialize(stream);
		}
		finally
		{
			if (stream != null)
			{
				stream.Close();
			}
		}

		// Each entry is [object type name, faction type name, float[2] position, bool]. The bool
		// is cast, which checks its type, and then discarded. Positions are fractions of the
		// preview: (0.5, 0.25) is kept, while (1.2, 0.3) falls outside the unit rectangle and is
		// skipped.
		foreach (object[] entry in (List<object[]>)data)
		{
			FactionReference faction = new FactionReference();
			MapObjectExtendedType objectType = (MapObjectExtendedType)EntityTypes.Instance.GetByName((string)entry[0]);
			faction.Faction = (FactionType)EntityTypes.Instance.GetByName((string)entry[1]);
			Vec2 position = new Vec2(((float[])entry[2])[0], ((float[])entry[2])[1]);
			_ = (bool)entry[3];
			Rect entryPointBounds = new Rect(0f, 0f, 1f, 1f);
			if (!entryPointBounds.IsContainsPoint(position))
			{
				continue;
			}

			MarkerState state = new MarkerState();
			state.Faction = faction;
			state.DifficultyCombo = difficultyCombo;
			state.Marker = new EControl();
			// Types without image data produce no marker.
			if (objectType.Data == null)
			{
				continue;
			}

			// Only the first image with a matching usage becomes a marker; the break at the end
			// stops the search there.
			foreach (GameEntities.CollectionEditorType.TextureCollectionItem image in ((ImageListType)objectType.Data).Images)
			{
				foreach (GameEntities.CollectionEditorType.ImageUsageCollectionItem usage in image.Usages)
				{
					if (usage.Name == StringCodec.DecodeBase64Text(""))
					{
						state.Marker.BackTexture = image.Texture;
						break;
					}
				}

				if (state.Marker.BackTexture == null)
				{
					continue;
				}

				MarkerBinding binding = new MarkerBinding();
				binding.State = state;
				binding.Faction = faction;
				binding.DifficultyCombo = difficultyCombo;
				binding.Owner = this;
				window.Controls[StringCodec.DecodeBase64Text("TQBpAG4AaQBNAGEAcAA=")].Controls.Add(state.Marker);
				state.Marker.Visible = true;
				// Centers the marker on the point. Example: a marker 0.1 of the parent's width
				// placed at x 0.5 gets its left edge at 0.45.
				state.Marker.Position = new EControl.ScaleValue(EControl.ScaleType.Parent, position - 0.5f * (state.Marker.GetScreenSize() / state.Marker.Parent.GetScreenSize()));
				binding.ComboHandler = new EComboBox.SelectedIndexChangeDelegate(state.OnComboSelectedIndexChange);
				// One handler listens to the difficulty combo and to both players' combos, so a
				// change in any of them updates the marker. It is also called once with null to
				// set the starting state.
				if (difficultyCombo.Combo != null)
				{
					difficultyCombo.Combo.SelectedIndexChange += binding.ComboHandler;
				}
				for (int player = 0; player < 2; player++)
				{
					EComboBox child = (EComboBox)window.Controls[StringCodec.DecodeBase64Text("") + player + StringCodec.DecodeBase64Text("")];
					if (child != null)
					{
						child.SelectedIndexChange += binding.ComboHandler;
					}
				}
				binding.SelectionChangeHandler = new SelectionChangeDelegate(binding.OnSelectionChange);
				SelectionChange += (SelectionChangeDelegate)binding.SelectionChangeHandler;
				binding.ComboHandler(null);
				break;
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected virtual string GetPlayerName(int player)
	{
		// Uses the preset name when one is set for the player, otherwise the name of the AI
		// difficulty chosen in Settings. Any exception, such as a bad index, gives null, and
		// callers keep the name they already have.
		try
		{
			if (DifficultyPreset == null || DifficultyPreset[player] == null)
			{
				return ((List<AIDifficultyType>)AIDifficulties)[Settings.Difficulty[player]].Name;
			}
			return DifficultyPreset[player].Name;
		}
		catch (Exception)
		{
		}
		return null;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void Load(string file)
	{
		LoadRequest request = new LoadRequest();
		request.FileName = file;
		request.Owner = this;
		// An empty or null name returns before anything is subscribed or disabled.
		if (string.IsNullOrEmpty(request.FileName))
		{
			return;
		}

		LoadState loadState = new LoadState();
		loadState.Request = request;
		// Removing before adding keeps the static forwarder subscribed at most once, however many
		// loads run.
		GameMap.Launched -= new GameMap.LaunchedDelegate(OnMapLaunched);
		GameMap.Launched += new GameMap.LaunchedDelegate(OnMapLaunched);
		// The menu stays disabled from here while the launch proceeds; the next step runs in
		// LoadState.OnShowAnimation when the show animation calls back.
		MenuWindow.Instance.Disabled = true;
		loadState.LaunchedHandler = new GameMap.LaunchedDelegate(loadState.OnMapLaunched);
		GameMap.Launched += loadState.LaunchedHandler;
		ShowAnimation(new DefaultMenuWindow.ShowAnimationCallbackDelegate(loadState.OnShowAnimation));
	}

	protected virtual float Countdown
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			// Seconds left until countdownEnd; the value goes negative once that time has passed.
			return countdownEnd - Time;
		}
	}

	protected virtual bool AllowPause
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return true;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void LoadExtensionAssemblies(string directory)
	{
		List<string> assemblies = new List<string>();
		// Candidates are the top-level files in the map's directory that match the search pattern,
		// plus ExtensionAssemblyPath when it exists as a virtual file.
		string[] files = new string[0];
		if (Directory.Exists(directory))
		{
			files = Directory.GetFiles(directory, StringCodec.DecodeBase64Text(""), SearchOption.TopDirectoryOnly);
		}
		if (!string.IsNullOrEmpty(ExtensionAssemblyPath) && VirtualFile.Exists(ExtensionAssemblyPath))
		{
			Array.Resize(ref files, files.Length + 1);
			files[files.Length - 1] = ExtensionAssemblyPath;
		}

		for (int index = 0; index < files.Length; index++)
		{
			string file = files[index];
			// A file already present under the resource directory on disk is used in place,
			// through an absolute path built from the executing assembly's folder. Otherwise it is
			// copied out of the virtual file system to the real path first.
			if (File.Exists(string.Concat(VirtualFileSystem.ResourceDirectory, StringCodec.DecodeBase64Text("XAA="), file)))
			{
				file = string.Concat(new string[]
				{
					Path.GetDirectoryName(Path.GetFullPath(Assembly.GetExecutingAssembly().Location)),
					StringCodec.DecodeBase64Text("XAA="),
					VirtualFileSystem.ResourceDirectory,
					StringCodec.DecodeBase64Text("XAA="),
					files[index]
				});
			}
			else
			{
				Directory.CreateDirectory(string.Concat(VirtualFileSystem.GetRealPathByVirtual(StringCodec.DecodeBase64Text("")), StringCodec.DecodeBase64Text("XAA="), Path.GetDirectoryName(file)));
				Stream stream = VirtualFile.Open(file);
				try
				{
					file = string.Concat(VirtualFileSystem.GetRealPathByVirtual(StringCodec.DecodeBase64Text("")), StringCodec.DecodeBase64Text("XAA="), file);
					byte[] bytes = new byte[stream.Length];
					int read = 0, count;
					// Stream.Read may return fewer bytes than asked for, so reading repeats until
					// the buffer is full or a read returns 0.
					while (read < bytes.Length && (count = stream.Read(bytes, read, bytes.Length - read)) > 0)
					{
						read += count;
					}
					// A failed write is ignored, and the path is still added as a candidate.
					try
					{
						File.WriteAllBytes(file, bytes);
					}
					catch (Exception)
					{
					}
				}
				finally
				{
					if (stream != null)
					{
						stream.Close();
					}
				}
			}
			assemblies.Add(file);

			try
			{
				// A reflection-only load reads the assembly's name without running its code. An
				// assembly with the excluded name, or one that cannot be loaded for these two
				// reasons, is dropped; other exceptions propagate.
				if (Assembly.ReflectionOnlyLoadFrom(file).GetName().Name == StringCodec.DecodeBase64Text(""))
				{
					assemblies.Remove(file);
				}
			}
			catch (FileLoadException)
			{
				assemblies.Remove(file);
			}
			catch (BadImageFormatException)
			{
				assemblies.Remove(file);
			}
		}

		List<ConstructorInfo> constructors = new List<ConstructorInfo>();
		foreach (string assemblyFile in assemblies)
		{
			Module[] modules = Assembly.LoadFrom(assemblyFile).GetModules(false);
			foreach (Module module in modules)
			{
				Type[] types = module.GetTypes();
				foreach (Type type in types)
				{
					Attribute[] attributes = Attribute.GetCustomAttributes(type, typeof(InitializableAttribute), false);
					if (attributes.Length != 0)
					{
						// Only public parameterless instance constructors qualify, and the
						// Contains check keeps each one once.
						ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
						if (constructor != null && !constructors.Contains(constructor))
						{
							constructors.Add(constructor);
						}
					}
				}
			}
		}

		// Nothing is constructed here. Each constructor gets its own state object whose handler
		// runs on the next map launch.
		for (int index = 0; index < constructors.Count; index++)
		{
			InitializerState initializer = new InitializerState();
			initializer.Constructor = constructors[index];
			initializer.LaunchedHandler = new GameMap.LaunchedDelegate(initializer.OnMapLaunched);
			GameMap.Launched += initializer.LaunchedHandler;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static string Identity(string text)
	{
		return text;
	}

	/// <summary>
	/// Orders difficulties by name with string.Compare, which is culture-sensitive and sorts a null
	/// name before any other.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private static int CompareDifficulties(AIDifficultyType a, AIDifficultyType b)
	{
		return string.Compare(a.Name, b.Name);
	}

	/// <summary>
	/// Keeps the map list box's selection in step with the map combo's index.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnMapComboSelectedIndexChange(EComboBox sender)
	{
		((EListBox)window.Controls[StringCodec.DecodeBase64Text("RwBhAG0AZQBNAGEAcAAhAG0A")]).SelectedIndex = ((EComboBox)window.Controls[StringCodec.DecodeBase64Text("RwBhAG0AZQBNAGEAcAAh")]).SelectedIndex;
	}

	private sealed class MarkerDataBinder : SerializationBinder
	{
		/// <summary>
		/// Exact types only: the list of entries, the entry arrays, float arrays for positions, and
		/// the scalar field types.
		/// </summary>
		private static readonly Type[] allowedTypes = new Type[]
		{
			typeof(List<object[]>),
			typeof(object[]),
			typeof(float[]),
			typeof(string),
			typeof(bool),
			typeof(float)
		};

		public override Type BindToType(string assemblyName, string typeName)
		{
			// The type is resolved from "type, assembly". A name that does not resolve, or
			// resolves to a type not in the list, throws and aborts deserialization.
			Type type = Type.GetType(typeName + ", " + assemblyName, false);
			if (type == null || Array.IndexOf(allowedTypes, type) < 0)
			{
				throw new SerializationException("Unexpected type in marker data: " + typeName);
			}
			return type;
		}
	}
}
