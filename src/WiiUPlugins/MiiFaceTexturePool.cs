/*
 * Lazily created singleton pool of 256x256 ARGB32 mipmapped textures with clamped wrapping and
 * trilinear filtering, the size of a rendered Mii face; check-in and check-out do no per-texture
 * work.
 */
using UnityEngine;

namespace WiiUPlugins
{
	public class MiiFaceTexturePool : BasePool<Texture2D> 
	{
        /// <summary>
        /// Private, so Instance is the only way to obtain the pool.
        /// </summary>
        MiiFaceTexturePool() { }
        public static MiiFaceTexturePool s_instance = null;
		public static MiiFaceTexturePool Instance()
		{
			if(s_instance == null)
				s_instance = new MiiFaceTexturePool();
			 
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
			Texture2D texData = new Texture2D (256,256, TextureFormat.ARGB32, true);
			texData.wrapMode = TextureWrapMode.Clamp;
			texData.filterMode = FilterMode.Trilinear;
			return texData;
		}	
	}
}
