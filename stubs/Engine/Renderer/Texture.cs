// Engine stand-in: Engine.Renderer textures as data. A texture is its file name and its size in
// pixels, read from the image file under the data folder; a missing file gives no texture. Also the
// property-grid editor of a texture property (an attribute only: the stand-in has no property grid).
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using Engine.FileSystem;
using Engine.MathEx;

namespace Engine.Renderer
{
	public class Texture
	{
		string name;
		Vec2i size;

		internal Texture( string name, Vec2i size )
		{
			this.name = name;
			this.size = size;
		}

		public string Name { get { return name; } }

		public Vec2i Size { get { return size; } }
	}

	public class TextureManager
	{
		static TextureManager instance = new TextureManager();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public static TextureManager Instance { get { return instance; } }

		public Texture Load( string name )
		{
			Texture texture;
			if( textures.TryGetValue( name, out texture ) )
				return texture;
			if( !VirtualFile.Exists( name ) )
				return null;
			using( Stream stream = VirtualFile.Open( name ) )
			using( Image image = Image.FromStream( stream ) )
				texture = new Texture( name, new Vec2i( image.Width, image.Height ) );
			textures.Add( name, texture );
			return texture;
		}
	}

	public class EditorTextureUITypeEditor : UITypeEditor
	{
	}
}
