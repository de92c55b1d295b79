// Engine stand-in: Engine.UISystem.EMiniMap, the map seen from above. As it draws, it asks for each
// object of the map how its icon is drawn: the image that the map's game type handler gives it (the
// game's GameTypeHandler.GetConditionalImage, found by its name: usage type names and a colour), and
// whether the listeners of DrawConditionalIcon give it its conditional icon. The stand-in draws no
// picture: an object's image and its conditional icon are drawn as a text (the screen dump shows it).
using System.Reflection;
using Engine.EntitySystem;
using Engine.MapSystem;
using Engine.MathEx;
using Engine.Renderer;

namespace Engine.UISystem
{
	public class EMiniMap : EControl
	{
		public delegate void DrawConditionalIconDelegate( MapObject mapObject, ref bool draw );

		public static event DrawConditionalIconDelegate DrawConditionalIcon;

		protected override void OnRenderUI( GuiRenderer renderer )
		{
			base.OnRenderUI( renderer );
			if( Map.Instance == null )
				return;
			PropertyInfo property = Map.Instance.GetType().GetProperty( "GameTypeHandler" );
			object handler = property != null ? property.GetValue( Map.Instance, null ) : null;
			foreach( Entity entity in Map.Instance.Children )
			{
				MapObject obj = entity as MapObject;
				if( obj == null )
					continue;
				object[] image = { obj, null, new ColorValue( 1, 1, 1 ) };
				if( handler != null )
					handler.GetType().GetMethod( "GetConditionalImage" ).Invoke( handler, image );
				bool draw = false;
				if( DrawConditionalIcon != null )
					DrawConditionalIcon( obj, ref draw );
				string[] typeNames = (string[])image[ 1 ];
				bool imaged = typeNames != null && typeNames.Length != 0;
				if( draw || imaged )
					renderer.AddText( ( obj.Name != "" ? obj.Name : obj.Type.Name ) + ":" + ( draw ? " conditional icon" : "" ) +
						( imaged ? " " + string.Join( " ", typeNames ) + " (" + image[ 2 ] + ")" : "" ),
						obj.Position.ToVec2(), HorizontalAlign.Center, VerticalAlign.Center, (ColorValue)image[ 2 ] );
			}
		}
	}
}
