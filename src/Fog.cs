/*
 * Moves a fog mask over the player and turns it on and off in response to fog, pipe and darkness
 * notifications. Activations are counted in m_FogCount, so a mask is shown on the first request
 * and hidden only when every request has been withdrawn. While active, LateUpdate copies the
 * player's x and y into the local position. Only the darkness flag is saved through DynamicSave,
 * and both resets clear the count and masks before reapplying darkness.
 */
using UnityEngine;
using System.Collections;

public class Fog : MonoBehaviour, IStateObject
{
	public Transform m_Player;
	private bool m_IsActive;
	/// <summary>
	/// Only x and y are overwritten from the player, so z keeps the value read in Start.
	/// </summary>
	private Vector3 m_Position;
	// standard mask is for regular levels
	public GameObject m_NormalMask;

	//border mask is when inside border pipe, bigger fog visible
	public GameObject m_BorderMask;

    public bool m_Darkness;

	/// <summary>
	/// Open activation requests: fog on and then pipe in gives 2, and pipe out leaves 1, so the
	/// mask stays visible.
	/// </summary>
	private int m_FogCount;

	public DynamicSave m_DynamicSave;

	private class State
	{
        public bool m_Darkness;
	}
	private State m_InitialState;
	private State m_PreviousState;

	// Use this for initialization
	void Start()
	{
		m_Position = transform.localPosition;
		NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateFog");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnDeActivateFog");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerInPipe");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlayerOutPipe");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnEnterBorderPipe");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLeaveBorderPipe");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateDarkness");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDeActivateDarkness");
        if (m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}
		m_FogCount = 0;

		// Darkness set in the editor becomes one fog activation before the initial state is
		// recorded.
		if (m_Darkness)
		{
            OnActivateDarkness();
		}

		SaveInitialState();
	}
	
	// Update is called once per frame
	void LateUpdate()
	{
		if (m_Player && m_IsActive)
		{
			// The player's world position is written into the local position, so the two line up
			// only if the parent adds no offset.
			m_Position.x = m_Player.transform.position.x;
			m_Position.y = m_Player.transform.position.y;
			transform.localPosition = m_Position;
		}
	}

	private void OnActivateFog()
	{
		m_FogCount++;
		if (m_FogCount == 1)
		{
			m_IsActive = true;
			m_NormalMask.SetActive(true);
		}
	}

	private void OnDeActivateFog()
	{
		m_FogCount--;
		if (m_FogCount == 0)
		{
			m_IsActive = false;
			m_NormalMask.SetActive(false);
		}
	}

	//registers inpipe
	void OnPlayerInPipe(NotificationCenter.Notification notif)
	{
		m_FogCount++;
		if (m_FogCount == 1)
		{
			m_IsActive = true;
			m_BorderMask.SetActive(true);
		}
	}
	void OnPlayerOutPipe(NotificationCenter.Notification notif)
	{
		m_FogCount--;
		if (m_FogCount == 0)
		{
			m_IsActive = false;
			m_NormalMask.SetActive(false);
			m_BorderMask.SetActive(false);
			// Posted only when the last activation ends, not on every pipe exit.
			NotificationCenter.DefaultCenter.PostNotification(this, "OnCameraUnlock");
		}
	}

	// registers pipe borders
	// switches normal mask with border mask
	private void OnEnterBorderPipe()
	{
        // While dark, the mask in use is kept.
        if (m_Darkness)
            return;
		m_BorderMask.SetActive(true);
		m_NormalMask.SetActive(false);
	}
	private void OnLeaveBorderPipe()
	{
        if (m_Darkness)
            return;
		m_BorderMask.SetActive(false);
		m_NormalMask.SetActive(true);
	}

	private void OnActivateDarkness()
    {
        m_Darkness = true;
		OnActivateFog();
		// Listeners get the player's transform under the key "playerTransform".
		Hashtable data = new Hashtable
		{
			{"playerTransform", m_Player}
		};
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDarknessActivated", data);
	}

	private void OnDeActivateDarkness()
    {
        m_Darkness = false;
		OnDeActivateFog();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDarknessDeActivated");
	}

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
		m_InitialState = new State();
		m_InitialState.m_Darkness = m_Darkness;
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		if (m_PreviousState == null)
			m_PreviousState = new State();

		m_PreviousState.m_Darkness = m_Darkness;
	}

	public void ResetToInitialState()
	{
		m_IsActive = false;
        m_NormalMask.SetActive(false);
        m_BorderMask.SetActive(false);
        // The count is zeroed before darkness is reapplied, so a restored darkness leaves it at
        // exactly 1.
        m_FogCount = 0;
		m_Darkness = m_InitialState.m_Darkness;
		if (m_Darkness)
		{
			OnActivateDarkness();
		}
	}

	public void ResetToPreviousState()
	{
		m_IsActive = false;
		m_NormalMask.SetActive(false);
		m_BorderMask.SetActive(false);
		m_FogCount = 0;
		// Falls back to the initial state if SaveState has never run.
		m_Darkness = (m_PreviousState != null) ? m_PreviousState.m_Darkness : m_InitialState.m_Darkness;
		if (m_Darkness)
		{
			OnActivateDarkness();
		}
	}
}
