/*
 * Lets the player climb into a pipe. Approaching from at or below the trigger's height shows an
 * action icon. Activate then hides the player, freezes movement, disables interactions and the
 * inventory, and plays the climb animation. When the animation completes, OnClimbFinished reveals
 * the target floor, reparents the player under that floor's "PlayerLayer" at a fixed offset,
 * switches floors, starts a crawl and posts OnPlayerInPipe. m_Player is captured in
 * OnEnter/OnStay, so Activate relies on an earlier trigger contact. SaveState records whether the
 * pipe render data is shown, and ResetToPreviousState restores it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/ClimbInteraction")] 
public class ClimbInteraction : InteractionBase, IStateObject
{
	public tk2dAnimatedSprite m_ClimbAnimation;
	public Floor m_FloorToDisplay;
	public GameObject m_RenderDataToDisplay;
	public IconLoader m_IconLoader;
	
	private IconAction m_ActivateInteractionIcon;
	private MovingObject m_Player;
	/// <summary>
	/// Added to this trigger's position to place the player after the climb; a trigger at (100,
	/// 200, 0) puts the player at (132, 328, 0).
	/// </summary>
	private Vector3 m_Offset = new Vector3(32f, 128f, 0f);
	/// <summary>
	/// True from Activate until OnClimbFinished or a reset, which keeps the icon from reappearing
	/// during the climb.
	/// </summary>
	private bool m_IsClimbing = false;
	// Whether the pipes were shown when the last checkpoint was saved.
	private bool m_PreviousShown = false;
	
	public override void Start()
	{
		base.Start();
		
		if(m_IconLoader == null)
		{
			m_IconLoader = (IconLoader)FindObjectOfType(typeof(IconLoader));
		}
		m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
		m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);
		
		m_ClimbAnimation.gameObject.SetActive(false);
		m_FloorToDisplay.gameObject.SetActive(false);
		m_RenderDataToDisplay.SetActive(false);
		
		SaveInitialState();
		
		//To avoid on enter trigger, after state reset
		enabled = false;
	}
	
	public override void Update () 
	{
	}
	
	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		m_ActivateInteractionIcon.Click();
		GetComponent<Renderer>().enabled = false;
		m_Player.DisableMovingAbility();
		m_Player.GetComponent<Renderer>().enabled = false;
		m_ClimbAnimation.gameObject.SetActive(true);
		m_ClimbAnimation.Play();
		// OnClimbFinished runs through this delegate when the clip completes and reverses the
		// hiding done here.
		m_ClimbAnimation.animationCompleteDelegate = OnClimbFinished;
		NotificationCenter.DefaultCenter.PostNotification (this, "OnDisableInteractions" );
		Hashtable table = new Hashtable();
		NotificationCenter.DefaultCenter.PostNotification (this, "OnDisableInventory", table );
		m_IsClimbing = true;
		
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PIPE_IN, false);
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
		if(!m_IsEnabled || obj.name != "Perso"  || m_IsActive)
		{
			return;
		}
		
		m_Player = obj;
				
		// Only a player at or below the trigger's y gets the icon, so the pipe can be entered from
		// below only.
		if(m_Player.transform.position.y <= transform.position.y && !m_IsClimbing)
		{
			m_IsActive = true;
			m_ActivateInteractionIcon.Activate();
		}
	}
	
	public override void OnExit(MovingObject obj)
	{
		if(!m_IsEnabled || obj.name != "Perso"  || !m_IsActive)
		{
			return;
		}
		
		m_IsActive = false;
		m_ActivateInteractionIcon.DeActivate();
	}
	
	public override void OnStay(MovingObject obj)		
	{
		if(!m_IsEnabled || obj.name != "Perso" || m_IsActive)		
		{
			return;
		}
		
		m_Player = obj;		
		
		if(m_Player.transform.position.y <= transform.position.y && !m_IsClimbing)
		{
			m_IsActive = true;
			m_ActivateInteractionIcon.Activate();
		}
	}

	
	private void OnClimbFinished(tk2dAnimatedSprite sprite, int clipId)
	{
		m_ClimbAnimation.gameObject.SetActive(false);
		GetComponent<Renderer>().enabled = true;
		
		if(m_FloorToDisplay != null)
		{	
			m_FloorToDisplay.gameObject.SetActive(true);
			m_RenderDataToDisplay.SetActive(true);
			// The target floor needs a child named "PlayerLayer", which becomes the player's new
			// parent.
			Transform playerLayer = (m_FloorToDisplay.transform.Find("PlayerLayer"));
			m_Player.transform.position = transform.position + m_Offset;
			m_Player.transform.parent = playerLayer;
			m_Player.ChangeFloor(m_FloorToDisplay);
			m_Player.GetComponent<Renderer>().enabled = true;
			m_Player.EnableMovingAbility();
			m_Player.Crawl(180);
			Item item = m_Player.GetComponent<Item>();
			// The player's item height is reset to 0 for the pipe floor.
			item.ChangeHeight(0f);
			Hashtable table = new Hashtable();
			table.Add("playerTransform", m_Player.transform);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerInPipe", table);
			m_IsActive = false;
			m_IsClimbing = false;
		}
		else
		{
			Debug.LogWarning("No Floor set in climb interaction");
		}
	}
	
	public void SaveInitialState()
	{
		DynamicSave dynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		dynamicSave.AddStateObject(this);
	}
	
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		m_PreviousShown = m_RenderDataToDisplay.activeSelf;
	}
	
	/// <summary>
	/// Always hides the render data, whatever was saved. Neither reset touches the floor object
	/// itself.
	/// </summary>
	public void ResetToInitialState()
	{
		GetComponent<Renderer>().enabled = true;
		m_ClimbAnimation.gameObject.SetActive(false);
		m_RenderDataToDisplay.SetActive(false);
		m_IsClimbing = false;
		
		m_ActivateInteractionIcon.DeActivate();
		m_IsActive = false;
		
		OnEnableInteractions();
	}
	
	public void ResetToPreviousState()
	{
		GetComponent<Renderer>().enabled = true;
		m_ClimbAnimation.gameObject.SetActive(false);
		m_RenderDataToDisplay.SetActive(m_PreviousShown);
		m_IsClimbing = false;
		
		m_ActivateInteractionIcon.DeActivate();
		m_IsActive = false;
		
		OnEnableInteractions();
	}
}
