using System.Collections.Generic;
using UnityEngine;

// Observes notifications by name, as the game's scripts do, and keeps what it received.
public class Recorder : MonoBehaviour
{
	public readonly List<NotificationCenter.Notification> m_Received = new List<NotificationCenter.Notification>();

	public static Recorder Observe(params string[] names)
	{
		Recorder r = new GameObject("Recorder").AddComponent<Recorder>();
		foreach (string name in names)
			NotificationCenter.DefaultCenter.AddObserver(r, name);
		return r;
	}

	public List<string> Names()
	{
		return m_Received.ConvertAll(n => n.name);
	}

	void OnCutsceneEvent(NotificationCenter.Notification n) { m_Received.Add(n); }
	void OnLoadScene(NotificationCenter.Notification n) { m_Received.Add(n); }
}
