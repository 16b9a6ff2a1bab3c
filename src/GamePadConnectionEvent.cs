/*
 * Each frame checks the controller and calls ControllerReconnection or ControllerDisconnection
 * only when mConnected differs from the previous frame, starting from connected.
 */
using UnityEngine;

public class GamePadConnectionEvent : GenericConnectionEvent
{
	private bool mConnected = true;
	public GamePadConnectionEvent (){
	}
	
	private void  Update (){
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
	
	private void  CheckController (){
			
	}
}
