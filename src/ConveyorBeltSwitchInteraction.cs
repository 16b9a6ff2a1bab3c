/*
 * Drives a conveyor belt from a three-position switch that steps Normal, Off, Reversed, Off,
 * Normal on each activation. m_GoingToNormal records which side Off was reached from, so the next
 * press carries on in the same direction. After each change, ManageConveyorBelt passes the state
 * to the belt and DisplayCorrectLight shows at most one of the two lights. Snapshots of the state
 * and the flag are taken at Start and by SaveState, and the reset methods restore them.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/ConveyorBeltSwitchInteraction")]
public class ConveyorBeltSwitchInteraction : InteractionBase, IStateObject
{
	[System.Serializable]
	public enum SwitchState
	{
		Normal = 0,
		Off,
		Reversed,
		/// <summary>
		/// Count has no case in the switches, so with it the belt and lights are left unchanged.
		/// </summary>
		Count,
	}

	/// <summary>
	/// Snapshot of the two fields that reset methods restore.
	/// </summary>
	class State
	{
		public SwitchState m_State;
		public bool m_GoingToNormal;
	}

	public SwitchState m_State = SwitchState.Normal;
	public GameObject m_LightNormal;
	public GameObject m_LightReversed;
	public ConveyorBelt m_ConveyorBelt;
	public IconLoader m_IconLoader;
    public DynamicSave m_DynamicSave;

	private IconAction m_ActivateInteractionIcon;
	/// <summary>
	/// True when Off was reached from Reversed, so the next press goes to Normal rather than
	/// Reversed.
	/// </summary>
	private bool m_GoingToNormal = false;
	private State m_InitialState;
	private State m_PreviousState;

	// Use this for initialization
	public override void Start ()
	{
		base.Start();
	
        if (m_IconLoader == null)
        {
            m_IconLoader = (IconLoader)GameObject.FindObjectOfType(typeof(IconLoader));
        }
        if (m_DynamicSave == null)
        {
            m_DynamicSave = (DynamicSave)GameObject.FindObjectOfType(typeof(DynamicSave));
        }
		m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon ("Pop_Action").GetComponent<IconAction> ();
		
		m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);

		// Applies the inspector-set m_State to the belt and lights before the initial snapshot is
		// taken.
		ManageConveyorBelt ();
		
		DisplayCorrectLight ();

		SaveInitialState();

        enabled = false;
    }

    // Update is called once per frame
    public override void Update ()
	{
		
	}
	
	public override void Activate (bool playerActivation, bool bladeActivation = false)
	{
		// Trace from Normal: press 1 gives Off with the flag false, press 2 Reversed, press 3 Off
		// with the flag true, press 4 Normal; the Off case reads the flag without changing it.
		switch (m_State) {
		case SwitchState.Normal:
			m_State = SwitchState.Off;
			m_GoingToNormal = false;
			break;
		case SwitchState.Off:
			if (m_GoingToNormal) {
				m_State = SwitchState.Normal;
			} else {
				m_State = SwitchState.Reversed;
			}
			break;
		case SwitchState.Reversed:
			m_State = SwitchState.Off;
			m_GoingToNormal = true;
			break;
		}
		
		ManageConveyorBelt ();
		
		DisplayCorrectLight ();

        // Stops this object's current FX before playing the switch sound.
        SoundHelper.StopFXSound(this);
        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_CONVEYORBELT_SWITCH);
	}
	
	public override void DeActivate (bool playerActivation)
	{
		
	}
	
	public override Vector2 GetActualInteractivePoint ()
	{
		return transform.position;
	}
	
	public override void OnEnter (MovingObject obj)
	{
		// Unlike the jump interaction, the icon is offered whatever the belt's state.
		if (!m_IsEnabled || obj.name != "Perso" || m_IsActive) {
			return;
		}
		
		m_IsActive = true;
		m_ActivateInteractionIcon.Activate();
	}
	
	public override void OnExit (MovingObject obj)
	{
		if (!m_IsEnabled || obj.name != "Perso" || !m_IsActive) {
			return;
		}
		
		m_IsActive = false;
		m_ActivateInteractionIcon.DeActivate();
	}
	
	public override void OnStay (MovingObject obj)
	{
		if (!m_IsEnabled || obj.name != "Perso" || m_IsActive) {
			return;
		}
		
		m_IsActive = true;
		m_ActivateInteractionIcon.Activate();
	}

	private void ManageConveyorBelt ()
	{
		switch (m_State) {
		case SwitchState.Normal:
			m_ConveyorBelt.SetState (ConveyorBelt.ConveyorBeltState.Normal);
			break;
		case SwitchState.Off:
			m_ConveyorBelt.SetState (ConveyorBelt.ConveyorBeltState.Off);
			break;
		case SwitchState.Reversed:
			m_ConveyorBelt.SetState (ConveyorBelt.ConveyorBeltState.Reversed);
			break;
		}
	}
	
	private void DisplayCorrectLight ()
	{
		switch (m_State) {
		case SwitchState.Normal:
			m_LightNormal.GetComponent<Renderer>().enabled = true;
			m_LightReversed.GetComponent<Renderer>().enabled = false;
			break;
		case SwitchState.Off:
			m_LightNormal.GetComponent<Renderer>().enabled = false;
			m_LightReversed.GetComponent<Renderer>().enabled = false;
			break;
		case SwitchState.Reversed:
			m_LightNormal.GetComponent<Renderer>().enabled = false;
			m_LightReversed.GetComponent<Renderer>().enabled = true;
			break;
		}
	}

	public void SaveInitialState ()
	{
		m_DynamicSave.AddStateObject(this);

		m_InitialState = new State ();
		
		m_InitialState.m_State = m_State;
		
		m_InitialState.m_GoingToNormal = m_GoingToNormal;
	}

	public void SaveState (Vector3 playerPos, Vector3 cameraPos)
	{
		// Player and camera positions are ignored; each call overwrites the previous snapshot.
		m_PreviousState = new State ();
		
		m_PreviousState.m_State = m_State;
		
		m_PreviousState.m_GoingToNormal = m_GoingToNormal;
	}

	public void ResetToInitialState ()
	{
        m_ActivateInteractionIcon.DeActivate();
		
		// Restores both fields from the Start snapshot and redraws the lights to match.
		m_State = m_InitialState.m_State;
		
		m_GoingToNormal = m_InitialState.m_GoingToNormal;
		
		DisplayCorrectLight ();
		
		m_IsActive = false;
		
		OnEnableInteractions ();
	}

	public void ResetToPreviousState ()
	{
        m_ActivateInteractionIcon.DeActivate();
		
		m_State = m_PreviousState.m_State;
		
		m_GoingToNormal = m_PreviousState.m_GoingToNormal;
		
		DisplayCorrectLight ();
		
		m_IsActive = false;
		
		OnEnableInteractions ();
	}
}
