/*
 * Compares the connection state each frame with the previous frame and raises
 * ControllerReconnection or ControllerDisconnection only on a change, starting from connected.
 */
using UnityEngine;

public class ProCtrlConnectionEvent : GenericConnectionEvent
{
	public int watchChannel;
	
	private bool mConnected = true;
	
	public ProCtrlConnectionEvent () {
	}
	
	private void  Update () {
		bool previousConnectionStatus = mConnected;
		CheckController();
		
		if (mConnected != previousConnectionStatus){
			if (mConnected) {
				ControllerReconnection();
			}else {
				ControllerDisconnection();
			}
		}
	}
	
	private void  CheckController () {
	}
}
