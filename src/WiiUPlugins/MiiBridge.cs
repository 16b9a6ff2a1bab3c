/*
 * Static wrappers over the native MiiPlugin library. Init and Finalize_Lib reach the library only
 * on the Wii U platform. The data calls take the native store-data pointer held by a MiiFaceData
 * and write the native success result into its isValid field. Rendering takes several steps:
 * StartRenderingMiiFace hands over the data and signals the render thread, IsMiiFaceReady is
 * polled, and ReadFaceTexture copies out the pixels.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;

namespace WiiUPlugins
{	
	public class MiiBridge : MonoBehaviour
	{		
		#region DLL stuff
		[DllImport("MiiPlugin")]
		static extern int Mii_ReadFaceTexture (byte[] textureData);
		
		[DllImport("MiiPlugin")]
		static extern void Mii_Init ();
		
		[DllImport("MiiPlugin")]
		static extern void Mii_Shutdown ();
		
		[DllImport("MiiPlugin")]
		static extern bool Mii_IsReady ();
		
		[DllImport("MiiPlugin")]
		static extern void Mii_SetMiiData (IntPtr miiData, int feeling);

		[DllImport("MiiPlugin")]
		static extern bool Mii_GetMainAccountMiiData(IntPtr fflStoreDataPtr, ref int errorCode);

        [DllImport("MiiPlugin")]
        static extern bool Mii_FillInFaceDataFromPostPtr(IntPtr fflStoreDataPtr, IntPtr postPtr);

        [DllImport("MiiPlugin")]
        static extern IntPtr Mii_AllocateFFLStoreData();


		#endregion
		
		public static void Init ()
		{
            if (Platform.GetPlatform() == Platform.PlatformTypes.WIIU)
            {
                Mii_Init();
            }
		}
		
		public static void Finalize_Lib ()
		{
			Debug.Log ("Finalizing MiiBridge");
            if (Platform.GetPlatform() == Platform.PlatformTypes.WIIU)
            {
                Mii_Shutdown();
            }
		}

        public static void FillInFaceDataFromPostPtr(MiiFaceData faceData, IntPtr postPtr)
        {
            // fflStoreDataPtr is only allocated on the Wii U (see the MiiFaceData constructor), so
            // elsewhere it is IntPtr.Zero when passed here.
            faceData.isValid = Mii_FillInFaceDataFromPostPtr(faceData.fflStoreDataPtr, postPtr);
        }

        public static IntPtr AllocateFFLStoreData()
        {
            return Mii_AllocateFFLStoreData();
        }

	    public static void GetMainAccountMiiData(MiiFaceData faceData)
	    {
	        int errorCode = 0;
            faceData.isValid = Mii_GetMainAccountMiiData(faceData.fflStoreDataPtr, ref errorCode);

            // A nonzero native error code is shown through Utils.ViewError whatever isValid was
            // set to.
            if (errorCode != 0)
            {
                Utils.ViewError((uint)errorCode);
            }
	    }
				


		public static void StartRenderingMiiFace (IntPtr miiData, int feeling)
		{									
			Mii_SetMiiData (miiData, feeling);
			// IssuePluginEvent runs the plugin's callback on the render thread with this ID, so
			// the data must be set by the call above first.
			GL.IssuePluginEvent (2);		
		}
		
		public static bool IsMiiFaceReady ()
		{			
			return Mii_IsReady ();	
		}
	



        public static RenderedMiiFace ReadFaceTexture()
		{
			RenderedMiiFace face = new RenderedMiiFace();
			face.width = face.height = 256;
			// 256*256*4 = 262144 bytes, four per pixel; each is preset to 255, so any byte the
			// native call leaves unwritten reads as 255.
			byte[] bytes = new byte[256 * 256 * 4];//RGBA32
			for(int i = 0; i < 256*256*4; i++)
			{
				bytes[i] = byte.MaxValue;
			}		
			face.bytes = bytes;
			Mii_ReadFaceTexture (bytes);
			
			return face;
		}
	}
}
