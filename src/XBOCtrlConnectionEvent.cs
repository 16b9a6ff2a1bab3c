using UnityEngine;

/// <summary>
/// Scan fields are in seconds. simulDisco is exposed in the inspector to force a disconnect state.
/// </summary>
public class XBOCtrlConnectionEvent : GenericConnectionEvent
{
	private float lastScanTime;
	private float delayBetweenScans = 1.0f;

	private bool mConnected = true;
	public bool simulDisco;
	
	public XBOCtrlConnectionEvent () 
	{
	}
	
	void Update ()
	{
		// A scan every delayBetweenScans; with no pad check here only simulDisco takes the
		// controller away. Only a change of state raises an event.
		if (Time.realtimeSinceStartup - lastScanTime < delayBetweenScans)
			return;
		lastScanTime = Time.realtimeSinceStartup;
		bool previousConnectionStatus = mConnected;
		mConnected = !simulDisco;
		if (mConnected != previousConnectionStatus){
			if (mConnected) {
				ControllerReconnection();
			}else {
				ControllerDisconnection();
			}
		}
	}
}
