using UnityEngine;
using System.Collections;

/// <summary>
/// The boss of world 1. A bomb the player sends along one of m_ConveyorBelts falls on it at the
/// belt's end: it blows up there and is a hit (OnBombReached, which takes a bar off Boss1GUI);
/// the m_MaxHitCount-th hit plays its death cutscene. Cutscenes play its clips through
/// CutscenePlayAnimation. Any reset heals it and refills the bars.
/// </summary>
[AddComponentMenu("Scripts/Characters/Boss1")]
public class Boss1 : MonoBehaviour
{
	public ConveyorBelt[]	m_ConveyorBelts;		// The belts whose end is at the boss
	public USSequencer		m_DeathCutscene;
	public int				m_MaxHitCount = 4;	// One per bar of Boss1GUI

	private tk2dAnimatedSprite	m_Animation;
	private string				m_CutsceneEvent = string.Empty;
	private int					m_HitCount = 0;

	private void Start()
	{
		m_Animation = GetComponent<tk2dAnimatedSprite>();

		NotificationCenter.DefaultCenter.AddObserver(this, "OnObjectFallenFromConveyorBelt");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
	}

	/// <summary>
	/// The clip must play once: its end posts OnCutsceneEvent with onFinished as the event.
	/// </summary>
	public void CutscenePlayAnimation(string animName, string onFinished)
	{
		m_CutsceneEvent = onFinished;
		m_Animation.Play(animName);
		m_Animation.animationCompleteDelegate = OnCutsceneAnimationEnd;
	}

	private void OnCutsceneAnimationEnd(tk2dAnimatedSprite sprite, int clipId)
	{
		m_Animation.animationCompleteDelegate = null;

		Hashtable data = new Hashtable();
		data.Add("event", m_CutsceneEvent);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnCutsceneEvent", data);
	}

	/// <summary>
	/// Posted by a belt for every object leaving its end. Only bombs count (the drop interaction
	/// makes them from the Inv_Bombe prefab); decoys and the player are left alone, and so is any
	/// bomb once the boss is beaten (Boss1GUI has a bar per hit, no more).
	/// </summary>
	private void OnObjectFallenFromConveyorBelt(NotificationCenter.Notification notif)
	{
		GameObject obj = (GameObject)notif.data["object"];
		if (m_HitCount >= m_MaxHitCount || System.Array.IndexOf(m_ConveyorBelts, notif.sender) < 0 || obj.GetComponent<FallingObject>() == null || !obj.name.StartsWith("Inv_Bombe"))
		{
			return;
		}

		// The bomb is gone with its state objects, as a reset would take it.
		obj.SetActive(false);
		Destroy(obj);
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_EXPLOSION);

		NotificationCenter.DefaultCenter.PostNotification(this, "OnBombReached");

		m_HitCount++;

		if (m_HitCount == m_MaxHitCount)
		{
			if (m_DeathCutscene != null)
			{
				NotificationCenter.DefaultCenter.PostNotification(this, "OnStartCutscene");
				m_DeathCutscene.SetPlaybackTime(0.0f);
				m_DeathCutscene.Play();
			}
			else
			{
				Debug.LogWarning("No death cutscene attached to Boss 1");
			}
		}
	}

	/// <summary>
	/// As for boss 3, the hits are not kept across a checkpoint.
	/// </summary>
	private void OnGameResetToInitialState()
	{
		m_HitCount = 0;
		NotificationCenter.DefaultCenter.PostNotification(this, "OnResetBoss1GUI");
	}

	private void OnGameResetToPreviousState()
	{
		m_HitCount = 0;
		NotificationCenter.DefaultCenter.PostNotification(this, "OnResetBoss1GUI");
	}
}
