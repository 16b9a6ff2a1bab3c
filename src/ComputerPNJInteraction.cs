/*
 * Lets the player break this computer by using the "Inv_Coffee" item on it while nearby. Doing so
 * consumes the item, plays an explosion overlay and shows a lasting broken overlay. The trigger
 * methods arm and disarm the item through the notification center, OnInventoryItemClicked routes a
 * matching click to Activate, and OnExplosionComplete hides the explosion once its clip ends.
 * ActivateScreen switches the wallpaper objects on a working computer, while a broken one posts
 * OnBrokenComputerUsed instead. The broken flag is registered with DynamicSave and is saved and
 * restored by the save region.
 */
using UnityEngine;
using System.Collections;

public class ComputerPNJInteraction : InteractionBase, IStateObject
{
	/// <summary>
	/// Snapshot for ResetToPreviousState; only the broken flag is stored, since the overlays are
	/// set from it.
	/// </summary>
	private class State
	{
		public bool m_IsBroken;
	}
	
	/////////////////////////////////////////////////////////////////////////
	
	public GameObject m_BrokenAnimation;
	public GameObject m_ExplosionAnimation;
	public GameObject m_WallpaperOn;
	public GameObject m_WallpaperOff;
	
	public DynamicSave m_DynamicSave;
	
	private bool m_IsBroken;
	   	
	private MovingObject m_Player;
	
	private State m_PreviousState;
	
	/////////////////////////////////////////////////////////////////////////
	
	public override void Start()
	{
		base.Start();

		// Both overlays start hidden; each is optional and every use of them is null-checked.
		if( m_BrokenAnimation != null )
			m_BrokenAnimation.SetActive( false );
			
		if( m_ExplosionAnimation != null )
			m_ExplosionAnimation.SetActive( false );
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
		
		if( m_DynamicSave == null )
			m_DynamicSave = (DynamicSave) FindObjectOfType(typeof(DynamicSave));
		            
		SaveInitialState();
		
		enabled = false;
	}
	
	public override void Update()
    {
		
    }
    
    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
    	// Calls with playerActivation false do nothing. Breaking happens once: a second call on a
    	// broken computer returns before any effect or sound replays.
    	if( playerActivation )
    	{
			if( m_IsBroken )
				return;
				
			m_IsBroken = true;
			
			if( m_ExplosionAnimation != null )
			{
				m_ExplosionAnimation.SetActive( true );
				tk2dAnimatedSprite anim = m_ExplosionAnimation.GetComponent<tk2dAnimatedSprite>();
				// Restarts the explosion's current clip at time 0 and hooks OnExplosionComplete so
				// the overlay hides itself when the clip finishes.
				anim.Play( anim.CurrentClip, 0 );				
				anim.animationCompleteDelegate = OnExplosionComplete;
			}
			if( m_BrokenAnimation != null )
            	m_BrokenAnimation.SetActive( true );
            	    		
			// With bladeActivation set, the player's action animation is skipped, so m_Player is
			// not read on that path.
			if( !bladeActivation )
			{
				Vector3 objectPos = GetComponent<Renderer>().bounds.center;
				Vector3 dir = objectPos - m_Player.transform.position;
				// Same facing math as the cup: unsigned angle from straight down, mirrored to 360
				// minus it when the computer is to the player's right.
				float angle = Vector3.Angle(dir, Vector3.down);
				if( dir.x > 0 ) angle = 360.0f - angle;
				m_Player.PlayGenericAction(angle);
			}
			
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_SHORT_CIRCUIT);
		} 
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
        // A broken computer never arms the item, but OnExit has no broken check, so an item armed
        // before the break still gets disarmed.
        if (!m_IsEnabled || m_IsActive || m_IsBroken ) return;
        if ( obj.name != "Perso" ) return;
        
		m_IsActive = true;
		m_Player = obj;
		
		Hashtable htInv = new Hashtable();
		htInv.Add("itemName", "Inv_Coffee");
		NotificationCenter.DefaultCenter.PostNotification( this, "OnActivateInventoryItem", htInv );
    }
    	
	public override void OnExit(MovingObject obj)
	{
        if (!m_IsEnabled || !m_IsActive) return;
        if ( obj.name != "Perso" ) return;
        
		m_IsActive = false;
		
		Hashtable htInv = new Hashtable();
		htInv.Add("itemName", "Inv_Coffee");
		NotificationCenter.DefaultCenter.PostNotification( this, "OnDeactivateInventoryItem", htInv );
    }
    
        public override void OnStay(MovingObject obj)
	{
        if (!m_IsEnabled || m_IsActive || m_IsBroken) return;
        if ( obj.name != "Perso" ) return;
        
		m_IsActive = true;
		m_Player = obj;
		
		Hashtable htInv = new Hashtable();
		htInv.Add("itemName", "Inv_Coffee");
		NotificationCenter.DefaultCenter.PostNotification( this, "OnActivateInventoryItem", htInv );
    }
    
    /// <summary>
    /// When active is true, m_WallpaperOn is shown and m_WallpaperOff hidden, and false does the
    /// reverse. On a broken computer the argument is ignored and listeners receive this computer
    /// under the "computer" key.
    /// </summary>
    public void ActivateScreen(bool active)
    {
    	if( m_IsBroken )
    	{
    		Hashtable ht = new Hashtable();
			ht.Add("computer", this );
			NotificationCenter.DefaultCenter.PostNotification( this, "OnBrokenComputerUsed", ht );
    	}    	
    	else
    	{
	    	if( m_WallpaperOn != null ) m_WallpaperOn.SetActive(active);
    		if( m_WallpaperOff != null ) m_WallpaperOff.SetActive(!active);
    	}  	
    }
	
	/////////////////////////////////////////////////////////////////////////
	
	private void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{
		if (!m_IsEnabled || !m_IsActive) return;
		
		string itemName = (string) notif.data["itemName"];
		if( itemName == "Inv_Coffee" )
		{
			Activate(true, false);
			
			// The item is removed from the inventory after Activate, using the same name that
			// armed it.
			Hashtable ht = new Hashtable();
			ht.Add("itemName", "Inv_Coffee");
			NotificationCenter.DefaultCenter.PostNotification( this, "OnRemoveItemFromInventory", ht );
		}
	}
	
	/// <summary>
	/// Unhooks itself before hiding the overlay, so the callback does not fire again until Activate
	/// hooks it anew.
	/// </summary>
	private void OnExplosionComplete( tk2dAnimatedSprite sprite, int clipId )
	{
		tk2dAnimatedSprite anim  = m_ExplosionAnimation.GetComponent<tk2dAnimatedSprite>();    
		anim.animationCompleteDelegate = null;
		m_ExplosionAnimation.SetActive( false );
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
		m_PreviousState.m_IsBroken = m_IsBroken;
    }
    
    /// <summary>
    /// Returns to the unbroken look and disarms; OnStay re-arms the item if the player is still
    /// nearby.
    /// </summary>
    public void ResetToInitialState()
    {
    	m_IsBroken = false;	
		if( m_BrokenAnimation != null )
			m_BrokenAnimation.SetActive( false );
		if( m_ExplosionAnimation != null )
			m_ExplosionAnimation.SetActive( false );
		
		m_IsActive = false;
		
		OnEnableInteractions();
    }
    
    public void ResetToPreviousState()
    {
		m_IsBroken = m_PreviousState.m_IsBroken;
		
		// Any running explosion is hidden whatever the snapshot says, and the broken overlay is
		// set to match the restored flag, so the visuals agree with m_IsBroken after the reset.
		if( m_ExplosionAnimation != null )
		{
			m_ExplosionAnimation.SetActive( false );		
		}
		if( m_IsBroken && m_BrokenAnimation != null )
			m_BrokenAnimation.SetActive( true );
		else if( !m_IsBroken && m_BrokenAnimation != null )
			m_BrokenAnimation.SetActive( false );
			
			
		m_IsActive = false;
		
		OnEnableInteractions();		
    }

    #endregion
}
