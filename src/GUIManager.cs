/*
 * Keeps one GUIScreen per GUIType in a persistent array, turns broadcast notifications into show,
 * hide and activate calls on those screens, and feeds pointer and key input to them. Screens fill
 * the array themselves through RegisterScreen from their own Awake, so the manager only indexes
 * slots and skips empty ones. Each scene load runs the same setup. It finds the input scheduler
 * and text manager, registers as input listener and notification observer, finds the GUI camera
 * and resets every screen. It then shows the in-game screens for scene names containing World or
 * Test, or the splash screen. ProcessInput then raycasts from the pointer through that camera into
 * the registered screens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/GUI/GUIManager")]
public class GUIManager : MonoBehaviour, IInputListener
{
    /// <summary>
    /// One slot per GUIType, indexed by casting the enum to int; Count (21) sizes it, so a new
    /// screen type belongs before Count. A slot stays null until a screen of that type registers.
    /// </summary>
    public GUIScreen[] m_Screens = new GUIScreen[(int)GUIType.Count];
    public InputScheduler m_InputScheduler;

    /// <summary>
    /// Order matters: each value is an index into m_Screens, and ProcessInput visits screens in
    /// this order, so when two active screens are hit by the same ray the earlier type gets the
    /// roll-over.
    /// </summary>
    public enum GUIType
    {
        IngameGUI,
        PauseGUI,
        DialogGUI,
        GameOverGUI,
        ObjectObtentionGUI,
        InventoryGUI,
        BankGUI,
        MainMenuGUI,
        LevelSelectionGUI,
        Boss1GUI,
        PopUpGUI,
        FadeGUI,
        OptionsGUI,
        ToyGUI,
        ItemsGUI,
        SecretsGUI,
        IntroGUI,
        CreditsGUI,
        SplashScreenGUI,
        UnlockGUI,
        Boss3GUI,
        Count
    }

    private Camera m_GUICamera;
    private Transform m_MiddleCenter;

    public TextManager m_TextManager;


    void Awake()
    {
        // The manager and the objects parented under it survive scene loads, which is why
        // OnLevelWasLoaded resets and re-wires the screens on every load.
        DontDestroyOnLoad(gameObject);
    }
    
    // Use this for initialization
    void Start()
    {
        if (m_TextManager == null)
        {
            m_TextManager = (TextManager)GameObject.FindObjectOfType(typeof(TextManager));
        }

        // Runs once over this object's whole hierarchy, so screen labels are localized by object
        // name before any screen is first shown.
        ReplaceTexts(gameObject);

        // Start comes after the first scene's Awake calls, when the screens have registered;
        // calling the load handler by hand gives the first scene the same setup later loads get
        // from Unity, and the level argument is not read.
        OnLevelWasLoaded(0);
    }


    /// <summary>
    /// Coroutine that waits 10 seconds and then repeats the listener registration, observer
    /// registration, camera lookup and screen setup done in OnLevelWasLoaded.
    /// </summary>
    IEnumerator WaitForReady()
    {
        yield return new WaitForSeconds(10.0f);
        Register();

        NotificationCenter.DefaultCenter.AddObserver(this, "OnPauseGame");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnUnPauseGame");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDisplayScreen");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnHideScreen");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateScreen");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDeActivateScreen");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateDialog");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnActivatePopUp");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnStartCutscene");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnEndCutscene");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnSetLevelSelectionParameters");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnLoadScene");


        m_GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();

        for(int i = 0; i < m_Screens.Length; ++i)
        {
            if(m_Screens[i] != null)
            {
                m_Screens[i].Reset();
            }
        }

		Debug.Log("m_Screens.Length=" + m_Screens.Length) ;
	
		if (Application.loadedLevelName.Contains("World") || Application.loadedLevelName.Contains("Test"))
        {
            if (m_Screens[(int)GUIType.IngameGUI] != null)
            {
                m_Screens[(int)GUIType.IngameGUI].Show();
                m_Screens[(int)GUIType.IngameGUI].Activate(true);
            }

            if (m_Screens[(int)GUIType.InventoryGUI] != null)
            {
                m_Screens[(int)GUIType.InventoryGUI].Show();
            }
        }

        if (Application.loadedLevelName == "SplashScreen")
        {
            m_Screens[(int)GUIType.SplashScreenGUI].Show();
        }

    }

    /// <summary>
    /// Unity message sent after each scene load and also called from Start. The lookups only fill
    /// missing references; one destroyed with the previous scene compares equal to null and is
    /// searched for again.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
		if(m_InputScheduler == null)
		{
			m_InputScheduler = (InputScheduler)GameObject.FindObjectOfType(typeof(InputScheduler));
		}


        if (m_TextManager == null)
        {
            m_TextManager = (TextManager)GameObject.FindObjectOfType(typeof(TextManager));
        }

        Register();

        NotificationCenter.DefaultCenter.AddObserver(this, "OnPauseGame");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnUnPauseGame");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDisplayScreen");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnHideScreen");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateScreen");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDeActivateScreen");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateDialog");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnActivatePopUp");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnStartCutscene");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnEndCutscene");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnSetLevelSelectionParameters");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnLoadScene");



        // Found by GameObject name; ProcessInput builds its picking ray from this camera, so a
        // scene without an object named GUICamera throws here.
        m_GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();

		
        // Every registered screen is hidden and marked inactive, so nothing left open in the
        // previous scene carries over.
        for(int i = 0; i < m_Screens.Length; ++i)
        {
            if(m_Screens[i] != null)
            {
                m_Screens[i].Reset();
            }
        }

        // Substring match: names such as World1 or TestLevel show the HUD and inventory, and the
        // HUD is also activated so it takes pointer input at once.
        if (Application.loadedLevelName.Contains("World") || Application.loadedLevelName.Contains("Test"))
        {
			
            if (m_Screens[(int)GUIType.IngameGUI] != null)
            {
                m_Screens[(int)GUIType.IngameGUI].Show();
                m_Screens[(int)GUIType.IngameGUI].Activate(true);
            }

            if (m_Screens[(int)GUIType.InventoryGUI] != null)
            {
                m_Screens[(int)GUIType.InventoryGUI].Show();
            }
        }

        if (Application.loadedLevelName == "SplashScreen")
        {
            m_Screens[(int)GUIType.SplashScreenGUI].Show();           
        }
    }

    /// <summary>
    ///   <para>Callbacks order.</para>
    /// </summary>
    public int GetPriority()
    {
        return 0;
    }

    public void Register()
    {
		// Skipped silently when no scheduler was found in the scene.
		if(m_InputScheduler != null)
		{
			m_InputScheduler.RegisterListener(this);
		}
    }

    public void RegisterScreen(GUIScreen screen, GUIType type)
    {
        // A second screen of the same type overwrites the slot. The screen's text manager is then
        // replaced by the TextManager component on this manager's own GameObject.
        m_Screens[(int)type] = screen;
        screen.m_TextManager = GetComponent<TextManager>();
    }

    public void AddToMiddleCenter(Transform screen)
    {
        // The anchor is looked up once under GUICamera/MiddleCenter and cached; reparenting and
        // zeroing the local position puts the screen exactly on that anchor.
        if(m_MiddleCenter == null)
        {
            m_MiddleCenter = transform.Find("GUICamera/MiddleCenter");
        }

        screen.parent = m_MiddleCenter;
        screen.localPosition = Vector3.zero;
    }

    public bool ProcessInput()
    {
        // One ray is tested against every non-null screen in GUIType order, and inactive screens
        // return no hit. A press over a screen is forwarded and returns false at once, skipping
        // key handling. A release goes to the hit screen and, as OnEmptyMouseUp, to every screen
        // not hit, so buttons everywhere leave the pressed state. A plain hover stops at the first
        // screen hit.
        Ray ray = m_GUICamera.ScreenPointToRay(InputWrapper.Wrapper.GetMousePosition());
        
        for(int i = 0; i < m_Screens.Length; ++i)
        {
            if(m_Screens[i] != null)
            {
                Collider col = m_Screens[i].Raycast(ray);

                if(col != null)
                {
                    if(MPInputWrapper.GetMouseButtonDown(0))
                    {
                        m_Screens[i].OnInteractiveItemDown(col.name);
                        m_Clicked = true;
                        return false;
                    }
                    else if(MPInputWrapper.GetMouseButtonUp(0))
                    {
                        m_Screens[i].OnInteractiveItemUp(col.name);
                    }
                    else
                    {
                        m_Screens[i].OnInteractiveItemRollOver(col.name);
                        break;
                    }
                }
                else if(MPInputWrapper.GetMouseButtonUp(0))
                {
                    m_Screens[i].OnEmptyMouseUp();
                }
            }
        }

        // Screens are offered keys in GUIType order and the first whose OnInputKey returns true
        // consumes them; for example, an active IngameGUI (0) takes Start before any later screen
        // sees it.
        for(int i = 0; i < m_Screens.Length; ++i)
        {
            if(m_Screens[i] != null)
            {
                if(m_Screens[i].OnInputKey())
                {
                    break;
                }
            }
        }

        // m_Clicked stays set from the press until the wrapper reports a completed click; that
        // frame returns false as the press frame did, and every other frame returns true.
        if(m_Clicked && InputWrapper.Wrapper.GetMouseClic())
        {
            m_Clicked = false;
            return false;
        }
        else
        {
            return true;
        }
    }


    void OnPauseGame()
    {
        // Pausing deactivates the HUD and inventory without hiding them, so they stay visible but
        // return no raycast hits.
        if(m_Screens[(int)GUIType.IngameGUI] != null)
        {
            m_Screens[(int)GUIType.IngameGUI].Activate(false);
        }

        if(m_Screens[(int)GUIType.InventoryGUI] != null)
        {
            m_Screens[(int)GUIType.InventoryGUI].Activate(false);
        }
    }

        void OnUnPauseGame()
        {
            if(m_Screens[(int)GUIType.IngameGUI] != null)
            {
                m_Screens[(int)GUIType.IngameGUI].Activate(true);
            }

            if(m_Screens[(int)GUIType.InventoryGUI] != null)
            {
                m_Screens[(int)GUIType.InventoryGUI].Activate(true);
            }
        }

    /// <summary>
    /// During cutscenes only the inventory stops taking pointer input; the HUD keeps its state.
    /// </summary>
    void OnStartCutscene()
    {
        if(m_Screens[(int)GUIType.InventoryGUI] != null)
        {
            m_Screens[(int)GUIType.InventoryGUI].Activate(false);
        }
    }

        void OnEndCutscene()
        {
            if(m_Screens[(int)GUIType.InventoryGUI] != null)
            {          
                m_Screens[(int)GUIType.InventoryGUI].Activate(true);          
            }
        }

    void OnDisplayScreen(NotificationCenter.Notification notif)
    {
        // screenID must be a boxed GUIType, as GameOverGUI adds it; a boxed int fails this
        // unboxing cast. The object obtention screen also needs an objectName string, applied
        // after Show.
        GUIType type = (GUIType)notif.data["screenID"];

        if(m_Screens[(int)type] != null)
        {
            m_Screens[(int)type].Show();

            if(type == GUIType.ObjectObtentionGUI)
            {
                ((ObjectObtentionGUI)m_Screens[(int)type]).SetObject((string)notif.data["objectName"]);
            }
        }
    }

    void OnHideScreen(NotificationCenter.Notification notif)
    {
        GUIType type = (GUIType)notif.data["screenID"];

        if(m_Screens[(int)type] != null)
        {
            m_Screens[(int)type].Hide();
        }
    }

    void OnActivateScreen(NotificationCenter.Notification notif)
    {
        GUIType type = (GUIType)notif.data["screenID"];

        if(m_Screens[(int)type] != null)
        {
            m_Screens[(int)type].Activate(true);
        }
    }

    void OnDeActivateScreen(NotificationCenter.Notification notif)
    {
        GUIType type = (GUIType)notif.data["screenID"];

        if(m_Screens[(int)type] != null)
        {
            m_Screens[(int)type].Activate(false);
        }
    }

    void OnActivateDialog(NotificationCenter.Notification notif)
    {
        // dialogID must be a boxed int. The dialog screen is shown first, then told which dialog
        // to play.
        int dialogID = (int)notif.data["dialogID"];

        if(m_Screens[(int)GUIType.DialogGUI] != null)
        {
            m_Screens[(int)GUIType.DialogGUI].Show();
            ((DialogGUI)m_Screens[(int)GUIType.DialogGUI]).ActivateDialog(dialogID);
        }
    }

    void OnActivatePopUp(NotificationCenter.Notification notif)
    {
        // The notification must carry all seven keys: caller, bodyText, two choice texts and three
        // callback names as strings. GameOverGUI's back request is an example, naming its own
        // OnGoBackToMainMenu and OnStayInThisMenu.
        if(m_Screens[(int)GUIType.PopUpGUI] != null)
        {
            m_Screens[(int)GUIType.PopUpGUI].Show();
            ((PopUpGUI)m_Screens[(int)GUIType.PopUpGUI]).SetParameters((GameObject)notif.data["caller"], (string)notif.data["bodyText"], (string)notif.data["choice1Text"],
                (string)notif.data["choice2Text"], (string)notif.data["choice1CB"], (string)notif.data["choice2CB"], (string)notif.data["backCB"]);
        }
    }

    void OnSetLevelSelectionParameters(NotificationCenter.Notification notif)
    {
        if (m_Screens[(int)GUIType.LevelSelectionGUI] != null)
        {
            Debug.Log("GUIManager OnSetLevelSelectionParameters");
            
            // Expects boxed ints for world and level and boxed bools for isInMenuScene and
            // progressAnim; the slot must hold a LevelSelectionv2GUI.
            int worldNumber = (int)notif.data["world"];
            int levelNumber = (int)notif.data["level"];
            bool isInMenuScene = (bool)notif.data["isInMenuScene"];
            bool progressUpdate = (bool)notif.data["progressAnim"];
            
            ((LevelSelectionv2GUI)m_Screens[(int)GUIType.LevelSelectionGUI]).
                SetParameters(worldNumber, levelNumber, isInMenuScene,progressUpdate);
        }
    }


    void OnLoadScene(NotificationCenter.Notification notif)
    {
		string sceneName = (string)notif.data["scene"];

        // Only scene names containing ExWorld do anything here. Screens whose IsDetachable
        // override returns true are unparented into root objects, so they no longer move with the
        // persistent manager; base screens return false and stay attached.
        if (sceneName.Contains("ExWorld"))
        {
            for (int i = 0; i < (int)GUIType.Count; ++i)
            {
                if (m_Screens[i] != null && m_Screens[i].IsDetachable())
                {
                    m_Screens[i].transform.parent = null;
                }
            }
        }
    }

    /// <summary>
    /// Set when a press lands on a screen and cleared by ProcessInput once the input wrapper
    /// reports the click.
    /// </summary>
    private bool m_Clicked;

    /// <summary>
    /// Depth-first walk over root and all its descendants, active or not. Each text mesh is looked
    /// up by its GameObject name, so an object named Yes gets GetMenusText("Yes"); the reply No
    /// Text leaves the mesh as authored. Commit rebuilds the mesh so the new string shows.
    /// </summary>
    void ReplaceTexts(GameObject root)
    {
        tk2dTextMesh mesh = root.GetComponent<tk2dTextMesh>();

        if (mesh != null)
        {
            string menuText = m_TextManager.GetMenusText(root.name);
            if (menuText != "No Text")
            {
                mesh.text = menuText;
                mesh.Commit();
            }
        }

        for (int i = 0; i < root.transform.childCount; ++i)
        {
            ReplaceTexts(root.transform.GetChild(i).gameObject);
        }
    }

}
