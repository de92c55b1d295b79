/*
 * Shows the player avatar's current and maximum amount of one resource type, using the box's
 * initial text (with surrounding quotes stripped) as a format string where {0} is the current
 * amount and {1} the maximum.
 */
using System.ComponentModel;
using Engine;
using Engine.Renderer;
using Engine.EntitySystem;
using Engine.UISystem;
using GameEntities;

namespace Engine.UISystem
{
	[BaseTemplateAttribute()]
	public class EResourceCounter : ETextBox
	{
		string format;
		string resourceTypeName = "";
		[Browsable( false )]
		[Serialize()]
		public string resource
		{
			get { return resourceTypeName; }
			set { resourceTypeName = value; }
		}

		[Category("Resource Counter")]
		public ResourceType Resource
		{
			get { return (ResourceType)EntityTypes.Instance.GetByName( resource ); }
			set { resource = value != null ? value.Name : ""; }
		}

		protected override void OnRenderUI( GuiRenderer renderer )
		{
			base.OnRenderUI( renderer );

			// The format is taken once, on the first render, before Text is overwritten with
			// counts; later changes to Text do not change it.
			if( format == null )
			{
				if( string.IsNullOrEmpty( Text ) )
					format = "";
				else
				{
					format = Text;
					if( format.Length > 1 && format[ format.Length - 1 ] == '"' )
						format = format.Substring( 0, format.Length - 1 );
					if( format.Length > 0 && format[ 0 ] == '"' )
						format = format.Substring( 1, format.Length - 1 );
				}
			}

			// With no avatar, the last shown text stays as it was.
			if( PlayerAvatar.AssociatedObject == null )
				return;

			ResourceRegenerator regenerator = ResourceRegenerator.Get(
				PlayerAvatar.AssociatedObject, Resource );
			if( regenerator == null )
			{
				// Clearing Text leaves the cached format intact, so the counter reappears once a
				// regenerator exists.
				Text = "";
				return;
			}

			// For example, format "{0}/{1}" with 30 of 100 gives "30/100".
			string newText = string.Format( format, regenerator.Resource,
				regenerator.ResourceMax );
			if( Text != newText )
				Text = newText;
		}
	}
}
