using UnityEngine;
using System.Collections;

/// <summary>
/// A security door that bars the way until it is opened, by the player using the access card
/// (Inv_Card) while in range, or from a cutscene. Opening hides the closed door, shows the opened
/// one and takes the closed door's collider and occluders out of its grid. The open state is saved
/// and restored at checkpoints.
/// </summary>
[AddComponentMenu("Scripts/Interaction/SecurityDoorInteraction")]
public class SecurityDoorInteraction : InteractionBase, IStateObject
{
	private class State
	{
		public bool m_Opened;
	}

	/////////////////////////////////////////////////////////////////////////

	public GameObject m_OpenedDoor;
	public DynamicSave m_DynamicSave;

	private bool m_Opened;
	private MovingObject m_Player;
	private State m_PreviousState;

	/////////////////////////////////////////////////////////////////////////

	public override void Start()
	{
		base.Start();

		NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");

		if (m_DynamicSave == null)
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));

		if (m_OpenedDoor != null)
			m_OpenedDoor.SetActive(false);

		SaveInitialState();

		enabled = false;
	}

	public override void Update()
	{
	}

	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		if (m_Opened)
			return;

		if (playerActivation && !bladeActivation)
		{
			Vector3 objectPos = GetComponent<Renderer>().bounds.center;
			Vector3 dir = objectPos - m_Player.transform.position;
			float angle = Vector3.Angle(dir, Vector3.down);
			if (dir.x > 0) angle = 360.0f - angle;
			m_Player.PlayGenericAction(angle);
		}

		Open();
	}

	public override void DeActivate(bool playerActivation)
	{
	}

	public override Vector2 GetActualInteractivePoint()
	{
		return transform.position;
	}

	public override void OnEnter(MovingObject obj)
	{
		if (!m_IsEnabled || m_IsActive || m_Opened) return;
		if (obj.name != "Perso") return;

		m_IsActive = true;
		m_Player = obj;

		Hashtable htInv = new Hashtable();
		htInv.Add("itemName", "Inv_Card");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", htInv);
	}

	public override void OnExit(MovingObject obj)
	{
		if (!m_IsEnabled || !m_IsActive) return;
		if (obj.name != "Perso") return;

		m_IsActive = false;

		Hashtable htInv = new Hashtable();
		htInv.Add("itemName", "Inv_Card");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", htInv);
	}

	public override void OnStay(MovingObject obj)
	{
		OnEnter(obj);
	}

	public override bool IsActivable()
	{
		return m_IsEnabled && !m_Opened;
	}

	/// <summary>
	/// Opens the door at once, then, on the next frame, posts OnCutsceneEvent with onFinished as
	/// the event, for the cutscene steps waiting on it. The step that asked still listens until its
	/// own next Update: posted at once, it would take the event as its cue again, endlessly.
	/// </summary>
	public void CutsceneOpenSecurityDoor(string onFinished)
	{
		Open();

		StartCoroutine(PostCutsceneEvent(onFinished));
	}

	private IEnumerator PostCutsceneEvent(string onFinished)
	{
		yield return null;

		Hashtable ht = new Hashtable();
		ht.Add("event", onFinished);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnCutsceneEvent", ht);
	}

	/////////////////////////////////////////////////////////////////////////

	private void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{
		if (!m_IsEnabled || !m_IsActive) return;

		string itemName = (string)notif.data["itemName"];
		if (itemName == "Inv_Card")
		{
			Activate(true, false);
		}
	}

	private void Open()
	{
		if (m_Opened)
			return;

		// The card prompt is withdrawn, since an open door has no more use for it.
		if (m_IsActive)
		{
			m_IsActive = false;

			Hashtable htInv = new Hashtable();
			htInv.Add("itemName", "Inv_Card");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", htInv);
		}

		SetOpened(true);

		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_SECURITYDOOR_OPEN);
	}

	/// <summary>
	/// The collider and occluders are switched only when the state changes, so the grid never gets
	/// the same zone twice.
	/// </summary>
	private void SetOpened(bool opened)
	{
		if (opened != m_Opened)
		{
			Item item = GetComponent<Item>();
			if (item != null)
			{
				item.ActivateCollider(!opened);
				item.ActivateOccluders(!opened);
			}
		}

		m_Opened = opened;

		GetComponent<Renderer>().enabled = !opened;
		if (m_OpenedDoor != null)
			m_OpenedDoor.SetActive(opened);
	}

	/////////////////////////////////////////////////////////////////////////
	#region Save

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		m_PreviousState = new State();
		m_PreviousState.m_Opened = m_Opened;
	}

	public void ResetToInitialState()
	{
		SetOpened(false);
		m_IsActive = false;

		OnEnableInteractions();
	}

	public void ResetToPreviousState()
	{
		// Requires SaveState to have run at least once, otherwise m_PreviousState is null.
		SetOpened(m_PreviousState.m_Opened);
		m_IsActive = false;

		OnEnableInteractions();
	}

	#endregion
}
