/*
 * Lets the player, while standing next to this cup, use the "Inv_Laxative" inventory item on it to
 * mark the cup as infected. OnEnter and OnStay arm the item by posting OnActivateInventoryItem and
 * remember the player. OnExit disarms it, and OnInventoryItemClicked turns a matching click into
 * Activate. SetInUse lets other code lock the cup, which hides the item while armed and blocks the
 * trigger methods. The infected flag is registered with DynamicSave at Start, captured by
 * SaveState and restored by the two reset methods.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/CoffeeCupInteraction")]
public class CoffeeCupInteraction : InteractionBase, IStateObject
{
	/// <summary>
	/// Snapshot written by SaveState and read by ResetToPreviousState; only the infected flag is
	/// kept.
	/// </summary>
	private class State
	{
		public bool m_IsInfected;
	}
	
	/////////////////////////////////////////////////////////////////////////
	
	public DynamicSave m_DynamicSave;
    	
	/// <summary>
	/// While true, OnEnter, OnExit and OnStay return at once and IsActivable reports false.
	/// </summary>
	private bool m_IsInUse;
	private bool m_IsInfected;
	
	private MovingObject m_Player;
	
	private State m_PreviousState;
	
	/////////////////////////////////////////////////////////////////////////
	
	public override void Start()
	{
		base.Start();
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
		
		if( m_DynamicSave == null )
			m_DynamicSave = (DynamicSave) FindObjectOfType(typeof(DynamicSave));
		      		      
		SaveInitialState();
		
		// Turns off Unity's per-frame Update for this component; the cup reacts only through the
		// trigger methods and notifications.
		enabled = false;
	}
	
	public override void Update()
    {
		
    }
    
    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
		m_IsInfected = true;
		
		Vector3 objectPos = GetComponent<Renderer>().bounds.center;
        Vector3 dir = objectPos - m_Player.transform.position;
        // Vector3.Angle gives an unsigned angle of 0 to 180 degrees from straight down, so a cup
        // to the player's right is mirrored into 180 to 360. For example, a cup directly right
        // gives 90, then 360 - 90 = 270, while one directly left stays 90.
        float angle = Vector3.Angle(dir, Vector3.down);
        if( dir.x > 0 ) angle = 360.0f - angle;
        m_Player.PlayGenericAction(angle);
		
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_LAXATIVE);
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
        
        if( m_IsInUse ) return;
        
		m_IsActive = true;
		// Activate reads this reference to turn the player toward the cup, and a click is only
		// handled after OnEnter or OnStay has set it together with m_IsActive.
		m_Player = obj;
		
		Hashtable htInv = new Hashtable();
		htInv.Add("itemName", "Inv_Laxative");
		NotificationCenter.DefaultCenter.PostNotification( this, "OnActivateInventoryItem", htInv );
    }
	
	public override void OnExit(MovingObject obj)
	{
        if (!m_IsEnabled || !m_IsActive) return;
        if ( obj.name != "Perso" ) return;
        
        if( m_IsInUse ) return;
        
		m_IsActive = false;
		
		Hashtable htInv = new Hashtable();
		htInv.Add("itemName", "Inv_Laxative");
		NotificationCenter.DefaultCenter.PostNotification( this, "OnDeactivateInventoryItem", htInv );
    }
    
        /// <summary>
        /// Same as OnEnter, so the item can be re-armed while the player is still inside, for
        /// example after a reset has cleared m_IsActive.
        /// </summary>
        public override void OnStay(MovingObject obj)
	{
        if (!m_IsEnabled || m_IsActive) return;
        if ( obj.name != "Perso" ) return;
        
        if( m_IsInUse ) return;
        
		m_IsActive = true;
		m_Player = obj;
		
		Hashtable htInv = new Hashtable();
		htInv.Add("itemName", "Inv_Laxative");
		NotificationCenter.DefaultCenter.PostNotification( this, "OnActivateInventoryItem", htInv );
    }
    
    public override bool IsActivable()
    {
    	return m_IsEnabled && !m_IsInUse;
    }
    
    public void SetInUse( bool inUse )
    {
    	m_IsInUse = inUse;
    	
    	// The notification is sent only while armed: locking hides the item and unlocking shows it
    	// again, so the inventory follows the lock without the player leaving and returning.
    	if( m_IsActive )
    	{
    		Hashtable htInv = new Hashtable();
			htInv.Add("itemName", "Inv_Laxative");
			
			if( m_IsInUse )
    			NotificationCenter.DefaultCenter.PostNotification( this, "OnDeactivateInventoryItem", htInv );
    		else
				NotificationCenter.DefaultCenter.PostNotification( this, "OnActivateInventoryItem", htInv );
    	}	
    }
    
    public bool IsInfected()
    {
    	return m_IsInfected;
    }
    
        public void SetInfected( bool infected )
    {
    	m_IsInfected = infected;   	
    }
	
	/////////////////////////////////////////////////////////////////////////
	
	private void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{
		if (!m_IsEnabled || !m_IsActive) return;
		
		string itemName = (string) notif.data["itemName"];
		if( itemName == "Inv_Laxative" )
		{
			Activate(true, false);		
		}
	}
	
	/////////////////////////////////////////////////////////////////////////
	#region Save
    
    public void SaveInitialState()
    {
    	m_DynamicSave.AddStateObject( this );    	  
    }
    
    public void SaveState( Vector3 playerPos, Vector3 cameraPos )
    {
    	m_PreviousState = new State();
		m_PreviousState.m_IsInfected = m_IsInfected;
    }
    
    /// <summary>
    /// Clears the lock, the infection and the armed flag, then calls OnEnableInteractions; a player
    /// still nearby gets the item back through OnStay.
    /// </summary>
    public void ResetToInitialState()
    {
		m_IsInUse = false;    
		m_IsInfected = false;
		m_IsActive = false;
		
		OnEnableInteractions();
    }
    
    /// <summary>
    /// Uses the snapshot from SaveState, so SaveState must have run first; the lock and armed flags
    /// are cleared rather than restored.
    /// </summary>
    public void ResetToPreviousState()
    {
		m_IsInUse = false;    
		m_IsInfected = m_PreviousState.m_IsInfected;
		m_IsActive = false;
		
		OnEnableInteractions();		
    }

    #endregion
}
