/*
 * Debug helper that logs, each frame, every held button 0 to 9 on joysticks 1 to 4 and every
 * nonzero DUMMY_P axis 1 to 11 for players 1 to 4.
 */
using UnityEngine;

public class InputTester : MonoBehaviour 
{
	void Start()
	{
	
	}
	
	void Update () 
	{
		for(int i=1;i<=4;i++)
		{
			for(int j=0;j<10;j++)			
			{
				string keyName = "joystick "+i+" button "+j;
			    if (Input.GetKey(keyName))
				{
					Debug.Log("Key Pressed ! "+keyName);
				}
			}
		}
		
		for(int i=1;i<=4;i++)
		{
			for(int j=1;j<12;j++)			
			{
				string axisName = "DUMMY_P"+i+"_A"+j;
				if(Input.GetAxis(axisName)>0 || Input.GetAxis(axisName)<0)
				{
					Debug.Log("Axis used : "+axisName);
				}
			}
		}
	}
}
