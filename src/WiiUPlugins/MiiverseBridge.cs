/*
 * Static bridge to the Miiverse service that makes no native calls: Init only sets the initialized
 * flag, the open and stamp calls return false, the memory and error queries return zero, and
 * DownloadPosts returns null with the cancel flag false.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace WiiUPlugins
{
	public class MiiverseBridge
	{
		static bool s_isInitialized = false;
		/// <summary>
		/// Nothing in this class sets these, so DidInitializeFail reports false and
		/// GetInitializationErrorCode returns zero.
		/// </summary>
		static bool s_initializeFailed = false;
		static uint s_initilizationErrorCode = 0;
		static StringBuilder s_stringBuilder = new StringBuilder(1024);
		
		public static bool Init()
		{
            s_isInitialized = true;
			return s_isInitialized;
		}
		public static bool DidInitializeFail()
		{
			return s_initializeFailed;
		}
		public static uint GetInitializationErrorCode()
		{
			return s_initilizationErrorCode;
		}

        public static uint GetPostAppErrorCode()
        {
            return 0;
        }
		
		public static bool IsInitialized()
		{
			return s_isInitialized;
		}
		
		public static void PrintMemStats()
		{
		}
		
		public static void Finalize_Lib()
		{
		}				
		
		public static void Cancel()
		{
		}
		
		public static bool ReserveMemory( int megs )
		{  
            return true;
		}
		
		public static long GetMemoryUse()
		{
            return 0;
        }
		
		public static bool OpenPostApplication(PostParameters p)
		{
            return false;
		}
		
		public static bool OpenMiiverseToPost( string postID )
		{
            return false;
		}
		
		public static bool OpenMiiverseToTopic( string topic )
		{
            return false;
		}
		
		public static bool OpenPostApplicationForComment( string postID )
		{
            return false;
		}
		
		public static bool AddStamp( byte[] bytes )
		{			
			return false;
		}        

		
		/// <summary>
		/// Returns null whether or not Init has run; Miiverse.Run then skips caching and delivers
		/// the search with a null post list.
		/// </summary>
		public static List<MiiversePost> DownloadPosts( string searchKey, int numToDownload, bool includeSpoilers, MiiversePostCache postCache, out bool wasCancelled )
		{
			List<MiiversePost> toReturn = null;
			wasCancelled = false;
			if( s_isInitialized == false)
			{
				return toReturn;
			}
					
			return toReturn;
		}
	}
}
