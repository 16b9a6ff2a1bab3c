/*
 * On Awake, turns its game object on or off according to the activeForDrmFree flag alone, which
 * can be set per object in the inspector.
 */
using UnityEngine;

public class ActivateForPlatform : MonoBehaviour 
{
	public bool activeForPS3 = true;
	public bool activeForPSP2 = true;
	public bool activeForPS4 = true;
	public bool activeForWiiU = true;
	public bool activeForXboxOne = true;
	public bool activeForSteam = true;
	public bool activeForDrmFree = true;
	public bool activeForEditor = true;
	
	void Awake()
	{
			if(activeForDrmFree)
			{
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
		
	}
}
