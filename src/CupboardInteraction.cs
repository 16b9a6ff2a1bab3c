/*
 * Lets the player hide in a cupboard. Activate stores the position of "Perso", moves it to the
 * interactive point, stops its movement, hides it and its renderer, turns off the inventory
 * screen, disables interactions and inventory, and plays the "<type>_In" clip. When that clip
 * completes, PlayerIn shows the get-out icon, turns on fog and locks the camera on the player.
 * DeActivate plays "<type>_Out", and PlayerOut, called at its end, restores position, movement and
 * visibility and posts the matching enable and unlock notifications. m_PlayerIn keeps OnExit from
 * clearing the active state while the player is inside.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/CupboardInteraction")]
public class CupboardInteraction : InteractionBase, IStateObject
{
	public tk2dAnimatedSprite m_AnimatedSprite;
	public IconLoader m_IconLoader;
    public DynamicSave m_DynamicSave;

	private IconAction m_ActivateInteractionIcon;
    private IconAction m_DeActivateInteractionIcon;
	private Vector3 m_OldPlayerPosition;
	private bool m_PlayerIn;
	/// <summary>
	/// The sprite's starting clip name up to its first underscore; a clip named "Wood_Idle" gives
	/// "Wood", so "Wood_In" and "Wood_Out" must exist.
	/// </summary>
	private string m_AnimType;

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
        m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
		
		m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);

        m_DeActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Getout").GetComponent<IconAction>();
        m_DeActivateInteractionIcon.Initialize(gameObject, m_IconPosition);

		string animName = m_AnimatedSprite.anim.clips[m_AnimatedSprite.clipId].name;

        string[] parsed = animName.Split('_');
		if (parsed.Length == 0) {
			Debug.LogError("Bad Cupboard anim name!!!");
		} else {
			m_AnimType = parsed[0];
		}

		// The animated sprite stays hidden until Activate needs it.
		m_AnimatedSprite.gameObject.SetActive (false);

		SaveInitialState();

        enabled = false;
    }

    // Update is called once per frame
    public override void Update ()
	{
		
	}
	
	public override void Activate (bool playerActivation, bool bladeActivation = false)
	{
		// Located by name, matching the "Perso" checks below.
		GameObject player = GameObject.Find ("Perso");
		// Kept so PlayerOut can put the player back where they stood.
		m_OldPlayerPosition = player.transform.position;
		InteractiveObject io = GetComponent<InteractiveObject>();
		player.transform.position = io.GetInteractivePoint();
		
		MovingObject mo = player.GetComponent<MovingObject>();
		mo.DisableMovingAbility();
		mo.Hide(MovingObject.HiddenMode.Cupboard);
		
		m_PlayerIn = true;
		
		m_ActivateInteractionIcon.Click();
		
		player.GetComponent<Renderer>().enabled = false;

        // This hashtable is also sent with OnDisableInventory further down, so that notification
        // carries the screenID key too.
        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        hash.Add("screenID", GUIManager.GUIType.InventoryGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateScreen", hash);

		if (m_AnimatedSprite != null)
		{
			gameObject.GetComponent<Renderer>().enabled = false;
			m_AnimatedSprite.gameObject.SetActive (true);
			m_AnimatedSprite.Play(m_AnimType + "_In");
			// Replaces any earlier completion callback, so PlayerIn runs when the entry clip ends.
			m_AnimatedSprite.animationCompleteDelegate = PlayerIn;
		}
		
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", hash);

        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_CUPBOARD_IN);
	}

	public void PlayerIn(tk2dAnimatedSprite sprite, int clipId)
	{
        GameObject player = GameObject.Find("Perso");

        // The get-out icon appears only after the entry clip has finished.
        m_DeActivateInteractionIcon.Activate();
        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateFog");

        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        hash.Add("playerTransform", player.transform);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnCameraLock", hash);
	}
	
	public void PlayerOut(tk2dAnimatedSprite sprite, int clipId)
	{
        if (m_AnimatedSprite != null)
		{
			gameObject.GetComponent<Renderer>().enabled = true;
			m_AnimatedSprite.gameObject.SetActive (false);
		}

        GameObject player = GameObject.Find("Perso");
        player.transform.position = m_OldPlayerPosition;
		
		MovingObject mo = player.GetComponent<MovingObject>();
		mo.EnableMovingAbility();
		mo.Hide(MovingObject.HiddenMode.None);
	
		player.GetComponent<Renderer>().enabled = true;

        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateFog");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnCameraUnlock");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");

		// The active flag is cleared only here, after the exit clip, so OnEnter or OnStay can
		// offer the icon again.
		m_IsActive = false;
	}
	
	public override void DeActivate (bool playerActivation)
	{
        m_DeActivateInteractionIcon.Click();
		
		// Lets OnExit clear the active flag again.
		m_PlayerIn = false;

        System.Collections.Hashtable hash = new System.Collections.Hashtable();
        hash.Add("screenID", GUIManager.GUIType.InventoryGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateScreen", hash);
		
		m_AnimatedSprite.Play(m_AnimType + "_Out");
		// PlayerOut runs when the exit clip ends, undoing what Activate changed.
		m_AnimatedSprite.animationCompleteDelegate = PlayerOut;

        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_CUPBOARD_OUT);
	}
	
	public override Vector2 GetActualInteractivePoint ()
	{
		InteractiveObject io = GetComponent<InteractiveObject>();
		// Falls back to the object's position when no InteractiveObject is attached.
		if (io != null)
		{
			return io.GetInteractivePoint();
		}
		return transform.position;
	}
	
	public override void OnEnter (MovingObject obj)
	{
		if (!m_IsEnabled || obj.name != "Perso" || m_IsActive) {
			return;
		}
		
		m_IsActive = true;
		m_ActivateInteractionIcon.Activate();
	}
	
	public override void OnExit (MovingObject obj)
	{
		// While the player is hidden, exits are ignored, so the flag and icons stay as they are.
		if (!m_IsEnabled || obj.name != "Perso" || !m_IsActive || m_PlayerIn) {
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

	public void SaveInitialState ()
	{
        m_DynamicSave.AddStateObject(this);
    }

	public void SaveState (Vector3 playerPos, Vector3 cameraPos)
	{
	}

	public void ResetToInitialState ()
	{
		// Resets the cupboard's visuals and both icons, but does not move, show or re-enable the
		// player.
		gameObject.GetComponent<Renderer>().enabled = true;
        m_AnimatedSprite.gameObject.SetActive(false);

		m_DeActivateInteractionIcon.Reset();
		m_ActivateInteractionIcon.Reset();
        m_IsActive = false;

        OnEnableInteractions();

		m_PlayerIn = false;
	}

	public void ResetToPreviousState ()
	{
		gameObject.GetComponent<Renderer>().enabled = true;
		m_AnimatedSprite.gameObject.SetActive (false);

		m_DeActivateInteractionIcon.Reset();
		m_ActivateInteractionIcon.Reset();
		m_IsActive = false;

		OnEnableInteractions ();

		m_PlayerIn = false;
	}
}
