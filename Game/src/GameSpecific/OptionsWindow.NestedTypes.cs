/*
 * Nested helpers for the options window: an immutable record describing one control binding, a
 * two-value choice whose display text is translated, and a file browser over saved control files.
 * ControlsFilesBrowser works out its folder once, in a static constructor, from the user's
 * personal folder and the window title. It then lists the matching files in that folder for the
 * base browsing window to show by their bare names.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using Engine;
using Engine.UISystem;

namespace GameSpecific
{
    public partial class OptionsWindow : DefaultMenuWindow 
	{
        #region Nested types

		private partial class ControlConfiguration : KeyButton
		{
		}

		/// <summary>
		/// Immutable description of one configurable control. The only constructor assigns every
		/// field, so the initialisers on Group and ExcludeGroups are always replaced by the values
		/// passed in.
		/// </summary>
		private class ControlConfigurationInfo
		{
			#region Fields

			public readonly Type ControlType;
			public readonly int Code;
			public readonly Type Owner;
			public readonly string Method;
			public readonly string Value;
			public readonly uint Group = uint.MaxValue;
			public readonly ReadOnlyCollection<uint> ExcludeGroups = null;

			public readonly EButton Button;
			public readonly ReadOnlyCollection<ControlConfiguration> ControlConfigurations;

			#endregion

			#region Constructors

			public ControlConfigurationInfo( Type type, int code, Type owner, string method, string value, uint group, ReadOnlyCollection<uint> excludeGroups, EButton button, ReadOnlyCollection<ControlConfiguration> controlConfigurations )
			{
				ControlType = type;
				Code = code;
				Owner = owner;
				Method = method;
				Value = value;
				Group = group;
				ExcludeGroups = excludeGroups;

				Button = button;
				ControlConfigurations = controlConfigurations;
			}

			#endregion
		}

		/// <summary>
		/// A fixed set of exactly two instances, both created by the static constructor. The
		/// private constructor keeps any other instance from being made, so instances can be
		/// compared by reference.
		/// </summary>
		private sealed class ChoiceItem
		{
			private readonly string name;

			public static readonly ChoiceItem FirstChoice;
			public static readonly ChoiceItem SecondChoice;

			private ChoiceItem( string name )
			{
				this.name = name;
			}

			static ChoiceItem()
			{
				FirstChoice = new ChoiceItem( StringCodec.DecodeBase64Text( "TQBvAHUAcwBlAEIAdQB0AHQAbwBuAFMAYwBoAGUAbQBlAEwAZQBmAHQAUgBpAGcAaAB0AA==" ) );
				SecondChoice = new ChoiceItem( StringCodec.DecodeBase64Text( "TQBvAHUAcwBlAEIAdQB0AHQAbwBuAFMAYwBoAGUAbQBlAFIAaQBnAGgAdABMAGUAZgB0AA==" ) );
			}

			public override string ToString()
			{
				// The display text is the stored name run through LanguageManager, so it follows
				// the current language rather than showing the raw name.
				return LanguageManager.Instance.Translate( StringCodec.DecodeBase64Text( "" ), name );
			}
		}

		private partial class ControlsFilesBrowser : FileBrowsingWindow
		{
			private const string FileExtension = "cnt";

			private static readonly string ConfigsDirectory;
			private static object current;

			public ControlsFilesBrowser()
			{
			}

			static ControlsFilesBrowser()
			{
				// Built once per process by joining the personal folder, a decoded segment, the
				// window title and another decoded segment, so each window title gets its own
				// folder.
				ConfigsDirectory = Environment.GetFolderPath( Environment.SpecialFolder.Personal ) + StringCodec.DecodeBase64Text( "XABNAHkAIABHAGEAbQBlAHMAXAA=" ) + EngineApp.Instance.WindowTitle + StringCodec.DecodeBase64Text( "XABDAG8AbgB0AHIAbwBsAHMA" );
				current = null;
			}

			protected override DefaultMenuWindow DefaultDetachWindow
			{
				get { return null; }
			}

			protected override string[] GetFiles()
			{
				// A missing folder yields null rather than an empty array; otherwise only files
				// directly in the folder that match the decoded pattern are returned.
				if( !Directory.Exists( ConfigsDirectory ) )
					return null;
				return Directory.GetFiles( ConfigsDirectory, StringCodec.DecodeBase64Text( "KgAuAGMAbgB0AA==" ), SearchOption.TopDirectoryOnly );
			}

			protected override string GUI
			{
				get { return StringCodec.DecodeBase64Text( "" ); }
			}

			protected override bool HideListWhenNoFileChoice
			{
				get { return false; }
			}

			protected override string DisplayName( string fileName )
			{
				// Lists only the file name without folder or extension; for example, a path ending
				// in keys.cnt is shown as keys.
				return Path.GetFileNameWithoutExtension( fileName );
			}
		}

        #endregion
    }
}
