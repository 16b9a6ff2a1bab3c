/*
 * Creates the Miiverse singleton and its polling thread when this component wakes.
 */
using UnityEngine;

namespace WiiUPlugins
{
	public class LifecycleComponent: MonoBehaviour
	{
		void Awake ()
		{
			Miiverse.Init ();
		}

		void OnApplicationQuit ()
		{
		}
	}
}
