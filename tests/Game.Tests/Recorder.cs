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
	void OnStaticSaveLoaded(NotificationCenter.Notification n) { m_Received.Add(n); }

	// The sounds asked for, kept as they come (SoundHelper reuses one table for every sound).
	public readonly List<SoundType.FXSoundType> m_Sounds = new List<SoundType.FXSoundType>();
	void OnPlayFXSound(NotificationCenter.Notification n) { m_Received.Add(n); m_Sounds.Add((SoundType.FXSoundType)n.data["soundType"]); }
	void OnSetMenuState(NotificationCenter.Notification n) { m_Received.Add(n); }
	void OnFullGamePurchased(NotificationCenter.Notification n) { m_Received.Add(n); }
	void OnFullGameCanceled(NotificationCenter.Notification n) { m_Received.Add(n); }
	void OnDialogFinished(NotificationCenter.Notification n) { m_Received.Add(n); }
	void OnPauseGame(NotificationCenter.Notification n) { m_Received.Add(n); }
	void OnUnPauseGame(NotificationCenter.Notification n) { m_Received.Add(n); }
	void OnBankValidate(NotificationCenter.Notification n) { m_Received.Add(n); }
	void OnInventoryItemClicked(NotificationCenter.Notification n) { m_Received.Add(n); }
	void OnRetryLevel(NotificationCenter.Notification n) { m_Received.Add(n); }
	void OnLoadCheckPoint(NotificationCenter.Notification n) { m_Received.Add(n); }
}
