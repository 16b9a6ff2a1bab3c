/*
 * Passes named animation events from its own object to the assigned screen's OnAnimationEvent.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GUI/GUIAnimationEvent")]
public class GUIAnimationEvent : MonoBehaviour {

	public GUIScreen m_MainScreen;
	public void OnEvent(string eventName) {
		m_MainScreen.OnAnimationEvent(eventName);
	}
}
