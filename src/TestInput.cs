/*
 * Debug helper that logs, each frame, every KeyCode held, from None up to Joystick4Button19.
 */
using UnityEngine;
using System.Collections.Generic;

public class TestInput : MonoBehaviour 
{
	public List<string> axis;
	
	void Start()
	{
	
	}
	
	void Update () 
	{
		for(int i = (int)KeyCode.None;i<=(int)KeyCode.Joystick4Button19;i++)
	        if (Input.GetKey((KeyCode)i))
				Debug.Log("keycode : "+(KeyCode)i);
	}
}
