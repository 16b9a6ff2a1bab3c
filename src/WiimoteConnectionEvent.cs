/*
 * On Start, resets wiimoteConnected to false and launches the checkWiimote coroutine for this
 * GenericConnectionEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WiimoteConnectionEvent : GenericConnectionEvent
{
	public int chan;	
	
	private bool wiimoteConnected;
	private float checkDelay= 0.3f;
	
	
	public WiimoteConnectionEvent () 
	{
	}
	
	void Start () 
	{
		wiimoteConnected = false;
		
		StartCoroutine(checkWiimote());
	}
	
	IEnumerator checkWiimote ()
	{
		yield break;
	}
}
