/*
 * Builds a sorted, read-only list of files supplied by a subclass, together with matching display
 * names, once at construction. When attached, it fills the "buttonList" list box with those names
 * and selects an item. It then passes each valid selection change to the SelectionChange event and
 * to OnSelectionChange. Double-clicking an item, clicking the "mainMenu" button or calling
 * Continue loads the chosen file by calling the index Load overload and then the path Load
 * overload.
 */
namespace GameSpecific {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;

	using Engine;
	using Engine.Renderer;
	using Engine.UISystem;
	using Engine.MathEx;
	using Engine.EntitySystem;
	using Engine.MapSystem;

	public abstract partial class FileBrowsingWindow : DefaultMenuWindow
	{
		EListBox listBox;

		protected readonly ReadOnlyCollection<string> SelectableFiles;

		readonly ReadOnlyCollection<string> displayNames;

		protected abstract string[] GetFiles();

		public FileBrowsingWindow()
		{
			var files = new List<string>();

			// A null result from GetFiles is treated as an empty file list.
			foreach (var file in GetFiles() ?? new string[0])
			{
				files.Add(file);
			}

			files.Sort(delegate(string a, string b) { return a.CompareTo(b); });

			// SelectableFiles, displayNames and the list box items share indices, which is how an
			// item index maps back to a file path.
			SelectableFiles = new ReadOnlyCollection<string>(files);

			var names = new List<string>();

			foreach (var file in SelectableFiles)
			{
				names.Add(DisplayName(file));
			}

			displayNames = new ReadOnlyCollection<string>(names);
		}

		protected override DefaultMenuWindow DefaultDetachWindow
		{
			get
			{
				return new MainMenuWindow();
			}
		}

		protected virtual bool HideListWhenNoFileChoice
		{
			get
			{
				return true;
			}
		}

		protected virtual bool SortList
		{
			get
			{
				return false;
			}
		}

		protected virtual string DisplayName(string file)
		{
			// Keeps only the parent folder and the bare file name, so "Maps\Forest\Main.map"
			// becomes "Forest\Main".
			return (
				Path.GetFileName(Path.GetDirectoryName(file)) + @"\" +
				Path.GetFileNameWithoutExtension(file)
			);
		}

		protected int SelectedIndex
		{
			get
			{
				return listBox.SelectedIndex;
			}
			set
			{
				listBox.SelectedIndex = value;
			}
		}

		protected override void OnAttach()
		{
			base.OnAttach();
			OnDefaultAttach();

			listBox = (EListBox)window.Controls["buttonList"];

			if (listBox != null)
			{
				// With fewer than two files there is nothing to choose, so the list is hidden. It
				// is still filled and given a selection, so loading still works.
				if (HideListWhenNoFileChoice && SelectableFiles.Count < 2)
				{
					listBox.Visible = false;
				}

				foreach (string name in displayNames)
				{
					listBox.Items.Add(name);
				}

				EngineApp.Instance.DoMouseMove();

				listBox.SelectedIndexChange += delegate(EListBox sender)
				{
					if (sender.SelectedIndex != -1 && sender.SelectedIndex < SelectableFiles.Count)
					{
						if (SelectionChange != null)
							SelectionChange(SelectableFiles[sender.SelectedIndex]);

						OnSelectionChange(SelectableFiles[sender.SelectedIndex]);
					}
				};

				// Pulls a leftover index back into range. With no items it ends at -1.
				while (SelectedIndex > listBox.Items.Count - 1)
					SelectedIndex--;

				if (listBox.Items.Count != 0 && SelectedIndex == -1)
					SelectedIndex = 0;

				listBox.ItemMouseDoubleClick += delegate(object sender, EListBox.ItemMouseEventArgs args)
				{
					LoadFile(args.ItemIndex);
				};
			}

			if (window.Controls["mainMenu"] == null)
				return;

			// With no files there is nothing to load, so the button is disabled.
			if (SelectableFiles.Count == 0)
			{
				window.Controls["mainMenu"].Enable = false;
			}

			((EButton)window.Controls["mainMenu"]).Click += delegate(EButton sender)
			{
				LoadSelected();
			};
		}

		protected delegate void SelectionChangeDelegate(string file);

		protected event SelectionChangeDelegate SelectionChange;

		private void LoadSelected()
		{
			LoadFile(SelectedIndex);
		}

		private void LoadFile(int index)
		{
			// Ignores -1, which means nothing is selected, and any index past the end of the file
			// list.
			if (index != -1 && index < SelectableFiles.Count)
			{
				Load(index);
				Load(SelectableFiles[index]);
			}
		}

		protected virtual void OnSelectionChange(string file) { }
		protected virtual void Load(int index) { }
		protected virtual void Load(string file) { }

		public override bool Continue(string value)
		{
			// Returns true even when nothing was selected and nothing was loaded.
			LoadSelected();
			return true;
		}
	}
}
