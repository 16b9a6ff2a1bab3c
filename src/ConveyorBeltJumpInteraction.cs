/*
 * Offers the player a jump onto a conveyor belt. While an object named "Perso" is in range, the
 * belt is not stopped and its direction matches m_ReversedEntry, an action icon is shown.
 * Activating passes the recorded player to the belt and posts notifications that disable
 * interactions and the inventory. Start must run first, since it creates the icon every other
 * method uses and registers the object with DynamicSave.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/ConveyorBeltJumpInteraction")]
public class ConveyorBeltJumpInteraction : InteractionBase, IStateObject
{
    /// <summary>
    /// The jump is offered only when the belt's IsReversed() equals this value, so false means the
    /// belt must be running in its non-reversed direction.
    /// </summary>
    public bool m_ReversedEntry = false;
    public ConveyorBelt m_ConveyorBelt;
    public IconLoader m_IconLoader;
    public DynamicSave m_DynamicSave;

    private IconAction m_ActivateInteractionIcon;
    private MovingObject m_Player;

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

		SaveInitialState();

        // Only stops Unity's per-frame Update, which is empty here.
        enabled = false;
    }

    // Update is called once per frame
    public override void Update ()
	{
		
	}
	
	public override void Activate (bool playerActivation, bool bladeActivation = false)
	{
		m_ActivateInteractionIcon.Click ();

		// m_Player holds whichever object last passed the OnEnter or OnStay check.
		m_ConveyorBelt.AddPlayer (m_Player);

		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");

        // Payload for OnDisableInventory: the itemsToSave key maps to a list of two inventory item
        // names.
        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        System.Collections.Generic.List<string> items = new System.Collections.Generic.List<string>();
        items.Add("Inv_Box");
        items.Add("Inv_Projectile");
        hash.Add("itemsToSave", items);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", hash);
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
		// Example: with m_ReversedEntry false and a reversed belt, true != false returns early and
		// no icon appears.
		if (!m_IsEnabled || obj.name != "Perso" || m_IsActive || m_ConveyorBelt.IsReversed() != m_ReversedEntry || m_ConveyorBelt.IsStopped()) {
			return;
		}
		
		m_Player = obj;
		
		m_IsActive = true;
		m_ActivateInteractionIcon.Activate();
	}
	
	public override void OnExit (MovingObject obj)
	{
		// No belt check here, so the icon is hidden on exit whatever the belt's state.
		if (!m_IsEnabled || obj.name != "Perso" || !m_IsActive) {
			return;
		}
		
		m_IsActive = false;
		m_ActivateInteractionIcon.DeActivate();
	}
	
	public override void OnStay (MovingObject obj)
	{
		// Repeats the OnEnter check on every stay, so a player already standing here gets the icon
		// as soon as the belt switches to the matching direction.
		if (!m_IsEnabled || obj.name != "Perso" || m_IsActive || m_ConveyorBelt.IsReversed() != m_ReversedEntry || m_ConveyorBelt.IsStopped()) {
			return;
		}
		
		m_Player = obj;
		
		m_IsActive = true;
		m_ActivateInteractionIcon.Activate();
	}

    public override bool IsActivable()
    {
        return m_IsEnabled && m_ConveyorBelt.IsReversed() == m_ReversedEntry && !m_ConveyorBelt.IsStopped();
    }

	public void SaveInitialState ()
	{
		m_DynamicSave.AddStateObject(this);
	}

	public void SaveState (Vector3 playerPos, Vector3 cameraPos)
	{
	}

	/// <summary>
	/// Nothing is snapshotted, so both reset methods do the same work: hide the icon, clear the
	/// active flag and run the inherited OnEnableInteractions.
	/// </summary>
	public void ResetToInitialState ()
	{
        m_ActivateInteractionIcon.DeActivate();
		
		m_IsActive = false;
		
		OnEnableInteractions ();
	}

	public void ResetToPreviousState ()
	{
        m_ActivateInteractionIcon.DeActivate();
		
		m_IsActive = false;
		
		OnEnableInteractions ();
	}
}
