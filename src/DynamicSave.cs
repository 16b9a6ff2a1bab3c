/*
 * Keeps a list of registered state objects and drives them all at once. A checkpoint makes each
 * one save its state with the player and camera positions. A retry resets each one to its initial
 * state, and loading a checkpoint rolls each one back to its last saved state. Each reset sits
 * between a pre-reset notification and a matching post-reset one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Save/DynamicSave")]
public class DynamicSave : MonoBehaviour
{
	private List<IStateObject> m_StateObjects;

	void Awake()
	{
		// init members
		m_StateObjects = new List<IStateObject>();
		// The component disables itself, since its work runs only when one of the notifications
		// registered below calls the handler method of the same name.
		enabled = false;

		// hook to events
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRetryLevel");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnCheckPoint");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnLoadCheckPoint");
	}

	public void AddStateObject(IStateObject stateObject)
	{
		m_StateObjects.Add(stateObject);
	}

	public void RemoveStateObject(IStateObject stateObject)
	{
		m_StateObjects.Remove(stateObject);
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		foreach (IStateObject stateObject in m_StateObjects)
			stateObject.SaveState(playerPos, cameraPos);
	}

	public void ResetToInitialState()
	{
		// Listeners get the pre-reset notice before any object changes, and the specific reset
		// notice only after every object has reset.
		NotificationCenter.DefaultCenter.PostNotification(this, "OnGamePreReset");

		foreach (IStateObject stateObject in m_StateObjects)
			stateObject.ResetToInitialState();

		NotificationCenter.DefaultCenter.PostNotification(this, "OnGameResetToInitialState");
	}

	public void ResetToPreviousState()
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnGamePreReset");

		foreach (IStateObject stateObject in m_StateObjects)
			stateObject.ResetToPreviousState();

		NotificationCenter.DefaultCenter.PostNotification(this, "OnGameResetToPreviousState");
	}

	void OnRetryLevel()
	{
		ResetToInitialState();
	}

	void OnCheckPoint(NotificationCenter.Notification notif)
	{
		Hashtable data = notif.data;

		// The notification data must hold a Vector3 under both keys; a missing key yields null and
		// the unboxing cast throws.
		Vector3 playerPosition = (Vector3)data["playerPosition"];
		Vector3 cameraPosition = (Vector3)data["cameraPosition"];

		SaveState(playerPosition, cameraPosition);
	}

	void OnLoadCheckPoint()
	{
		ResetToPreviousState();
	}
}
