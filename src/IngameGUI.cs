using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/IngameGUI")]
public class IngameGUI : GUIScreen
{
    private GameManager m_GameManager;
 
    public override void Awake()
    {
        // Hides the "Cont_Boutons" child before registration; throws if that child is missing.
        transform.FindChild("Cont_Boutons").gameObject.SetActive(false);
        
        base.Awake();
    }
        
    public void OnEnable() {
        // Added on every enable, so showing the HUD again adds the observer again.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnOpenPS");
    }

    /// <summary>
    /// Any click on a HUD item that is not a button pauses the game and opens the pause screen.
    /// </summary>
    public override void OnInteractiveItem(string item)
    {
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
        Hashtable notif = new Hashtable();
        notif.Add("screenID", GUIManager.GUIType.PauseGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notif);
    }
    
    void OnOpenPS() {
        if(m_IsActive) {
            OnInteractiveItem(string.Empty);
        }        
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
