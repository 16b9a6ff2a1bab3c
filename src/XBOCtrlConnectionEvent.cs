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
}
