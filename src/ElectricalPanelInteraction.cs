using UnityEngine;

/// <summary>
/// An electrical panel. The player (from its action icon) or the laser blade cuts the power, which
/// puts the level into darkness (OnActivateDarkness); DeActivate brings the power back
/// (OnDeActivateDarkness). The panel follows those two notifications whoever posts them (the
/// maintenance agent brings the light back itself). The power state is kept at checkpoints; the
/// resets do not post the darkness notifications, since the Fog and the characters restore their
/// own state.
/// </summary>
[AddComponentMenu("Scripts/Interaction/ElectricalPanelInteraction")]
public class ElectricalPanelInteraction : InteractionBase, IStateObject
{
	private class State
	{
		public bool m_PowerOff;
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Look of the panel with the power cut; optional.
	/// </summary>
	public GameObject m_PowerOffVersion;
	public IconLoader m_IconLoader;
	public DynamicSave m_DynamicSave;

	private IconAction m_ActivateInteractionIcon;
	private bool m_PowerOff;
	private MovingObject m_Player;
	private State m_PreviousState;

	/////////////////////////////////////////////////////////////////////////

	public override void Start()
	{
		base.Start();

		if (m_IconLoader == null)
		{
			m_IconLoader = (IconLoader)FindObjectOfType(typeof(IconLoader));
		}
		if (m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}

		m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
		m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);

		ShowPowerState();

		NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateDarkness");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnDeActivateDarkness");

		SaveInitialState();

		enabled = false;
	}

	public override void Update()
	{
	}

	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		if (m_PowerOff)
		{
			return;
		}

		m_ActivateInteractionIcon.Click();

		// A blade hit can come from out of range, so the player plays the action only when it used
		// the icon.
		if (!bladeActivation)
		{
			Vector3 objectPos = GetComponent<Renderer>().bounds.center;
			Vector3 dir = objectPos - m_Player.transform.position;
			float angle = Vector3.Angle(dir, Vector3.down);
			if (dir.x > 0) angle = 360.0f - angle;
			m_Player.PlayGenericAction(angle);
		}

		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_SHORT_CIRCUIT);

		// The power state changes in OnActivateDarkness.
		NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateDarkness");
	}

	/// <summary>
	/// Brings the power back.
	/// </summary>
	public override void DeActivate(bool playerActivation)
	{
		if (!m_PowerOff)
		{
			return;
		}

		NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateDarkness");
	}

	public override Vector2 GetActualInteractivePoint()
	{
		return transform.position;
	}

	public override void OnEnter(MovingObject obj)
	{
		if (!m_IsEnabled || obj.name != "Perso" || m_IsActive || m_PowerOff)
		{
			return;
		}

		m_IsActive = true;
		m_Player = obj;
		m_ActivateInteractionIcon.Activate();
	}

	public override void OnExit(MovingObject obj)
	{
		if (!m_IsEnabled || obj.name != "Perso" || !m_IsActive)
		{
			return;
		}

		m_IsActive = false;
		m_ActivateInteractionIcon.DeActivate();
	}

	public override void OnStay(MovingObject obj)
	{
		if (!m_IsEnabled || obj.name != "Perso" || m_IsActive || m_PowerOff)
		{
			return;
		}

		m_IsActive = true;
		m_Player = obj;
		m_ActivateInteractionIcon.Activate();
	}

	public override bool IsActivable()
	{
		return m_IsEnabled && !m_PowerOff;
	}

	private void OnActivateDarkness()
	{
		if (m_PowerOff)
		{
			return;
		}

		m_PowerOff = true;
		ShowPowerState();

		// No icon while the power is off.
		if (m_IsActive)
		{
			m_IsActive = false;
			m_ActivateInteractionIcon.DeActivate();
		}
	}

	/// <summary>
	/// A player standing in range gets the icon again on the next OnStay.
	/// </summary>
	private void OnDeActivateDarkness()
	{
		if (!m_PowerOff)
		{
			return;
		}

		m_PowerOff = false;
		m_IsActive = false;
		ShowPowerState();
	}

	private void ShowPowerState()
	{
		if (m_PowerOffVersion != null)
		{
			m_PowerOffVersion.SetActive(m_PowerOff);
		}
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
		m_PreviousState.m_PowerOff = m_PowerOff;
	}

	public void ResetToInitialState()
	{
		m_PowerOff = false;
		ShowPowerState();
		m_ActivateInteractionIcon.DeActivate();
		m_IsActive = false;

		OnEnableInteractions();
	}

	public void ResetToPreviousState()
	{
		// Requires SaveState to have run at least once, otherwise m_PreviousState is null.
		m_PowerOff = m_PreviousState.m_PowerOff;
		ShowPowerState();
		m_ActivateInteractionIcon.DeActivate();
		m_IsActive = false;

		OnEnableInteractions();
	}

	#endregion
}
