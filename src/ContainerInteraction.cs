/*
 * Lets the player place the "Inv_Bombe" item into this container while nearby. Placing it plays
 * the player's action animation, shows the m_Bomb object and consumes the item. The trigger
 * methods arm and disarm the item through the notification center, and OnInventoryItemClicked
 * handles the click. Whether the container holds a bomb is read straight from m_Bomb's active
 * state rather than kept in a separate flag. Start hides the bomb before registering with
 * DynamicSave.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/ContainerInteraction")]
public class ContainerInteraction : InteractionBase, IStateObject
{
	public GameObject m_Bomb;
	
	public DynamicSave m_DynamicSave;
	
	private MovingObject m_Player;
	
	/////////////////////////////////////////////////////////////////////////
	
	public override void Start()
	{
		base.Start();
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
		
		if( m_DynamicSave == null )
			m_DynamicSave = (DynamicSave) FindObjectOfType(typeof(DynamicSave));
		        
		// The container starts empty; this runs before SaveInitialState.
		RemoveBomb();
		
		SaveInitialState();
		
		enabled = false;
	}
	
	public override void Update()
    {
		
    }
	
	/// <summary>
	/// activeInHierarchy is also false when an inactive parent hides m_Bomb, so this reports what
	/// is visible in the scene.
	/// </summary>
	public bool HasBomb()
	{
    	return m_Bomb.activeInHierarchy;		
	}
	
	public void RemoveBomb()
    {
    	m_Bomb.SetActive( false );
    }
    
    /// <summary>
    /// Turns the player toward the container with the same unsigned-angle-from-down math as the
    /// other interactions (mirrored to 360 minus the angle when the container is on the right),
    /// then shows the bomb. It needs m_Player, which OnEnter or OnStay sets.
    /// </summary>
    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
    	Vector3 objectPos = GetComponent<Renderer>().bounds.center;
        Vector3 dir = objectPos - m_Player.transform.position;
        float angle = Vector3.Angle(dir, Vector3.down);
        if( dir.x > 0 ) angle = 360.0f - angle;
        m_Player.PlayGenericAction(angle);
    
		m_Bomb.SetActive( true );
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
        if (!m_IsEnabled || m_IsActive) return;
        if ( obj.name != "Perso" ) return;

		m_IsActive = true;
		m_Player = obj;
		
		Hashtable htInv = new Hashtable();
		htInv.Add("itemName", "Inv_Bombe");
		NotificationCenter.DefaultCenter.PostNotification( this, "OnActivateInventoryItem", htInv );
    }
	
	public override void OnExit(MovingObject obj)
	{
        if (!m_IsEnabled || !m_IsActive) return;
        if ( obj.name != "Perso" ) return;
        
		m_IsActive = false;
		
		Hashtable htInv = new Hashtable();
		htInv.Add("itemName", "Inv_Bombe");
		NotificationCenter.DefaultCenter.PostNotification( this, "OnDeactivateInventoryItem", htInv );
    }
    
        public override void OnStay(MovingObject obj)
	{
        if (!m_IsEnabled || m_IsActive) return;
        if ( obj.name != "Perso" ) return;
        
		m_IsActive = true;
		m_Player = obj;
		
		Hashtable htInv = new Hashtable();
		htInv.Add("itemName", "Inv_Bombe");
		NotificationCenter.DefaultCenter.PostNotification( this, "OnActivateInventoryItem", htInv );
    }
	
	/////////////////////////////////////////////////////////////////////////
	
	private void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{		
		if (!m_IsEnabled || !m_IsActive) return;
		
		string itemName = (string) notif.data["itemName"];
		if( itemName == "Inv_Bombe" )
		{
			Activate(true, false);
			
			Hashtable ht = new Hashtable();
			ht.Add("itemName", "Inv_Bombe" );
			NotificationCenter.DefaultCenter.PostNotification( this, "OnRemoveItemFromInventory", ht );
		}
	}
	
	#region Save
    
    public void SaveInitialState()
    {
    	m_DynamicSave.AddStateObject( this );    	  
    }
    
    /// <summary>
    /// Records nothing, so ResetToPreviousState has no snapshot to read.
    /// </summary>
    public void SaveState( Vector3 playerPos, Vector3 cameraPos )
    {
    	
    }
    
    public void ResetToInitialState()
    {
		RemoveBomb();
		
		m_IsActive = false;
		
		OnEnableInteractions();
    }
    
    /// <summary>
    /// Both resets empty the container and disarm the item, so a bomb placed before the last save
    /// is removed as well.
    /// </summary>
    public void ResetToPreviousState()
    {
		RemoveBomb();
		
		m_IsActive = false;
		
		OnEnableInteractions();		
    }

    #endregion
}
