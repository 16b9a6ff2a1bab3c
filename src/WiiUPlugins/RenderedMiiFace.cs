/*
 * Holds the raw bytes of a rendered Mii face, four per pixel in R, G, B, A order, and turns them
 * into a Unity texture: CreateTexture makes a new ARGB32 mipmapped texture, and FillInTexture
 * converts the bytes and uploads them into a given texture.
 */
using UnityEngine;

namespace WiiUPlugins
{
	public class RenderedMiiFace
	{
		public byte[] bytes;
		public int width, height;
		
		public int id;		
		
		/// <summary>
		/// Conversion buffer reused across calls, so 256x256 faces allocate no new Color array;
		/// other sizes get a fresh array.
		/// </summary>
		static Color[] s_colors = new Color[256*256];
		
		public Texture2D CreateTexture()
		{
			if( bytes == null )
			{
				Debug.LogWarning("Can't fill in face texture for non-rendered mii face");
				return null;
			}
			
			Texture2D tex = new Texture2D( width, height, TextureFormat.ARGB32, true );
			
			FillInTexture( tex );
			
			return tex;
		}
		
		public void FillInTexture( Texture2D texture )
		{
			if( bytes == null )
			{
				Debug.LogWarning("Can't fill in face texture for non-rendered mii face");
				return;
			}
				
			// A texture with another size or format is resized and reformatted rather than
			// rejected.
			if( texture.width != width || texture.height != height || texture.format != TextureFormat.ARGB32)
			{
				texture.Resize( width, height, TextureFormat.ARGB32, true );				
				Debug.LogWarning("Filling in a face texture, have to resize, different w/h/format?");				
			}
			
			texture.filterMode = FilterMode.Trilinear;
			texture.wrapMode = TextureWrapMode.Clamp;
			
			
			Color[] colors = s_colors;
			if( width != 256
			   || height != 256)
			{
				colors = new Color[width*height];
			}
						
			// Byte row y lands in texture row height-y-1, flipping the image vertically. For a
			// 256-high face, byte row 0 becomes texture row 255.
			for (int x = 0; x < width; x++)
			{
				for (int y = 0; y < height; y++)
				{
					int index = ((y*width+x)*4);
					int storeIndex = (height-y-1) * width + x;
					// Each byte is mapped to the 0 to 1 range; 128 becomes about 0.502.
					colors[storeIndex].r = bytes[index] / 255.0f;
					colors[storeIndex].g = bytes[index+1] / 255.0f;
					colors[storeIndex].b = bytes[index+2] / 255.0f;
					colors[storeIndex].a = bytes[index+3] / 255.0f;					
				}
			}
			
			texture.SetPixels (colors);
			texture.Apply();		
		}
		
	}
}
