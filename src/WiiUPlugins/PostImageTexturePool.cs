/*
 * Lazily created singleton pool of 320x120 RGBA32 mipmapped textures with clamped wrapping and
 * trilinear filtering, the same size as the generated post images in Miiverse; check-in and
 * check-out do no per-texture work.
 */
using UnityEngine;

namespace WiiUPlugins
{
	public class PostImageTexturePool : BasePool<Texture2D> 
	{
        /// <summary>
        /// Private, so Instance is the only way to obtain the pool.
        /// </summary>
        PostImageTexturePool() { }
        public static PostImageTexturePool s_instance = null;
		public static PostImageTexturePool Instance()
		{
			if(s_instance == null)
				s_instance = new PostImageTexturePool();
			 
			return s_instance;
		}
						
		protected override void CheckOutImpl(Texture2D objectToCheckOut)
		{
		}
		
		protected override void CheckInImpl(Texture2D objectToCheckIn)
		{	
            
		}		
				
		protected override Texture2D Create(string poolName)
		{
            Texture2D texData = new Texture2D(320, 120, TextureFormat.RGBA32, true);
			texData.wrapMode = TextureWrapMode.Clamp;
			texData.filterMode = FilterMode.Trilinear;		
			
			return texData;
		}	
	}
}
