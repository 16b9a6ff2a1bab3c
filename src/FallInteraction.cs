/*
 * Makes a floor piece give way under the player. Entering it freezes the player and shows a
 * question icon. After one second of TimeManager smooth time, Fall hides the player and the
 * current floor, shows the broken piece and plays the fall animation. When the animation
 * completes, OnFallFinished places the player on m_FloorToGo and re-enables interactions. The
 * piece registers with DynamicSave; checkpoints store only m_Broken, and the reset methods rebuild
 * renderers and flags from it.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/FallInteraction")]
public class FallInteraction : InteractionBase , IStateObject
{
    public tk2dAnimatedSprite m_FallAnimation = null;
    public GameObject m_BrokenVersion = null;
    public Floor m_FloorToGo;
    public Floor m_FloorToHide;
    public GameObject m_RenderDataToHide;
    public DynamicSave m_DynamicSave = null;
    public IconLoader m_IconLoader = null;
    public TimeManager m_TimeManager = null;

    private BaseIcon m_QuestionIcon;
    /// <summary>
    /// Added to this object's position to place the player after the fall. For example, a piece at
    /// (100, 200, 0) puts the player at (132, 117, 0).
    /// </summary>
    private Vector3 m_Offset = new Vector3(32, -83, 0);
    /// <summary>
    /// Set in OnEnter; Update, Activate, Fall and OnFallFinished all read it.
    /// </summary>
    private MovingObject m_Player;

    private bool m_Broken = false;

    /// <summary>
    /// Stays null until the first SaveState, which ResetToPreviousState treats as "not broken".
    /// </summary>
    private State m_PreviousState = null;

    /// <summary>
    /// A negative value means no fall is pending. Activate sets it to 0, and Update resets it to -1
    /// after calling Fall.
    /// </summary>
    private float m_FallTimer = -1.0f;

	#region Implementation of InteractionBase
	// Use this for initialization
	public override void Start () 
	{

        base.Start();
        // Hidden until Fall plays it.
        m_FallAnimation.gameObject.SetActive(false);
        if (m_BrokenVersion != null)
        {
            m_BrokenVersion.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            Debug.LogWarning("No Broken Version set for FallInteraction : " + name);
        }

        if (m_IconLoader == null)
        {
            m_IconLoader = FindObjectOfType(typeof(IconLoader)) as IconLoader;
        }

        if (m_DynamicSave == null)
        {
            m_DynamicSave = FindObjectOfType(typeof(DynamicSave)) as DynamicSave;
        }

        if (m_TimeManager == null)
        {
            m_TimeManager = FindObjectOfType(typeof(TimeManager)) as TimeManager;
        }

        // The icon is placed at (32, 85) relative to this piece and stays hidden until Activate.
        m_QuestionIcon = m_IconLoader.InstantiateIcon("Pop_Question").GetComponent<BaseIcon>();
        m_QuestionIcon.Initialize(gameObject, new Vector2(32, 85));
        m_QuestionIcon.gameObject.SetActive(false);

        // Registers after the icon exists, since both reset methods touch it.
        SaveInitialState();
	}

    public override void Update()
    {
        if (m_FallTimer >= 0.0f)
        {
            // Uses TimeManager's smooth delta rather than Time.deltaTime; the fall starts once one
            // second has accumulated.
            m_FallTimer += m_TimeManager.GetSmoothDeltaTime();
            if (m_FallTimer >= 1.0f)
            {
                // Resumes the player sprite paused in Activate, just before Fall hides the player.
                tk2dAnimatedSprite anim = m_Player.GetComponent<tk2dAnimatedSprite>();
                anim.Resume();

                Fall();
                m_FallTimer = -1.0f;
            }
        }
    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        // Has no guard of its own; OnEnter's m_IsActive check keeps it from restarting.
        m_FallTimer = 0.0f;
        m_QuestionIcon.gameObject.SetActive(true);
        
        // Blocks player movement until OnFallFinished calls EnableMovingAbility.
        m_Player.DisableMovingAbility();
        tk2dAnimatedSprite anim = m_Player.GetComponent<tk2dAnimatedSprite>();
        anim.Pause();

        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PIPE_FALL, false);

        NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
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
        // Prevents a second entry from restarting the timer while a fall is pending.
        if (m_IsActive) return;
        
        m_Player = obj;
        m_IsActive = true;
        Activate(true);
    }

    public override void OnExit(MovingObject obj)
    {
        if (!m_IsEnabled) return;
        if (obj.name != "Perso") return;
        if (!m_IsActive) return;
        m_IsActive = false;
    }

    public override void OnStay(MovingObject obj)
    {
    }
	#endregion

    void Fall()
    {
        m_QuestionIcon.gameObject.SetActive(false);
        GetComponent<Renderer>().enabled = false;

        if (m_BrokenVersion != null)
        {
            m_BrokenVersion.GetComponent<Renderer>().enabled = true;
        }

        m_Player.GetComponent<Renderer>().enabled = false;
        m_FloorToHide.gameObject.SetActive(false);
        m_RenderDataToHide.SetActive(false);
        m_FallAnimation.gameObject.SetActive(true);
        m_FallAnimation.Play();
        // OnFallFinished runs when the clip completes.
        m_FallAnimation.animationCompleteDelegate = OnFallFinished;

        // Recorded so SaveState can capture it at the next checkpoint.
        m_Broken = true;
    }

    void OnFallFinished(tk2dAnimatedSprite sprite, int clipId)
    {
        m_FallAnimation.gameObject.SetActive(false);
        if (m_FloorToGo != null)
        {
            m_Player.ChangeFloor(m_FloorToGo);
            // The player is moved onto the destination floor's "PlayerLayer" child.
            Transform playerLayer = m_FloorToGo.transform.Find("PlayerLayer");
            m_Player.transform.position = transform.position + m_Offset;
            m_Player.transform.parent = playerLayer;
            m_Player.GetComponent<Renderer>().enabled = true;

			
			m_Player.EnableMovingAbility();

			m_Player.EndCrawl();

		    Item item = m_Player.GetComponent<Item>();
			// needed to restore important visibility variables
			item.ChangeHeight( 0.0f );

            // m_IsActive is cleared only when a destination floor is set.
            m_IsActive = false;
        }
        else
        {
            Debug.LogWarning("No Floor set in fall interaction");
        }

        // These notifications go out whether or not a destination floor is set.
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerOutPipe");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
    }

    #region Save & Load

    public void SaveInitialState()
    {
        m_DynamicSave.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        if (m_PreviousState == null)
            m_PreviousState = new State();
        // Only the broken flag is kept; playerPos and cameraPos are not used here.
        m_PreviousState.m_Broken = m_Broken;
    }

    public void ResetToInitialState()
    {
        // Restores the whole piece and its renderer; m_FloorToHide and m_RenderDataToHide are not
        // reactivated here.
        m_Broken = false;
        GetComponent<Renderer>().enabled = true;
        if (m_BrokenVersion != null)
        {
            m_BrokenVersion.GetComponent<Renderer>().enabled = false;
        }
        m_QuestionIcon.gameObject.SetActive(false);
        m_FallTimer = -1.0f;
        m_IsActive = false;
        // Re-enables this piece unless a distributor still holds it back.
        OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        // Before any checkpoint was saved the pipe goes back to its initial, whole state.
        m_Broken = m_PreviousState != null && m_PreviousState.m_Broken;
        if (m_BrokenVersion != null && m_Broken == true)
        {
            GetComponent<Renderer>().enabled = false;
            m_BrokenVersion.GetComponent<Renderer>().enabled = true;
        }
        else
        {
            GetComponent<Renderer>().enabled = true;
            if (m_BrokenVersion != null)
            {
                m_BrokenVersion.GetComponent<Renderer>().enabled = false;
            }
        }
        m_FallTimer = -1.0f;
        // If the piece is broken but no broken version is assigned, the branch above re-enabled
        // this renderer. This pass hides it again, so a broken piece stays hidden either way.
        if (m_Broken)
        {
            GetComponent<Renderer>().enabled = false;
        }
        else
        {
            GetComponent<Renderer>().enabled = true;
        }

        m_QuestionIcon.gameObject.SetActive(false);
        m_IsActive = false;
        OnEnableInteractions();
    }
    #endregion
    
    /// <summary>
    /// Checkpoint snapshot holding only the broken flag.
    /// </summary>
    private class State
    {
        public bool m_Broken;
    }
}
