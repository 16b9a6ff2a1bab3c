/*
 * Stays alive across scene loads and calls MPPlayerPrefs.Save after each level load.
 */
using UnityEngine;

public class SaveOnLevelLoaded : MonoBehaviour 
{	
	void Start()
	{
		DontDestroyOnLoad(gameObject);
	}	
	
	void OnLevelWasLoaded(int level)
	{
		MPPlayerPrefs.Save();
	}
}
