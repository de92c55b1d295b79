// Engine stand-in: Engine.Utils.ResourceUtils, the resource browser that property editors open.
// The delegate is the host's to set; the stand-in's own is a WinForms dialog that lists the files
// of the data folder that the filter lets through, and returns the chosen one.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Engine.FileSystem;

namespace Engine.Utils
{
	public static class ResourceUtils
	{
		/// <summary>Lets the user choose a resource of the type ("" for any file) among the files that
		/// the filter accepts; true, with the chosen name, when a file was chosen.</summary>
		public delegate bool DoUITypeEditorEditValueDelegateType( string resourceType, ref string resourceName, Predicate<string> shouldAddDelegate );

		public static DoUITypeEditorEditValueDelegateType DoUITypeEditorEditValueDelegate = ShowResourceBrowser;

		static bool ShowResourceBrowser( string resourceType, ref string resourceName, Predicate<string> shouldAddDelegate )
		{
			string directory = VirtualFileSystem.ResourceDirectory;
			string[] files = Directory.Exists( directory ) ? Directory.GetFiles( directory, "*", SearchOption.AllDirectories )
				.Select( f => f.Substring( directory.Length ).Replace( '\\', '/' ).TrimStart( '/' ) )
				.Where( f => shouldAddDelegate == null || shouldAddDelegate( f ) ).OrderBy( f => f ).ToArray() : new string[ 0 ];

			using( Form form = new Form() )
			{
				form.Text = "Select resource";
				form.Name = "ResourceBrowser";
				ListBox list = new ListBox { Name = "Files", Dock = DockStyle.Fill };
				list.Items.AddRange( files );
				list.SelectedItem = files.Contains( resourceName ) ? resourceName : null;
				Button ok = new Button { Name = "OK", Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
				Button cancel = new Button { Name = "Cancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
				list.DoubleClick += delegate { form.DialogResult = DialogResult.OK; };
				form.Controls.Add( list );
				form.Controls.Add( ok );
				form.Controls.Add( cancel );
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				if( form.ShowDialog() != DialogResult.OK || list.SelectedItem == null )
					return false;
				resourceName = (string)list.SelectedItem;
				return true;
			}
		}
	}
}
