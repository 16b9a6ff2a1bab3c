/*
 * Runs an intro slideshow that slides a strip of images sideways, one image width per step, and
 * then either starts the first level or returns to the main menu. Left and right input calls
 * ChangeImage, which sets a target x. Update moves the strip toward that target each frame and
 * shows the arrows again when it arrives. Stepping past the last image, or pressing Start or
 * Cancel, requests the fade screen and records whether the game should start. When the fade-out
 * notification arrives, OnFadeOutStart sends the load or menu notifications and hides the screen;
 * it is only registered once Reset has run.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/IntroGUI")]
public class IntroGUI : GUIScreen
{
    public float m_Speed = 2000.0f;
    /// <summary>
    /// Horizontal distance between consecutive images in the strip, in local units; ChangeImage
    /// multiplies it by the image index to get the target x.
    /// </summary>
    private static float IMAGE_OFFSET = 1376;
    private int m_ImagesCount;
    private Transform m_ContImages;
    private GameObject m_ContArrows;
    private Vector3 m_BasePosition;
    /// <summary>
    /// Vector3.zero doubles as "no slide in progress", so Update does nothing while this holds that
    /// value.
    /// </summary>
    private Vector3 m_TargetPosition;

    private int m_Offset;
    /// <summary>
    /// Chooses the branch OnFadeOutStart takes: true loads the level, false returns to the main
    /// menu.
    /// </summary>
    private bool m_StartGame;

    public void OnEnable()
    {
        Debug.LogWarning("ON INTRO");
        MPGameEventsSender.SendPlayerSessionStart(string.Empty, 0, 0);

        PS4ControllerColor.SetColor(255, 255, 255);
    }

    public override void Awake()
    {
        m_ContImages = transform.Find("Cont_Images");
        // The number of children under Cont_Images sets how many images can be paged through
        // before the game starts.
        m_ImagesCount = m_ContImages.childCount;

        m_ContArrows = transform.Find("Cont_Bt").gameObject;

        // Captured before any slide so that Show can put the strip back at its first image.
        m_BasePosition = m_ContImages.localPosition;

        base.Awake();
        m_GuiManager.AddToMiddleCenter(transform);
    }

    public override void Reset()
    {
        base.Reset();
        NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
    }

    public override void Show()
    {
        base.Show();

        m_ContImages.localPosition = m_BasePosition;
        // Clears any slide left over from a previous showing, so Update stays idle until the next
        // arrow press.
        m_TargetPosition = Vector3.zero;
        m_Offset = 0;
        m_ContArrows.SetActive(true);
    }

    public override bool IsDetachable()
    {
        return true;
    }

    public override void Update()
    {
        if (m_TargetPosition != Vector3.zero)
        {
            float x = m_ContImages.localPosition.x;
            float sign = Mathf.Sign(m_TargetPosition.x - x);

            // The step does not depend on frame rate: at the default speed of 2000 and a 0.016 s
            // frame the strip moves 32 units, so one 1376-unit image takes about 43 frames.
            x += sign * Time.deltaTime * m_Speed;

            // Once a step passes the target in its direction, x snaps onto the target, and
            // clearing the target ends the slide.
            if ((sign < 0 && x < m_TargetPosition.x) || (sign > 0 && x > m_TargetPosition.x))
            {
                x = m_TargetPosition.x;
                m_TargetPosition = Vector3.zero; // indique le fin du déplacement
                m_ContArrows.SetActive(true);
            }

            // localPosition is a struct property, so x is changed on a copy that is then assigned
            // back.
            Vector3 tmpPos = m_ContImages.localPosition;
            tmpPos.x = x;
            m_ContImages.localPosition = tmpPos;
        }
    }

    public override void OnButton(string item)
    {
        if (!m_IsActive)
        {
            return;
        }

        switch (item)
        {
            case "Bt_Left":
                ChangeImage(-1);
                break;
            case "Bt_Right":
                ChangeImage(1);
                break;
        }
    }

    public override bool OnInputKey()
    {
        if (!m_IsActive)
        {
            return false;
        }

        // Paging keys report the input as consumed by returning true; the Start/Cancel branch
        // returns false after starting the fade.
        if (MPInputManager.IsStarting("Left"))
        {
            OnButton("Bt_Left");
            return true;
        }
        else if (MPInputManager.IsStarting("Right"))
        {
            OnButton("Bt_Right");
            return true;
        }
        else if (MPInputManager.IsStarting("Start") || MPInputManager.IsStarting("Cancel"))
        {
            // m_Fading marks this screen as the one that asked for the fade, so its OnFadeOutStart
            // acts only in that case.
            m_Fading = true;
            m_IsActive = false;

            Hashtable notifData = new Hashtable();
            notifData.Add("screenID", GUIManager.GUIType.FadeGUI);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notifData);
            m_StartGame = true;

            return false;
        }

        return false;
    }

    public override void OnAnimationEvent(string eventName)
    {
    }

    private void ChangeImage(int offset)
    {
        int newIndex = m_Offset + offset;

        // Going below the first image only plays the error sound and leaves the strip where it is.
        if (newIndex < 0)
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR);
            return;
        }
        else
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ARROW);
        }

        // Going past the last image starts the game through the fade instead of sliding, for
        // example index 3 when there are 3 images.
        if (newIndex >= m_ImagesCount)
        {
            m_Fading = true;
            m_IsActive = false;

            Hashtable notifData = new Hashtable();
            notifData.Add("screenID", GUIManager.GUIType.FadeGUI);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notifData);
            m_StartGame = true;

            return;
        }

        m_Offset = newIndex;

        m_TargetPosition = m_ContImages.position;
        // Example: with base x = B and new index 2, the target x is B − 2752; Update moves only x
        // toward it.
        m_TargetPosition.x = m_BasePosition.x - m_Offset * IMAGE_OFFSET;

        // The arrows stay hidden during the slide; Update turns them back on when it arrives.
        m_ContArrows.SetActive(false);
    }

    void OnGoBackToMainMenu() 
    {
        m_IsActive = false;
        m_Fading = true;

        Hashtable notifData = new Hashtable();
        notifData.Add("screenID", GUIManager.GUIType.FadeGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notifData);
        m_StartGame = false;
    }

    void OnStayInThisMenu() 
    {
        // Only reactivates input; the fade flag and the start flag are left as they were.
        m_IsActive = true;
    }

    void OnFadeOutStart()
    {
        if (!m_Fading)
        {
            return;
        }

        m_Fading = false;

        // The same Hashtable is reused, so the load-scene notification also carries the world,
        // level and menu keys added for level selection, and the display-screen notification also
        // carries the state key.
        Hashtable notifData = new Hashtable();
        if (m_StartGame)
        {
            notifData.Add("world", 0);
            notifData.Add("level", 0);
            notifData.Add("isInMenuScene", true);
            notifData.Add("progressAnim", false);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnSetLevelSelectionParameters", notifData);

            notifData.Add("scene", "ExWorld1_Lvl1");
            NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", notifData);
        }
        else
        {
            notifData.Add("state", MenuScheduler.MenuState.MainMenu);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", notifData);

            notifData.Add("screenID", GUIManager.GUIType.MainMenuGUI);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notifData);
        }

        // Hiding happens after the notifications are posted, in both branches.
        Hide();
    }
}
