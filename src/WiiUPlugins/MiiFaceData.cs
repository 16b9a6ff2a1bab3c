using UnityEngine;
using System;

namespace WiiUPlugins
{
    public class MiiFaceData : ThreadSafePoolableObject
    {
        static int s_uniqueID = 0;            


        public bool isValid = false;
        public IntPtr fflStoreDataPtr = IntPtr.Zero;
        public int uniqueID = 0;
        public int feeling = 0;
		
		/// <summary>
		/// Each instance allocates its native store data once, on the Wii U only. Pooled reuse keeps
		/// the same pointer.
		/// </summary>
		public MiiFaceData()
		{
			if (Platform.GetPlatform() == Platform.PlatformTypes.WIIU)
			{
				fflStoreDataPtr = MiiBridge.AllocateFFLStoreData();
			}
		}

        void ThreadSafePoolableObject.CheckIn()
        {
            isValid = false;            
        }

        /// <summary>
        /// A fresh uniqueID on every checkout lets one pooled object be told apart across reuses.
        /// </summary>
        void ThreadSafePoolableObject.CheckOut()
        {
            isValid = false;                       
            uniqueID = s_uniqueID++;
        }        
    }
}
