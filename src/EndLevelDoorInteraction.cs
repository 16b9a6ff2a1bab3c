/*
 * Runs the end-of-level door once the player reaches it. Activate swaps in the opened door and
 * posts pause and level-finished notifications. It then picks one of three outcomes, stored in
 * m_DisplayUnlockScreen and m_EndGame or sent ahead as level-selection parameters, and starts
 * m_WaitTimer. Update asks for the fade screen after m_WaitTime seconds and sets m_Fading. When
 * the OnFadeOutStart notification arrives, OnFadeOutStart acts only if m_Fading is set, and uses
 * the stored flags to load a scene or show level selection.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/EndLevelDoorInteraction")]
public class EndLevelDoorInteraction : InteractionBase
{
    /// <summary>
    /// Must be assigned in the scene: Start hides it and Activate shows it in place of this door's
    /// own renderer.
    /// </summary>
    public GameObject m_OpenedDoor = null;
    public GameManager m_GameManager = null;
    public TimeManager m_TimeManager = null;

    /// <summary>
    /// Set only when this door requested the fade, so OnFadeOutStart ignores fade-outs started by
    /// anything else.
    /// </summary>
    private bool m_Fading = false;
    /// <summary>
    /// Delay in seconds between activation and the fade request, counted with Time.deltaTime.
    /// </summary>
    public float m_WaitTime = 1.0f;
    /// <summary>
    /// A negative value means no countdown is running. Activate sets it to 0, and Update sets it
    /// back to -1 after firing, so the fade is requested once.
    /// </summary>
    private float m_WaitTimer = -1.0f;
    /// <summary>
    /// Set by the first Activate and never cleared in this class, so the door works once per
    /// instance.
    /// </summary>
    private bool m_WasActivated = false;
    private bool m_DisplayUnlockScreen = false;

    private bool m_EndGame = false;
    #region Implementation of InteractionBase
	// Use this for initialization
	public override void Start () 
    {
        base.Start();
        m_OpenedDoor.SetActive(false);

        if (m_GameManager == null)
        {
            m_GameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
        }

        if (m_TimeManager == null)
        {
            m_TimeManager = FindObjectOfType(typeof(TimeManager)) as TimeManager;
        }

        // Subscribes this door's OnFadeOutStart method to the notification of the same name.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
	}

    public override void Update()
    {
        if (m_WaitTimer >= 0.0f)
        {
            m_WaitTimer += Time.deltaTime;
            // With m_WaitTime 1.0 at 60 frames per second, the fade is requested after about 60
            // frames.
            if (m_WaitTimer >= m_WaitTime)
            {
                m_Fading = true;

                Hashtable hash = new Hashtable();
                hash.Add("screenID", GUIManager.GUIType.FadeGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", hash);
                m_WaitTimer = -1.0f;
            }
        }
    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        if (m_WasActivated)
        {            
            return;
        }

        m_WasActivated = true;

        // Hides the closed door; m_OpenedDoor is shown in its place.
        GetComponent<Renderer>().enabled = false;
        m_OpenedDoor.SetActive(true);

        // pause the game, so the player can't move
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnLevelFinished");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");

        Hashtable hash = new Hashtable();

        m_DisplayUnlockScreen = false;
        m_EndGame = false;
        // Send player to next level selection
        int currentWorld = m_GameManager.GetCurrentWorld() - 1;
        int currentLevel = m_GameManager.GetCurrentLevel();
        // currentWorld is zero-based (GetCurrentWorld minus one) and currentLevel is used as
        // returned. The trial check therefore matches the first world at level 5.
        if (TrialInfo.Trial.IsTrial() && currentWorld == 0 && currentLevel == 5)
        {
            m_DisplayUnlockScreen = true;
        }
        else
        {
            // At a world's last level, the next world is selected with level 0. For example,
            // currentWorld 1 sends world 2, level 0.
            if (currentLevel == Profile.LEVELS_PER_WORLD)
            {
                if (currentWorld != Profile.WORLD_COUNT - 1)
                {
                    currentLevel = 0;
                    currentWorld++;

                    hash.Add("world", currentWorld);
                    hash.Add("level", currentLevel);
                    hash.Add("isInMenuScene", false);
                    hash.Add("progressAnim", true);
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnSetLevelSelectionParameters", hash);
                }
                else
                {
                    // Last level of the last world: no level-selection parameters are posted, and
                    // OnFadeOutStart loads a scene instead.
                    m_EndGame = true;
                }
            }
            else
            {
                // Otherwise the current world and level are sent unchanged, with progressAnim
                // true.
                hash.Add("world", currentWorld);
                hash.Add("level", currentLevel);
                hash.Add("isInMenuScene", false);
                hash.Add("progressAnim", true);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnSetLevelSelectionParameters", hash);
            }
        }

        // Starts the countdown only after both flags are decided, so they are set before Update
        // requests the fade.
        m_WaitTimer = 0.0f;

        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_ENDLEVELDOOR_OPEN, false);
    }

    public override void DeActivate(bool playerActivation)
    {
        // not used
    }

    public override Vector2 GetActualInteractivePoint()
    {
        return transform.position;
    }

    /// <summary>
    /// Only the object named "Perso" opens the door; repeats are stopped inside Activate.
    /// </summary>
    public override void OnEnter(MovingObject obj)
    {
        if (obj.name == "Perso")
        {
            Activate(true, false);
        }
    }
    #endregion

    void OnFadeOutStart()
    {
        if (m_Fading)
        {
            // Cleared first, so a later fade-out notification does nothing.
            m_Fading = false;
            Hashtable hash = new Hashtable();
            if (m_DisplayUnlockScreen)
            {
                hash.Add("state", MenuScheduler.MenuState.UnlockScreen);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", hash);
                // The same table now carries both "state" and "scene" for the load notification.
                hash.Add("scene", "Menus");
                NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", hash);
            }
            else
            {
                hash.Add("screenID", GUIManager.GUIType.IngameGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", hash);

                // The one table is reused, overwriting "screenID" before each hide request.
                hash["screenID"] = GUIManager.GUIType.InventoryGUI;
                NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", hash);

                hash["screenID"] = GUIManager.GUIType.Boss1GUI;
                NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", hash);

                hash["screenID"] = GUIManager.GUIType.Boss3GUI;
                NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", hash);

                if (m_EndGame)
                {
                    // The table still holds "screenID" Boss3GUI when "scene" is added.
                    hash.Add("scene", "ExWorld5_Lvl1");
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", hash);
                }
                else
                {
                    // Level-selection parameters were already posted from Activate.
                    hash["screenID"] = GUIManager.GUIType.LevelSelectionGUI;
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", hash);
                }
            }
        }
    }

}
