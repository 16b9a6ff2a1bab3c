/*
 * Scene singleton for Mii faces: Create adds it on a new GameObject and Get returns it, which is
 * null until Create runs; both render requests return -1, and nothing in this class raises
 * OnMiiFaceReady.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace WiiUPlugins
{
	public class Mii : MonoBehaviour
	{
		//The mii must be loaded in the main game thread
		
		List<MiiFaceData> _miiFaces = new List<MiiFaceData>();
		
		static Mii s_instance;		
		public static void Create()
		{
			s_instance = new GameObject("__Mii__").AddComponent<Mii>();
		}
		public static Mii Get()
		{
			return s_instance;
		}
		
		public event Action<RenderedMiiFace> OnMiiFaceReady;
		
		public void FillInMiiFaceData( List<MiiversePost> posts )
		{
		}

        public int AsynchRenderMainAccountMiiFace()
        {
            return -1;
        }

        public int AsynchRenderMiiFaceDataFromPointer(MiiFaceData data)
        {
            return -1;
        }
		
	}
	
}
