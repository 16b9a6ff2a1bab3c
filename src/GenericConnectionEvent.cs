using UnityEngine;

/// <summary>
/// Base of the controller connection watchers. A watcher that sees its controller go or come back
/// calls ControllerDisconnection or ControllerReconnection, which tell the game through
/// MPAppEvents that the main controller was lost or found again.
/// </summary>
public class GenericConnectionEvent : MonoBehaviour
{
	protected void ControllerDisconnection()
	{
		Debug.Log("[GenericConnectionEvent] Main controller disconnected");
		MPAppEvents.FireMainControllerDisconnected();
	}

	protected void ControllerReconnection()
	{
		Debug.Log("[GenericConnectionEvent] Main controller reconnected");
		MPAppEvents.FireMainControllerReconnected();
	}
}
