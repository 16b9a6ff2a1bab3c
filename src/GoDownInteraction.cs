/*
 * Lets the player climb down a pipe to another floor. When the player is inside the pipe's area at
 * or above its height, an action icon is shown and border-pipe notifications are posted. Clicking
 * the icon calls Activate, which hides the player and plays the descent animation. When the
 * animation completes, OnGoDownFinished places the player on m_FloorToGo and hides the old floor
 * and its render data. Checkpoints store whether m_RenderDataToHide was active; the reset methods
 * restore that and clear the descent flags.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/GoDownInteraction")]
public class GoDownInteraction : InteractionBase , IStateObject
{
    public tk2dAnimatedSprite m_GoDownAnimation = null;

    public Floor m_FloorToGo;
    public Floor m_FloorToHide;
    public GameObject m_RenderDataToHide;

    public IconLoader m_IconLoader = null;

    private IconAction m_ActivateInteractionIcon;
    /// <summary>
    /// For example, a pipe at (0, 100, 0) puts the player at (32, 81, 0) on the new floor.
    /// </summary>
    private Vector3 m_Offset = new Vector3(32, -19, 0);
    MovingObject m_Player;

    /// <summary>
    /// True from Activate until the descent ends with a floor set; while true, OnEnter and OnStay
    /// do not show the icon again.
    /// </summary>
    private bool m_GoDown = false;
    // Whether the pipes were shown when the last checkpoint was saved.
    private bool m_PreviousShown = false;

    #region Implementation of InteractionBase

	// Use this for initialization
	public override void Start () 
	{
        base.Start();

        if (m_IconLoader == null)
        {
            m_IconLoader = FindObjectOfType(typeof(IconLoader)) as IconLoader;
        }

        // Positioned by m_IconPosition from the base class.
        m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
        m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);
        m_GoDownAnimation.gameObject.SetActive(false);

        SaveInitialState();

        // Disabling the component stops Unity from calling Update, which is empty here anyway.
        this.enabled = false;
	}

    public override void Update()
    {

    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
       
        // Relies on m_Player having been set by OnEnter or OnStay.
        m_ActivateInteractionIcon.Click();
        GetComponent<Renderer>().enabled = false;
        m_Player.DisableMovingAbility();
        m_Player.GetComponent<Renderer>().enabled = false;
        m_GoDown = true;
        m_GoDownAnimation.gameObject.SetActive(true);
        m_GoDownAnimation.Play();
        m_GoDownAnimation.animationCompleteDelegate = OnGoDownFinished;

        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PIPE_OUT, false);
    }

    public override void DeActivate(bool playerActivation)
    {
        // not used
    }

    public override Vector2 GetActualInteractivePoint()
    {
        return transform.position;
    }

    public override void OnEnter(MovingObject obj)
    {
        if (!m_IsEnabled) return;
        if (obj.name != "Perso") return;
        if (m_IsActive) return;

        m_Player = obj;
        // Only a player level with or above the pipe gets the icon. For example, with the pipe at
        // y 100, a player at y 99 gets nothing.
        if (m_Player.transform.position.y >= transform.position.y && m_GoDown == false)
        {
            m_IsActive = true;
            m_ActivateInteractionIcon.Activate();

            NotificationCenter.DefaultCenter.PostNotification(this, "OnEnterBorderPipe");
        }
    }

    public override void OnExit(MovingObject obj)
    {
        if (!m_IsEnabled) return;
        if (obj.name != "Perso") return;
        if (!m_IsActive) return;

        m_IsActive = false;
        m_ActivateInteractionIcon.DeActivate();

        NotificationCenter.DefaultCenter.PostNotification(this, "OnLeaveBorderPipe");
    }
    
    /// <summary>
    /// Repeats the OnEnter check every stay, so a player who entered below the pipe and then rose
    /// gets the icon.
    /// </summary>
    public override void OnStay(MovingObject obj)
    {
        if (!m_IsEnabled) return;
        if (obj.name != "Perso") return;
        if (m_IsActive) return;

        m_Player = obj;
        if (m_Player.transform.position.y >= transform.position.y && m_GoDown == false)
        {
            m_IsActive = true;
            m_ActivateInteractionIcon.Activate();

            NotificationCenter.DefaultCenter.PostNotification(this, "OnEnterBorderPipe");
        }
    }
    #endregion


    void OnGoDownFinished(tk2dAnimatedSprite sprite, int clipId)
    {
        m_GoDownAnimation.gameObject.SetActive(false);
        // The pipe shows again once the animation ends.
        GetComponent<Renderer>().enabled = true;
        if (m_FloorToGo != null)
        {
            Transform playerLayer = m_FloorToGo.transform.Find("PlayerLayer");
            m_Player.transform.position = transform.position + m_Offset;
            m_Player.transform.parent = playerLayer;
            m_Player.ChangeFloor(m_FloorToGo);
            m_Player.GetComponent<Renderer>().enabled = true;

			m_Player.EnableMovingAbility();

			m_Player.EndCrawl();

		    Item item = m_Player.GetComponent<Item>();
			// needed to restore important visibility variables
			item.ChangeHeight( 0.0f );

            // The old floor is hidden only after the player has been moved off it.
            m_FloorToHide.gameObject.SetActive(false);
            m_RenderDataToHide.SetActive(false);

            NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerOutPipe");

            // Cleared only when a destination floor is set, so without one the pipe stays blocked.
            m_GoDown = false;
            m_IsActive = false;
        }
        else
        {
            Debug.LogWarning("No Floor set in godown interaction");
        }
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
    }

    #region Save & Load

    public void SaveInitialState()
    {
        DynamicSave saveMngr = FindObjectOfType(typeof(DynamicSave)) as DynamicSave;
        saveMngr.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        // Snapshots whether the render data is visible at this checkpoint.
        m_PreviousShown = m_RenderDataToHide.activeSelf;
    }

    public void ResetToInitialState()
    {
        GetComponent<Renderer>().enabled = true;
        m_GoDownAnimation.gameObject.SetActive(false);
        // The initial state hides the render data; the previous-state reset restores the saved
        // flag instead.
        m_RenderDataToHide.SetActive(false);
        m_ActivateInteractionIcon.DeActivate();
        m_GoDown = false;
        m_IsActive = false;
        OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        GetComponent<Renderer>().enabled = true;
        m_GoDownAnimation.gameObject.SetActive(false);
        m_RenderDataToHide.SetActive(m_PreviousShown);
        m_ActivateInteractionIcon.DeActivate();
        m_GoDown = false;
        m_IsActive = false;
        OnEnableInteractions();
    }
    #endregion
}
