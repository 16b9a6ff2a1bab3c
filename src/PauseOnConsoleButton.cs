/*
 * Turns hardware menu open and close events, and app suspension, into the OnOpenPS and OnClosePS
 * notifications; suspension uses the open handler.
 */
using UnityEngine;

public class PauseOnConsoleButton : MonoBehaviour
{
	public bool simulOpen =false;
	public bool simulClose = false;
	void Awake()
	{
		
		MPAppEvents.OnHardwareMenuOpened += OnHardwareMenuOpened;
		MPAppEvents.OnSuspending += OnHardwareMenuOpened;
		MPAppEvents.OnHardwareMenuClosed += OnHardwareMenuClosed;
	}
	
	/// <summary>
	/// Removes the same handlers added in Awake so the events no longer reach a destroyed object.
	/// </summary>
	void OnDestroy()
	{
		MPAppEvents.OnHardwareMenuOpened -= OnHardwareMenuOpened;
		MPAppEvents.OnSuspending -= OnHardwareMenuOpened;
		MPAppEvents.OnHardwareMenuClosed -= OnHardwareMenuClosed;
	}
	
	void OnHardwareMenuOpened()
	{
        NotificationCenter.DefaultCenter.PostNotification(this, "OnOpenPS");
	}
	
	void OnHardwareMenuClosed()
	{
        NotificationCenter.DefaultCenter.PostNotification(this, "OnClosePS");
	}
}
