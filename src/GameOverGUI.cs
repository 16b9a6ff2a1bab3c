/*
 * Game-over screen with two choices. Continue fades and then reloads the checkpoint or restarts
 * the level. Back asks for confirmation through the pop-up screen and then fades to the Menus
 * scene. Its buttons start disabled on Show and are enabled by the OnEndShake animation event.
 * Both paths end in OnFadeOutStart, where m_Fading marks a fade this screen started and
 * m_CurrentEntry (0 continue, 1 back) picks the follow-up.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/GameOverGUI")]
public class GameOverGUI : GUIScreen
{
    public GameManager m_GameManager;
    private int m_CurrentEntry;

    private GUISpecialButton[] m_SpecialButtons;

    public override void  Awake()
    {
        if (m_GameManager == null)
        {
            m_GameManager = (GameManager)GameObject.FindObjectOfType(typeof(GameManager));
        }

        m_SpecialButtons = GetComponentsInChildren<GUISpecialButton>();
        
        base.Awake();
    }
    
    public override void Reset()
    {
        // Reset runs from Awake and on every scene load, so the game manager is looked up again
        // here and the fade observer is added.
        base.Reset();
        
        m_GameManager = (GameManager)GameObject.FindObjectOfType(typeof(GameManager));
        NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
    }
    
    public override void Show()
    {    
        base.Show();
        
        for(int i = 0; i < m_SpecialButtons.Length; ++i)
        {
            m_SpecialButtons[i].DeActivate();
        }
    }
    
    public override void OnButton(string item)
    {
        // Ignored while inactive, that is during the confirmation pop-up or after a choice has
        // started a fade.
        if(!m_IsActive)
        {
            return;
        }
        
        Hashtable notif = new Hashtable();
        
        if(item == "Cont_GO")
        {
            // Entry 0 with m_Fading set is what OnFadeOutStart later reads to continue.
            m_CurrentEntry = 0;
            m_Fading = true;
            m_IsActive = false;
            notif.Add("screenID", GUIManager.GUIType.FadeGUI);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notif);	

            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO, false);
        }
        else if(item == "Cont_BackPc")
        {
            m_CurrentEntry = 1;
            // The screen stays inactive until one of the callbacks named below, methods on this
            // object, is chosen on the pop-up.
            m_IsActive = false;
            
            notif.Add("caller", gameObject);
            notif.Add("bodyText", m_TextManager.GetMenusText("BackToMainMenu"));
            notif.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
            notif.Add("choice2Text", m_TextManager.GetMenusText("No"));
            notif.Add("choice1CB", "OnGoBackToMainMenu");
            notif.Add("choice2CB", "OnStayInThisMenu");
            notif.Add("backCB", "OnStayInThisMenu");
            NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", notif);
            
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);
        }
    }
    
    public override bool OnInputKey()
    {
        if(!m_IsActive)
        {
            return false;
        }
        
        // Start and Cancel both open the back-to-menu confirmation; Validate continues.
        if(MPInputManager.IsStarting("Start", 1))
        {
            OnButton("Cont_BackPc");
            
            return true;
        }
        else if(MPInputManager.IsStarting("Cancel", 1))
        {
            OnButton("Cont_BackPc");
            
            return true;
        }
        else if(MPInputManager.IsStarting("Validate", 1))
        {
            OnButton("Cont_GO");
            
            return true;
        }
        
        return false;
    }
    
    public override void OnAnimationEvent(string eventName)
    {
        if(eventName == "OnEndShake")
        {
            for(int i = 0; i < m_SpecialButtons.Length; ++i)
            {
                m_SpecialButtons[i].Activate();
            }
        }
        else if(eventName == "Punch")
        {
            SoundHelper.PlayFXSoundByPassJingle(this, SoundType.FXSoundType.FX_GUI_GAMEOVER_PUNCH);
        }
    }
    
    void OnFadeOutStart()
    {
        // Acts only on fades this screen requested, and clears the flag first so a later fade-out
        // started elsewhere does nothing here.
        if(m_Fading)
        {
            m_Fading = false;            
            
            Hashtable notif = new Hashtable();
            notif.Add("screenID", GUIManager.GUIType.GameOverGUI);            
            NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", notif);
            
            NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");

            switch(m_CurrentEntry)
            {
                case 0:
				System.GC.Collect ();
				Debug.Log("Running GC collect");
                // Continue reloads the last checkpoint when one was triggered, otherwise restarts
                // the level.
                if(m_GameManager.CheckPointTriggered())
                {
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadCheckPoint");
                }
                else
                {
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnRetryLevel");
                }                  
                break;
                
                case 1:
                // The same hashtable, still holding screenID, gains state and then scene, so
                // OnLoadScene receivers also see the earlier keys; GUIManager reads only scene.
                notif.Add("state", MenuScheduler.MenuState.MainMenu);                          	
                NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", notif);
                
                notif.Add("scene", "Menus");             
                NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", notif);  
                break;
            }
        }
    }
    
    
    void OnGoBackToMainMenu()
    {
        // Kept inactive so no key changes m_CurrentEntry (still 1) before the fade-out flow in
        // OnFadeOutStart runs.
        m_IsActive = false;
        m_Fading = true;
        
        Hashtable notif = new Hashtable();
        notif.Add("screenID", GUIManager.GUIType.FadeGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notif);
    }
    
    /// <summary>
    /// Same steps as OnGoBackToMainMenu; the path taken in OnFadeOutStart depends on whatever
    /// m_CurrentEntry holds.
    /// </summary>
    void OnGoBackToLevelSelect()
    {
        m_IsActive = false;
        m_Fading = true;
        
        Hashtable notif = new Hashtable();
        notif.Add("screenID", GUIManager.GUIType.FadeGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notif);
    }
    
    void OnStayInThisMenu()
    {
        // The pop-up's No or back: the screen takes input again, with m_CurrentEntry left at 1
        // until the next choice.
        m_IsActive = true;
    }
}
