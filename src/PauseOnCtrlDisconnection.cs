/*
 * Posts OnOpenPS when the main controller disconnects and OnClosePS when it reconnects, the same
 * notifications the console-button handler sends, and detaches both handlers on destroy.
 */
using UnityEngine;

public class PauseOnCtrlDisconnection : MonoBehaviour
{
	void Awake()
	{
		MPAppEvents.OnMainControllerDisconnected += OnDisconnect;
		MPAppEvents.OnMainControllerReconnected += OnReconnect;
	}
	
	void OnDestroy()
	{
		MPAppEvents.OnMainControllerDisconnected -= OnDisconnect;
		MPAppEvents.OnMainControllerReconnected -= OnReconnect;
	}
	
	void OnDisconnect()
	{
        NotificationCenter.DefaultCenter.PostNotification(this, "OnOpenPS");
	}
	
	void OnReconnect()
	{
        NotificationCenter.DefaultCenter.PostNotification(this, "OnClosePS");
	}
}
