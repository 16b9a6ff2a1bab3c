/*
 * Calls MPPlayerPrefs.Init once, delay seconds after Start.
 */
using UnityEngine;

public class InitSaveOnStart : MonoBehaviour 
{
	
	public float delay = 0.5f;
	// Use this for initialization
	void Start () 
	{
		Invoke("init",delay);
	}
	
	void init()
	{
		MPPlayerPrefs.Init();
	}
}
