/*
 * Keeps its object alive across scene loads and fills a rumbleByteLength-byte buffer with 0xFF in
 * Awake; OnShake only writes a log line.
 */
using UnityEngine;

public class MPControllerShaker : MonoBehaviour 
{	
	int rumbleByteLength = 1;
	int rumbleBitCount = 3;
	byte[] rumbleData;
	
	float shakeDelay = 0.5f;
	bool shaking=false;
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		rumbleData = new byte[rumbleByteLength];
		for(int i=0;i<rumbleByteLength;i++)
		{
			
			rumbleData[i] = 0xFF;
		}
	}
	
	void Update () 
	{
	}
	
	public void OnShake()
	{
		Debug.Log("OnShake");
	}
	
}
