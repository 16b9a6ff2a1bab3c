using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/IngameGUI")]
public class IngameGUI : GUIScreen
{
    private GameManager m_GameManager;
    /// <summary>
    /// Set while the pause menu is open because the system menu opened it.
    /// </summary>
    private bool m_PausedByPS;
 
    public override void Awake()
    {
        // Hides the "Cont_Boutons" child before registration; throws if that child is missing.
        transform.FindChild("Cont_Boutons").gameObject.SetActive(false);
        
        base.Awake();
    }
        
    public void OnEnable() {
        // Added on every enable, so showing the HUD again adds the observer again.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnOpenPS");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnClosePS");
    }

    /// <summary>
    /// Any click on a HUD item that is not a button pauses the game and opens the pause screen.
    /// </summary>
    public override void OnInteractiveItem(string item)
    {
        m_PausedByPS = false;
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
        Hashtable notif = new Hashtable();
        notif.Add("screenID", GUIManager.GUIType.PauseGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notif);
    }
    
    void OnOpenPS() {
        if(m_IsActive) {
            OnInteractiveItem(string.Empty);
            m_PausedByPS = true;
        }        
    }

    /// <summary>
    /// The system menu closed or the controller came back: the pause menu that OnOpenPS opened is
    /// closed as its Back does, unless the player has gone on to one of its choices.
    /// </summary>
    void OnClosePS() {
        GUIScreen pause = m_GuiManager.m_Screens[(int)GUIManager.GUIType.PauseGUI];
        if(m_PausedByPS && pause.IsActive()) {
            pause.OnButton("Cont_Back");
        }
        m_PausedByPS = false;
    }

    public override bool OnInputKey()
    {
        if(!m_IsActive)
        {
            return false;
        }

        if(MPInputManager.IsStarting("Start", 1))
        {
            if(m_GameManager == null)
            {
                m_GameManager = (GameManager)GameObject.FindObjectOfType(typeof(GameManager));
            }

            // World 5 has pause turned off; Start is then not consumed and passes to later
            // screens.
            if(m_GameManager.GetCurrentWorld() != 5)
            {
                OnInteractiveItem(string.Empty);
                return true;
            }
            else
            {
                Debug.Log("Pause is disabled on world 5");
            }
        }

        return false;
    }
       
    
	public override void Activate (bool active)
	{	
		base.Activate(active);
	}
    
}
