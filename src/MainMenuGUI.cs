/*
 * Runs the title screen and main menu. The intro animation waits for a press, then a coroutine
 * signs the user in and loads save data. The screen then shows a three-entry menu (continue, new
 * game, options), which can swap to four profile slots plus a back entry. Clicks and rollovers
 * arrive as child object names, and keys are mapped to the same names, so both paths end in
 * OnInteractiveItem. m_CurrentState decides which inputs act, and starting a game, loading one or
 * opening options goes through a fade screen whose OnFadeOutStart notification picks the next
 * screen from that state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/GUI/MainMenuGUI")]
public class MainMenuGUI : GUIScreen
{
    enum MenuState { STATE_INTRO, STATE_LOADSAVEDATA, STATE_MENU, STATE_LOADGAME, STATE_NEWGAME, STATE_OPTIONS };
    /// <summary>
    /// Show sets this back to intro on every display, and GoToState uses the old value before it
    /// overwrites it.
    /// </summary>
    MenuState m_CurrentState = MenuState.STATE_INTRO;
   
    // Menu entries
    Transform[] m_EntriesSmallMenu = new Transform[3];
    /// <summary>
    /// Slots 0 to 3 are the profile slots; index 4 is the back entry, which is shown only while the
    /// slot menu is up.
    /// </summary>
    Transform[] m_EntriesBigMenu = new Transform[5];
    /// <summary>
    /// Points at one of the two arrays above; GoToState picks the array before it calls
    /// UpdateCurrentEntry, which indexes it.
    /// </summary>
    Transform[] m_CurrentMenuEntries = null;
    /// <summary>
    /// Index into m_CurrentMenuEntries of the entry under the navbar; the Up and Down keys wrap it
    /// within that array's length.
    /// </summary>
    int m_CurrentEntry = 0;

    // Navbar
    Animation m_NavBar = null;
    GameObject m_QuitButton;
	GameObject m_UnlockButton;

    // Anim
    GameObject m_PressStart;

    // Slots
    GameObject m_ProfilesSlots;
    GameObject m_InfosNewGame;
    GameObject m_InfosLoadGame;
    /// <summary>
    /// Fetched from the text manager in Show and written into empty slots by SetSlotsTexts.
    /// </summary>
    string m_NewGameText;
    string m_LevelText;
    /// <summary>
    /// Holds the chosen slot between CreateProfile and the popup callback OnEraseProfile, because
    /// that callback takes no argument.
    /// </summary>
    int m_Slot;
    /// <summary>
    /// True when at least one of the four profiles exists; it gates the Continue entry.
    /// </summary>
    bool m_LoadGameActivated;

    /// <summary>
    /// Caches every child by its hierarchy path, so renaming or moving a child in the scene breaks
    /// the lookup here. The transform names must also match the case labels in OnInteractiveItem,
    /// because keyboard validation passes the selected transform's name there.
    /// </summary>
    public override void Awake()
    {
        // Get sub entries
        m_EntriesSmallMenu[0] = transform.FindChild("Cont_Menu_Principal/Cont_Continuer");
        m_EntriesSmallMenu[1] = transform.FindChild("Cont_Menu_Principal/Cont_NouvellePartie");
        m_EntriesSmallMenu[2] = transform.FindChild("Cont_Menu_Principal/Cont_Options");

        m_EntriesBigMenu[0] = transform.FindChild("Cont_Menu_Principal/Cont_Slots/Slot_1");
        m_EntriesBigMenu[1] = transform.FindChild("Cont_Menu_Principal/Cont_Slots/Slot_2");
        m_EntriesBigMenu[2] = transform.FindChild("Cont_Menu_Principal/Cont_Slots/Slot_3");
        m_EntriesBigMenu[3] = transform.FindChild("Cont_Menu_Principal/Cont_Slots/Slot_4");
        m_EntriesBigMenu[4] = transform.FindChild("Cont_Menu_Principal/Cont_Retour");

        m_NavBar = transform.FindChild("Cont_Menu_Principal/NavBar").GetComponent<Animation>();

        // Retrieve SlotsView objects
        m_ProfilesSlots = transform.FindChild("Cont_Menu_Principal/Cont_Slots").gameObject;
        m_InfosNewGame = transform.FindChild("Cont_Menu_Principal/Cont_Slots/Cont_InfosNewGame").gameObject;
        m_InfosLoadGame = transform.FindChild("Cont_Menu_Principal/Cont_Slots/Cont_InfosLoadGame").gameObject;

        // Unlock / Quit
        m_QuitButton = transform.FindChild("Cont_Menu_Principal/Bt_Quitter").gameObject;
        m_UnlockButton = transform.FindChild("Cont_Menu_Principal/Bt_Unlock").gameObject;

        // Anim
        m_PressStart = transform.FindChild("Cont_txt/Cont_PressStart").gameObject;

        // The unlock button starts hidden; OnFullGamePurchased also hides it.
        m_UnlockButton.SetActive(false);
        m_QuitButton.SetActive(true);

		StopAllCoroutines ();

        base.Awake();
    }

    void Start()
    {

    }

    // reset, before using with the GUI manager
    public override void Reset()
    {
        base.Reset();
        // Each name registered here matches a handler method below (OnFadeOutStart, OnOptionsHided
        // and the three full-game handlers).
        NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnOptionsHided");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFullGamePurchased");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFullGameCanceled");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFullGameFailed");
    }

    /// <summary>
    /// True until the sign-in coroutine has moved the screen into the menu, or after ReloadProfile
    /// with replayAnim puts it back into the intro.
    /// </summary>
    public bool WaitingForUser(){
        return m_CurrentState == MenuState.STATE_INTRO;
	}
	
    /// <summary>
    /// Static and shared by every instance. It is true only from sign-in until the menu appears, so
    /// press and validate input cannot restart the load during that window. While the user is still
    /// being asked to sign in it stays false, and IsSomeoneSigningIn is what blocks a restart then.
    /// </summary>
    static bool loadingUserData=false;
    /// <summary>
    /// Signs the user in, loads save data and reveals the menu. It polls sign-in once a second and
    /// save data every 0.2 seconds, so it can take any number of frames. ReloadProfile starts it by
    /// name, which lets StopCoroutine cancel a run already in progress.
    /// </summary>
    IEnumerator coAsynchLoad() {
        loadingUserData = false;

        Debug.Log ("  [MainMenuGUI] : <coAsynchLoad> Wait for login...");

		if (!MPGameSession.Instance.IsUserSignedIn())
        {
			Debug.Log ("  [MainMenuGUI] : <coAsynchLoad> Looking / waiting for active users...");

            // Allow user login / join controller SOUND
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_SECURITYDOOR_OPEN, false);

            // Request the login
            MPGameSession.Instance.RequestSignIn();
			
            while(!MPGameSession.Instance.IsUserSignedIn()) {
				yield return new WaitForSeconds(1f);
			}
		}

        loadingUserData = true;

        Debug.Log ("[MPGameSession] _user_id : "+MPGameSession.Instance.UserId);

        SetTextInCont(m_PressStart, m_TextManager.GetMenusText("Txt_Chargement") + "...");

        Debug.Log ("  [MainMenuGUI] : <coAsynchLoad> Active User logged in...");
		
        // Load may return before s_SaveData is filled, so the loop below waits until it is not
        // null before any profile is read.
        StaticSave.Load();

        // Wait for save data synch
        if(StaticSave.s_SaveData == null){
			Debug.Log ("  [MainMenuGUI] : <coAsynchLoad> Savedata not ready... waiting before loading Slots");
			while(StaticSave.s_SaveData == null) {
				yield return new WaitForSeconds(0.2f);
			}
		}
		
		Debug.Log ("  [MainMenuGUI] : <coAsynchLoad> Loading Slots");
		
        // Update Continue button state
        CheckLoadGameActivation();

        // SetText for empty profiles
        SetSlotsTexts();
        
        // Send press start event
		Level22EventSender.SendPressStart();

		Debug.Log ("  [MainMenuGUI] : <coAsynchLoad> Jump to menu if needed");
        
        // Reveal Slot
        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_LEVEL_UNLOCKED, false);

        // The state is still intro here, so GoToState plays Title_part2 rather than Slot_Out.
        GoToState(MenuState.STATE_MENU);

        loadingUserData = false;

        yield return null;
    }

    // show the gui screen
    public override void Show()
    {
        // Resets the screen to its intro pose. The press prompt is hidden at the end and comes
        // back only when the title animation fires the PressStart event.
        base.Show();

        PS4ControllerColor.SetColor(255, 255, 255);

        m_NewGameText = m_TextManager.GetMenusText("NewGame");
        m_LevelText = m_TextManager.GetMenusText("Level");

        m_CurrentState = MenuState.STATE_INTRO;

        GetComponent<Animation>().Play("Title_part1");
        // Sample applies the first frame of Title_part1 at once, so the screen does not show its
        // last pose for a frame.
        GetComponent<Animation>().Sample();

        SetTextInCont(m_PressStart, m_TextManager.GetMenusText("Txt_ClicToStart"));

        // Check if running under PS4/XBox
        string[] joystickNames = Input.GetJoystickNames();
        if (joystickNames != null) {

            int i = 0;
            while (i < joystickNames.Length) {

                Debug.LogError ("joysticks[" + i + "] : " + joystickNames [i]);

                // XBox detection
                if (joystickNames[i++].ToLower().IndexOf("xbox") > -1){
                    // Update Press Start text
                    SetTextInCont(m_PressStart, m_TextManager.GetMenusText("Txt_PressStart"));
                }
            }
        }

        // A press is ignored while this object is inactive, because the Cont_PressStart case
        // checks activeInHierarchy.
        m_PressStart.SetActive(false);
    }

    // hide the gui screen
    public override void Hide()
    {
        base.Hide();
    }

    // Param "item" is the name of the object clicked
    public override void OnInteractiveItem(string item)
    {
        // m_IsActive is cleared while a popup, fade or other screen owns the input, and the
        // handlers for those screens set it back.
        if (m_IsActive == false)
            return;

        switch (item)
        {
            case "Cont_PressStart":
                if (m_CurrentState == MenuState.STATE_INTRO)
                {

                    Debug.Log ("OnInteractiveItem(" + item + ")");
                    // Starts the load only when the prompt is visible, no sign-in is in progress
                    // and no load is already between sign-in and menu.
                    if (m_PressStart.activeInHierarchy && !MPGameSession.Instance.IsSomeoneSigningIn() && !loadingUserData)
                    {
                        ReloadProfile();
                    }
                }
                break;
            case "Cont_Continuer":
                // Continue works only once CheckLoadGameActivation has found an existing profile.
                if (m_CurrentState == MenuState.STATE_MENU && m_LoadGameActivated)
                {
                    SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO, false);
                    GoToState(MenuState.STATE_LOADGAME);
				}
				break;

            case "Cont_NouvellePartie":
                if (m_CurrentState == MenuState.STATE_MENU)
                {
                    SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO, false);
                    GoToState(MenuState.STATE_NEWGAME);
                }
                break;

            // Unlike the cases above, this one has no state check, so it runs from whatever state
            // the screen is in.
            case "Cont_Options":
                {
                    SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO, false);
                    GoToState(MenuState.STATE_OPTIONS);
                }
                break;

            case "Cont_Retour":
                {
                    SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);
                    GoToState(MenuState.STATE_MENU);
                }
                break;

            // Each slot passes its zero-based index, and ClickOnSlot decides from the state
            // whether that means load or create.
            case "Slot_1":
                {
                    ClickOnSlot(0);
                }
                break;

            case "Slot_2":
                {
                    ClickOnSlot(1);
                }
                break;

            case "Slot_3":
                {
                    ClickOnSlot(2);
                }
                break;

            case "Slot_4":
                {
                    ClickOnSlot(3);
                }
                break;
        }
    }

    // Param "item" is the name of the object clicked
    public override void OnInteractiveItemRollOver(string item)
    {
        if (m_IsActive == false)
            return;

        // Prevent selecting anything when we are not ready yet
        if (m_CurrentState == MenuState.STATE_INTRO)
            return;


        base.OnInteractiveItemRollOver(item);
        
        // The small-menu and big-menu names both map to the range 0 to 4, which is valid only for
        // whichever array is current. An unknown name leaves the entry unchanged, so no sound is
        // played.
        int nexEntry = m_CurrentEntry;
        switch (item)
        {
            // Big menu      
            case "Slot_1":
                nexEntry = 0;
                break;
            case "Slot_2":
                nexEntry = 1;
                break;
            case "Slot_3":
                nexEntry = 2;
                break;
            case "Slot_4":
                nexEntry = 3;
                break;
            case "Cont_Retour":
                nexEntry = 4;
                break;

            // Small menu
            case "Cont_Continuer":
                nexEntry = 0;
                break;
            case "Cont_NouvellePartie":
                nexEntry = 1;
                break;
            case "Cont_Options":
                nexEntry = 2;
                break;
        }
        if (nexEntry != m_CurrentEntry)
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE, false);
            UpdateCurrentEntry(nexEntry);
        }
    }

    // input key
    public override bool OnInputKey()
    {       
        if (m_IsActive == false)
            return false;

        // Returning true marks the input as consumed; false lets it fall through.
        if (m_CurrentState == MenuState.STATE_INTRO)
        {
            // Action on escape (back)
            if (MPInputManager.IsStarting("Cancel"))
            {
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);

                m_IsActive = false;

                Hashtable htPopUp = new Hashtable();
                htPopUp.Add("caller", gameObject);
                htPopUp.Add("bodyText", m_TextManager.GetMenusText("QuitGame"));
                htPopUp.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
                htPopUp.Add("choice2Text", m_TextManager.GetMenusText("No"));
                htPopUp.Add("choice1CB", "OnQuitGame");
                htPopUp.Add("choice2CB", "OnCancelEraseProfile");
                htPopUp.Add("backCB", "OnCancelEraseProfile");

                NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", htPopUp);


                return true;
            }

            // Action on validate
            else if (MPInputManager.IsUsed("Validate", 1) || MPInputManager.IsUsed("Start", 1))
            {
                // When someone has already signing in, this takes priority
                if (MPGameSession.Instance.IsSomeoneSigningIn() == false && loadingUserData == false && MPGameSession.Instance.HasNewUserEngaged()){
                    ReloadProfile();
				}
			}
        }
        else
        {
            // Cancel in the menu opens the same quit popup as in the intro. The popup's No and
            // back callbacks name OnCancelEraseProfile, which only sets m_IsActive back to true.
            if (m_CurrentState == MenuState.STATE_MENU)
            {
                // Action on escape (back)
                if (MPInputManager.IsStarting("Cancel"))
                {
                    SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);

                    m_IsActive = false;

                    Hashtable htPopUp = new Hashtable();
                    htPopUp.Add("caller", gameObject);
                    htPopUp.Add("bodyText", m_TextManager.GetMenusText("QuitGame"));
                    htPopUp.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
                    htPopUp.Add("choice2Text", m_TextManager.GetMenusText("No"));
                    htPopUp.Add("choice1CB", "OnQuitGame");
                    htPopUp.Add("choice2CB", "OnCancelEraseProfile");
                    htPopUp.Add("backCB", "OnCancelEraseProfile");

                    NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", htPopUp);


                    return true;
                }
            }
            else if (m_CurrentState == MenuState.STATE_NEWGAME || m_CurrentState == MenuState.STATE_LOADGAME)
            {
                // Action on escape (back)
                if (MPInputManager.IsStarting("Cancel"))
                {
                    // Cancel in the slot menus goes through the same path as clicking the back
                    // entry.
                    OnInteractiveItem("Cont_Retour");

                    return true;
                }
            }

            // Action on validate
            if (MPInputManager.IsStarting("Validate"))
            {
                // Validation sends the selected entry's name through the click handler, so
                // keyboard and mouse share one code path.
                OnInteractiveItem(m_CurrentMenuEntries[m_CurrentEntry].name);

                return true;
            }

            // Navigation
            int nextEntry = m_CurrentEntry;
            // Navigation wraps at both ends. On the three-entry menu, Up from 0 gives 2; on the
            // five-entry slot menu, Down from 4 gives 0.
            if (MPInputManager.IsStarting("Up"))
            {
                nextEntry--;
                if (nextEntry < 0)
                    nextEntry = m_CurrentMenuEntries.Length - 1;
            }
            else if (MPInputManager.IsStarting("Down"))
            {
                nextEntry++;
                if (nextEntry > m_CurrentMenuEntries.Length - 1)
                    nextEntry = 0;
            }

            // Start button
            if (MPInputManager.IsStarting("Start")){
                // Start outside the intro opens the quit popup through OnButton. It does not
                // return, so a navigation key in the same frame is still processed below.
                OnButton("Bt_Quitter");
            }


            if (nextEntry != m_CurrentEntry)
            {
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE, false);

                UpdateCurrentEntry(nextEntry);

                return true;
            }
        }
        return false;
    }

    // Param "item" is the name of the object clicked
    public override void OnButton(string item)
    {
        if (m_IsActive == false)
            return;

        // Each value under the "CB" keys is the name of a method on this class, and the popup
        // receives this object as "caller". m_IsActive is cleared first so that the menu ignores
        // input until one of those methods restores it.
        Hashtable htPopUp = new Hashtable();

        switch (item)
        {
            case "Bt_Quitter":

                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);

                m_IsActive = false;

                htPopUp.Add("caller", gameObject);
                htPopUp.Add("bodyText", m_TextManager.GetMenusText("QuitGame"));
                htPopUp.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
                htPopUp.Add("choice2Text", m_TextManager.GetMenusText("No"));
                htPopUp.Add("choice1CB", "OnQuitGame");
                htPopUp.Add("choice2CB", "OnCancelEraseProfile");
                htPopUp.Add("backCB", "OnCancelEraseProfile");

                NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", htPopUp);
                break;

            case "Bouton":
                break;         

        }
    }

    /// <summary>
    /// Called by events placed in the title animations; "PressStart" is the one that enables the
    /// press prompt.
    /// </summary>
    public override void OnAnimationEvent(string eventName)
    {
        switch (eventName)
        {
			case "Play22Sound":
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_22, false);
				break;

			case "PlayLetterSound":
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_TITLE_LETTERS, false);
                break;

            case "PlayGarySound":
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_TITLE_MISADVENTURES, false);
                break;

            case "PressStart":
                m_PressStart.SetActive(true);
                break;

        }
    }

    // update display
    void UpdateCurrentEntry(int entry)
    {
        m_CurrentEntry = entry;
        m_NavBar.transform.parent = m_CurrentMenuEntries[m_CurrentEntry];
        m_NavBar.transform.localPosition = Vector3.forward * 0.5f;
        m_NavBar.Play("Navbar1");
    }


    /***** Profile Management *****/

    // When Reload a profile
    // Case it means that profile has changed
    // replayAnim = true when we return from ending to replay intro 't'
    public void ReloadProfile(bool replayAnim = false)
    {
        StaticSave.ClearUserData();

        if (replayAnim)
        {
            m_CurrentState = MenuState.STATE_INTRO;
            GetComponent<Animation>().Play("Title_part1");
            GetComponent<Animation>().Sample();
        }

		StopCoroutine("coAsynchLoad");
		StartCoroutine("coAsynchLoad");

		m_IsActive = true;
    }

    // Change the gui state
    void GoToState(MenuState newState)
    {
        switch (newState)
        {
            case MenuState.STATE_INTRO:
                break;

            case MenuState.STATE_LOADSAVEDATA:
                Debug.Log("  [MainMenuGUI] : Wait for SaveData Synch");
                SetTextInCont(m_PressStart, m_TextManager.GetMenusText("Txt_Chargement"));
                break;
            

            case MenuState.STATE_MENU:
                // Coming from the intro, the title animation carries on and the slot container is
                // hidden outright. From the slot menus, the container plays its exit animation
                // instead.
                if (m_CurrentState == MenuState.STATE_INTRO)
                {
                    GetComponent<Animation>().Play("Title_part2");
                    m_ProfilesSlots.SetActive(false);
                }
                else
                {
                    m_ProfilesSlots.GetComponent<Animation>().Play("Slot_Out");
                }
                
                m_CurrentMenuEntries = m_EntriesSmallMenu;
                UpdateCurrentEntry(0);

                m_InfosNewGame.SetActive(false);
                m_InfosLoadGame.SetActive(false);

                m_EntriesBigMenu[4].gameObject.SetActive(false);

                for (int i = 0; i < 3; ++i)
                    m_EntriesSmallMenu[i].gameObject.SetActive(true);
                
                break;

            // New game shows every slot unmasked, because any slot can be written, including one
            // that already holds a profile.
            case MenuState.STATE_NEWGAME:

                m_ProfilesSlots.SetActive(true);
                m_ProfilesSlots.GetComponent<Animation>().Play("Slot_In");

                m_CurrentMenuEntries = m_EntriesBigMenu;
                UpdateCurrentEntry(0);

                m_InfosNewGame.SetActive(true);

                m_EntriesBigMenu[4].gameObject.SetActive(true);

                UpdateSlotsMask(false);

                for (int i = 0; i < 3; ++i)
                    m_EntriesSmallMenu[i].gameObject.SetActive(false);

                break;

            case MenuState.STATE_LOADGAME:

                m_ProfilesSlots.SetActive(true);
                m_ProfilesSlots.GetComponent<Animation>().Play("Slot_In");

                m_CurrentMenuEntries = m_EntriesBigMenu;
                UpdateCurrentEntry(0);

                m_InfosLoadGame.SetActive(true);

                m_EntriesBigMenu[4].gameObject.SetActive(true);

                // Load game puts a lock bar over each slot that has no profile; LoadProfile also
                // refuses such slots.
                UpdateSlotsMask(true);

                for (int i = 0; i < 3; ++i)
                    m_EntriesSmallMenu[i].gameObject.SetActive(false);
                
                break;

            case MenuState.STATE_OPTIONS:

                // Opening options starts a fade. When it finishes, OnFadeOutStart sees
                // STATE_OPTIONS and shows the options screen, and OnOptionsHided later returns the
                // state to the menu.
                m_IsActive = false;
                m_Fading = true;
                Hashtable htOptions = new Hashtable();
                htOptions.Add("screenID", GUIManager.GUIType.FadeGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", htOptions);
                break;
               
        }

        m_CurrentState = newState;
    }


    // Look if we must activate "Continue" option
    void CheckLoadGameActivation()
    {
        // ORs IsCreated over profiles 0 to 3, so one existing profile is enough; for example, only
        // profile 2 existing still gives true.
        m_LoadGameActivated = false;
        for (int i = 0; i < 4; i++)
            m_LoadGameActivated = m_LoadGameActivated || StaticSave.s_SaveData.GetProfile(i).IsCreated();

        // The Continue entry has two text variants, and exactly one of them is shown, matching the
        // flag.
        GameObject gameLoadOn = m_EntriesSmallMenu[0].Find("Txt_LoadGame_On").gameObject;
        GameObject gameLoadOff = m_EntriesSmallMenu[0].Find("Txt_LoadGame_Off").gameObject;
        if (m_LoadGameActivated)
        {
            gameLoadOn.SetActive(true);
            gameLoadOff.SetActive(false);
        }
        else
        {
            gameLoadOn.SetActive(false);
            gameLoadOff.SetActive(true);
        }
    }

    // Set texts
    void SetSlotsTexts()
    {
        // Writes each slot's label. Empty slots show the new-game text and hide the percentage.
        // Used slots show the level padded to two digits and the percentage, so level 7 gives "07"
        // and 5 percent gives "05%", while 100 still prints "100%".
        for (int i = 0; i < 4; ++i)
        {
            bool isCreated = StaticSave.s_SaveData.GetProfile(i).IsCreated();

            // Texts
            GameObject level = m_EntriesBigMenu[i].Find("Cont_txt/Level").gameObject;
            GameObject total = m_EntriesBigMenu[i].Find("Cont_txt/Total").gameObject;

            if (!isCreated)
            {
				Debug.Log ("  [MainMenuGUI] : m_NewGameText for slot profile " + i);
                SetTextInCont(level, m_NewGameText);
                ShowTextInCont(total, false);
            }
            else
            {
				Debug.Log ("  [MainMenuGUI] : Data for slot profile " + i);
                int levelReached = StaticSave.s_SaveData.GetProfile(i).GetLevelReached();
                int finished = StaticSave.s_SaveData.GetProfile(i).GetPercentageFinished();

                SetTextInCont(level, m_LevelText + " " + levelReached.ToString("00"));
                ShowTextInCont(total, true);
                SetTextInCont(total, finished.ToString("00") + "%");
            }
        }
    }

    // Set the text of every text mesh in a container
    void SetTextInCont(GameObject cont, string text)
    {
        // Passing true includes inactive children, so text under hidden objects is updated as
        // well; Commit applies the new text to each mesh.
        tk2dTextMesh[] textMeshes = cont.GetComponentsInChildren<tk2dTextMesh>(true);
        for (int i = 0; i < textMeshes.Length; ++i)
        {
            textMeshes[i].text = text;
            textMeshes[i].Commit();
        }
    }

    // Show or hide every text mesh in a container
    void ShowTextInCont(GameObject cont, bool show)
    {
        tk2dTextMesh[] textMeshes = cont.GetComponentsInChildren<tk2dTextMesh>(true);
        for (int i = 0; i < textMeshes.Length; ++i)
        {
            // Only the renderers are toggled, so the objects stay active and their text can still
            // be set.
            textMeshes[i].GetComponent<Renderer>().enabled = show;
        }
    }

    // Mask when needed
    void UpdateSlotsMask(bool show)
    {
        // With show false, all four lock bars are hidden. With show true, each slot gets a bar
        // exactly when its profile does not exist.
        for (int i = 0; i < 4; ++i)
        {
            GameObject lockBar = m_EntriesBigMenu[i].Find("LockBar").gameObject;

            if (!show)
                lockBar.SetActive(false);
            else
            {
                bool isCreated = StaticSave.s_SaveData.GetProfile(i).IsCreated();

                // Mask
                if (!isCreated)
                    lockBar.SetActive(true);
                else
                    lockBar.SetActive(false);
            }
        }
    }

    // Manage click
    void ClickOnSlot(int slot)
    {
        // Load game
        if (m_CurrentState == MenuState.STATE_LOADGAME)
            LoadProfile(slot);

        // New game
        else if (m_CurrentState == MenuState.STATE_NEWGAME)
            CreateProfile(slot);
    }

    // Load a selected profile
    void LoadProfile(int slot)
    {
        // An existing profile is selected, its secret and toy findings set the session's dialog
        // flags, and a fade starts. OnFadeOutStart then opens level selection. An empty slot only
        // plays the error sound and keeps the menu active.
        bool isCreated = StaticSave.s_SaveData.GetProfile(slot).IsCreated();
        if (isCreated)
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO, false);

            m_IsActive = false;
            StaticSave.SetCurrentProfile(slot);

            GameSession.m_BankDialogTriggered           = StaticSave.GetCurrentProfile().HasFoundASecret();
            GameSession.m_BankOpenedDialogTriggered     = StaticSave.GetCurrentProfile().HasFoundASecret();
            GameSession.m_ToyDialogTriggered            = StaticSave.GetCurrentProfile().HasFoundAToy();

            m_Fading = true;
            Hashtable ht = new Hashtable();
            ht.Add("screenID", GUIManager.GUIType.FadeGUI);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", ht);
        }
        else
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR, false);
        }
    }

    // Create a new profile
    void CreateProfile(int slot)
    {
        // An occupied slot asks for confirmation before it is overwritten. An empty slot goes
        // straight to OnEraseProfile, which writes the new profile.
        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO, false);

        bool isCreated = StaticSave.s_SaveData.GetProfile(slot).IsCreated();
        m_Slot = slot;
        if (isCreated)
        {
            m_IsActive = false;
            Hashtable htPopUp = new Hashtable();
            htPopUp.Add("caller", gameObject);
            htPopUp.Add("bodyText", m_TextManager.GetMenusText("EraseProfile"));
            htPopUp.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
            htPopUp.Add("choice2Text", m_TextManager.GetMenusText("No"));
            htPopUp.Add("choice1CB", "OnEraseProfile");
            htPopUp.Add("choice2CB", "OnCancelEraseProfile");
            htPopUp.Add("backCB", "OnCancelEraseProfile");

            NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", htPopUp);
        }
        else
        {
            OnEraseProfile();
        }
    }

    // Called when popup to create new game is validated
    void OnEraseProfile()
    {
        // Creates the profile in m_Slot, saves, and makes it current. It then clears the session's
        // dialog flags for the new game and starts a fade, after which OnFadeOutStart shows the
        // intro screen.
        StaticSave.s_SaveData.CreateProfile(m_Slot);
        StaticSave.Save();
        StaticSave.SetCurrentProfile(m_Slot);

        GameSession.m_BankDialogTriggered = false;
        GameSession.m_BankOpenedDialogTriggered = false;
        GameSession.m_ToyDialogTriggered = false;

        m_Fading = true;
        Hashtable ht = new Hashtable();
        ht.Add("screenID", GUIManager.GUIType.FadeGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", ht);
    }

    // Called when popup to create new game is cancelled
    void OnCancelEraseProfile()
    {
        // Used as the No and back callback for the erase popup and for every quit popup, so it
        // only gives input back to the menu.
        m_IsActive = true;
    }

    void OnCloseError()
    {
        m_IsActive = true;
    }

    void OnQuitGame()
    {
        Application.Quit();
    }

    /***** Notifications *****/
	
	void OnFullGamePurchased()
	{
		// Hides the unlock button after a purchase and, like the canceled and failed handlers,
		// gives input back to the menu.
		m_UnlockButton.SetActive (false);
		m_IsActive = true;
	}
	
	void OnFullGameCanceled()
	{
		m_IsActive = true;
	}
	
	void OnFullGameFailed()
	{
		m_IsActive = true;
	}

    void OnFadeOutStart()
    {
        // m_Fading is set only by fades this menu started, so fade notifications from elsewhere
        // are ignored.
        if (!m_Fading) return;

        if (m_CurrentState == MenuState.STATE_NEWGAME)
        {
            Hashtable htLevel = new Hashtable();
            htLevel.Add("screenID", GUIManager.GUIType.IntroGUI);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", htLevel);
            Hide();
        }
        else if (m_CurrentState == MenuState.STATE_LOADGAME)
        {
            m_Fading = false;

            // find the world selected
            int worldSelected = 0;
            int currentLevelInWorld = 0;
            if (m_CurrentState == MenuState.STATE_LOADGAME)
            {
                // Select the last unlocked level
                int levelToLaunch = StaticSave.GetCurrentProfile().GetLevelReached();
                if (levelToLaunch == Profile.LEVEL_COUNT)
                    levelToLaunch--;

                worldSelected = levelToLaunch / Profile.LEVELS_PER_WORLD;
                currentLevelInWorld = levelToLaunch % Profile.LEVELS_PER_WORLD;
            }

            Hashtable htLevelSetup = new Hashtable();
            htLevelSetup.Add("world", worldSelected);
            htLevelSetup.Add("level", currentLevelInWorld);
            htLevelSetup.Add("isInMenuScene", true);
            htLevelSetup.Add("progressAnim", false);
            // The same table is posted twice: first with the level parameters, then with screenID
            // added to open the level selection screen, so that screen receives the parameters as
            // well.
            NotificationCenter.DefaultCenter.PostNotification(this, "OnSetLevelSelectionParameters", htLevelSetup);

            // display the next screen
            htLevelSetup.Add("screenID", GUIManager.GUIType.LevelSelectionGUI);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", htLevelSetup);

            Hide();
        }
        else if (m_CurrentState == MenuState.STATE_OPTIONS)
        {
            m_Fading = false;
            Hashtable htOptions = new Hashtable();
            htOptions.Add("screenID", GUIManager.GUIType.OptionsGUI);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", htOptions);
        }
    }


    // Options has been hided
    void OnOptionsHided()
    {
        // Assigns the state directly instead of calling GoToState. The small menu, navbar and
        // entry visibility set before options stay as they were.
        if (m_CurrentState == MenuState.STATE_OPTIONS)
        {
            m_IsActive = true;

            m_CurrentState = MenuState.STATE_MENU;
        }
    }

}
