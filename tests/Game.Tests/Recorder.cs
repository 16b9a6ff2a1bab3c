/*
 * Records the notifications a test subscribes to, in the order they arrive. Observe puts a
 * Recorder on a new GameObject and registers it with the default NotificationCenter for each name
 * given. The center then calls the handler method named after each notification, and every handler
 * passes it to Note. Note appends one entry to each of four parallel lists, so Names, Count and
 * Cues can later read them by the same index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Observes notifications by name, as the game's scripts do, and keeps what it received, in its order.
// The stand-in NotificationCenter calls the observer's method named after the notification: one a name below.
public class Recorder : MonoBehaviour
{
	/// <summary>
	/// m_Received, m_Names, m_Data and m_Senders grow together in Note, one entry each per
	/// notification, so index i in every list describes the same notification.
	/// </summary>
	public readonly List<NotificationCenter.Notification> m_Received = new List<NotificationCenter.Notification>();
	public readonly List<string> m_Names = new List<string>();
	// A copy of each notification's data: some posters reuse their table.
	public readonly List<Hashtable> m_Data = new List<Hashtable>();
	public readonly List<Component> m_Senders = new List<Component>();
	// The sounds asked for, kept as they come (SoundHelper reuses one table for every sound).
	public readonly List<SoundType.FXSoundType> m_Sounds = new List<SoundType.FXSoundType>();

	/// <summary>
	/// Registers the new recorder for each name in the order given. With no names it is registered
	/// for nothing and hears nothing.
	/// </summary>
	public static Recorder Observe(params string[] names)
	{
		Recorder r = new GameObject("Recorder").AddComponent<Recorder>();
		foreach (string name in names)
			NotificationCenter.DefaultCenter.AddObserver(r, name);
		return r;
	}

	/// <summary>
	/// Reads each name from the stored notification objects rather than from m_Names. The order is
	/// the same because Note fills both lists together.
	/// </summary>
	public List<string> Names()
	{
		return m_Received.ConvertAll(n => n.name);
	}

	/// <summary>
	/// Counts exact, case-sensitive matches among the names heard, returning 0 for a name never
	/// received.
	/// </summary>
	public int Count(string name)
	{
		return m_Names.FindAll(n => n == name).Count;
	}

	// The names heard, a cutscene step's cue after its name ("OnCutsceneEvent:Done").
	public List<string> Cues()
	{
		List<string> cues = new List<string>();
		for (int i = 0; i < m_Names.Count; i++)
			cues.Add(m_Data[i] != null && m_Data[i].ContainsKey("event") ? m_Names[i] + ":" + m_Data[i]["event"] : m_Names[i]);
		return cues;
	}

	void Note(NotificationCenter.Notification n)
	{
		m_Received.Add(n);
		m_Names.Add(n.name);
		// Copying the table keeps each entry as it was when posted. Null data is stored as null,
		// so m_Data still lines up with m_Names for Cues.
		m_Data.Add(n.data == null ? null : new Hashtable(n.data));
		m_Senders.Add(n.sender);
	}

	/// <summary>
	/// Note runs first, so the notification is recorded before the sound type is read. The data
	/// must hold a "soundType" key whose value is a SoundType.FXSoundType, since the value is
	/// indexed and unboxed straight to that enum.
	/// </summary>
	void OnPlayFXSound(NotificationCenter.Notification n) { Note(n); m_Sounds.Add((SoundType.FXSoundType)n.data["soundType"]); }
	/// <summary>
	/// Each of these handlers only records its notification. A name passed to Observe is recorded
	/// only if a method here is named after it.
	/// </summary>
	void OnActivateDarkness(NotificationCenter.Notification n) { Note(n); }
	void OnActivateFog(NotificationCenter.Notification n) { Note(n); }
	void OnActivateInventoryItem(NotificationCenter.Notification n) { Note(n); }
	void OnAddDonut(NotificationCenter.Notification n) { Note(n); }
	void OnAddHit(NotificationCenter.Notification n) { Note(n); }
	void OnBankValidate(NotificationCenter.Notification n) { Note(n); }
	void OnBombExploded(NotificationCenter.Notification n) { Note(n); }
	void OnBombReached(NotificationCenter.Notification n) { Note(n); }
	void OnBookHit(NotificationCenter.Notification n) { Note(n); }
	void OnBossWin(NotificationCenter.Notification n) { Note(n); }
	void OnBoxLoaded(NotificationCenter.Notification n) { Note(n); }
	void OnBoxUnLoaded(NotificationCenter.Notification n) { Note(n); }
	void OnBrokenComputerUsed(NotificationCenter.Notification n) { Note(n); }
	void OnCameraLock(NotificationCenter.Notification n) { Note(n); }
	void OnCameraUnlock(NotificationCenter.Notification n) { Note(n); }
	void OnCheckPoint(NotificationCenter.Notification n) { Note(n); }
	void OnCutsceneEvent(NotificationCenter.Notification n) { Note(n); }
	void OnCutsceneOver(NotificationCenter.Notification n) { Note(n); }
	void OnDarknessActivated(NotificationCenter.Notification n) { Note(n); }
	void OnDarknessDeActivated(NotificationCenter.Notification n) { Note(n); }
	void OnDeActivateDarkness(NotificationCenter.Notification n) { Note(n); }
	void OnDeActivateFog(NotificationCenter.Notification n) { Note(n); }
	void OnDeactivateInventoryItem(NotificationCenter.Notification n) { Note(n); }
	void OnDialogFinished(NotificationCenter.Notification n) { Note(n); }
	void OnDisableInventory(NotificationCenter.Notification n) { Note(n); }
	void OnDisplayScreen(NotificationCenter.Notification n) { Note(n); }
	void OnEnableInteractions(NotificationCenter.Notification n) { Note(n); }
	void OnEnableInventory(NotificationCenter.Notification n) { Note(n); }
	void OnEndCutscene(NotificationCenter.Notification n) { Note(n); }
	void OnEnterBorderPipe(NotificationCenter.Notification n) { Note(n); }
	void OnFullGameCanceled(NotificationCenter.Notification n) { Note(n); }
	void OnFullGamePurchased(NotificationCenter.Notification n) { Note(n); }
	void OnGameOver(NotificationCenter.Notification n) { Note(n); }
	void OnGamePreReset(NotificationCenter.Notification n) { Note(n); }
	void OnGameResetToInitialState(NotificationCenter.Notification n) { Note(n); }
	void OnGameResetToPreviousState(NotificationCenter.Notification n) { Note(n); }
	void OnHelicoDrop(NotificationCenter.Notification n) { Note(n); }
	void OnInfectedByLaxative(NotificationCenter.Notification n) { Note(n); }
	void OnInventoryItemClicked(NotificationCenter.Notification n) { Note(n); }
	void OnLeaveBorderPipe(NotificationCenter.Notification n) { Note(n); }
	void OnLevelFinished(NotificationCenter.Notification n) { Note(n); }
	void OnLoadCheckPoint(NotificationCenter.Notification n) { Note(n); }
	void OnLoadScene(NotificationCenter.Notification n) { Note(n); }
	void OnNewRobotRepaired(NotificationCenter.Notification n) { Note(n); }
	void OnObjectFallenFromConveyorBelt(NotificationCenter.Notification n) { Note(n); }
	void OnPauseGame(NotificationCenter.Notification n) { Note(n); }
	void OnPlayJingle(NotificationCenter.Notification n) { Note(n); }
	void OnPlayMusic(NotificationCenter.Notification n) { Note(n); }
	void OnPlayerInPipe(NotificationCenter.Notification n) { Note(n); }
	void OnPlayerOutPipe(NotificationCenter.Notification n) { Note(n); }
	void OnPlayerStopped(NotificationCenter.Notification n) { Note(n); }
	void OnRemoveItemFromInventory(NotificationCenter.Notification n) { Note(n); }
	void OnRepairRobot(NotificationCenter.Notification n) { Note(n); }
	void OnResetBoss1GUI(NotificationCenter.Notification n) { Note(n); }
	void OnRetryLevel(NotificationCenter.Notification n) { Note(n); }
	void OnRobotRestarted(NotificationCenter.Notification n) { Note(n); }
	void OnRobotStopped(NotificationCenter.Notification n) { Note(n); }
	void OnSetLevelSelectionParameters(NotificationCenter.Notification n) { Note(n); }
	void OnSetMenuState(NotificationCenter.Notification n) { Note(n); }
	void OnStartCutscene(NotificationCenter.Notification n) { Note(n); }
	void OnStaticSaveLoaded(NotificationCenter.Notification n) { Note(n); }
	void OnUnPauseGame(NotificationCenter.Notification n) { Note(n); }
}
