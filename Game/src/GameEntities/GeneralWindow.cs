using System;
using System.Drawing;
using System.IO;
using Engine.FileSystem;
using Engine.MathEx;
using Engine.UISystem;

namespace GameEntities
{
	public partial class GeneralWindow : EControl
	{
		/// <summary>
		/// The part of a control's back texture that is not transparent, in texture coordinates (0 to
		/// 1); the whole texture when the control has none or its image cannot be read.
		/// </summary>
		public class OpaqueRegion
		{
			Rect rect = new Rect( 0, 0, 1, 1 );

			public OpaqueRegion( EControl control )
			{
				if( control.BackTexture == null || !VirtualFile.Exists( control.BackTexture.Name ) )
					return;
				using( Stream stream = VirtualFile.Open( control.BackTexture.Name ) )
				using( Bitmap image = new Bitmap( stream ) )
				{
					int left = image.Width, top = image.Height, right = -1, bottom = -1;
					for( int y = 0; y < image.Height; y++ )
					{
						for( int x = 0; x < image.Width; x++ )
						{
							if( image.GetPixel( x, y ).A == 0 )
								continue;
							left = Math.Min( left, x );
							top = Math.Min( top, y );
							right = Math.Max( right, x );
							bottom = Math.Max( bottom, y );
						}
					}
					if( right != -1 )
						rect = new Rect( (float)left / image.Width, (float)top / image.Height, (float)( right + 1 ) / image.Width, (float)( bottom + 1 ) / image.Height );
				}
			}

			public static explicit operator Rect( OpaqueRegion region )
			{
				return region.rect;
			}
		}
	}
}
