/*
 * In-game pause menu with seven entries, a NavBar highlight that follows the current entry, and a
 * way back to the game. Entries are chosen by pointer or by Up/Down and Validate. Retry, Toys,
 * Secrets, Items and Options set m_Fading, turn off input and ask for the fade screen, and
 * OnFadeOutStart then performs the action stored in m_CurrentEntry. Level select and main menu
 * first open a yes/no pop-up, whose callbacks either start the same fade or turn input back on.
 * Sub-screens report back through the *Hided notifications, which turn the menu back on only when
 * the current entry matches the screen that closed.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/PauseGUI")]
public class PauseGUI : GUIScreen
{
	#region Private variables
	
	// Buttons transforms
	private Transform[] m_Entries = new Transform[7];
	/// <summary>
	/// Index into m_Entries (0–6); it also tells OnFadeOutStart and the *Hided handlers which
	/// action is pending, so it must not change between a selection and its fade.
	/// </summary>
	private int m_CurrentEntry = 0;
	
	// NavBar animation
	private Animation m_NavBar;
	
	#endregion
	
	#region Public methods
	
	// Use this for initialization
	public override void Awake()
	{
		// Retrieve the menu entries
		m_Entries[0] = transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Up/Cont_Retry");
		// These array positions must match the indices hard-coded in OnInteractiveItem,
		// OnInteractiveItemRollOver, OnFadeOutStart and the *Hided handlers.
		m_Entries[1] = transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Up/Cont_Stage");
		m_Entries[2] = transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Up/Cont_Menu");
		m_Entries[3] = transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Down/Cont_Toys");
		m_Entries[4] = transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Down/Cont_Secrets");
		m_Entries[5] = transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Down/Cont_Items");
		m_Entries[6] = transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Down/Cont_Options");
		// Retrieve the navBar
		m_NavBar = transform.FindChild("Cont_Menu/Cont_Txt/NavBar").GetComponent<Animation>();

		// Disable the back button touch zone
		transform.FindChild("Cont_Menu/Cont_Back").gameObject.SetActive(false);
		
		// The base Awake runs after the lookups above.
		base.Awake();
	}
	
	public override void Show()
	{
		base.Show();
		
		m_CurrentEntry = 0;
		// Parents the NavBar under the entry with a local offset of 0.5 on z, so it moves with
		// that entry.
		m_NavBar.transform.parent = m_Entries[m_CurrentEntry];
		m_NavBar.transform.localPosition = Vector3.forward * 0.5f;
	}
	
	public override void Reset()
	{
		base.Reset();
		
		// Subscribes to the fade and to each sub-screen's close notification on every Reset.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnOptionsHided");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnToysHided");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnItemsHided");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnSecretsHided");
	}
	
	public override void Hide()
	{
		base.Hide();
		
		// Selection goes back to Retry when the menu hides.
		m_CurrentEntry = 0;
	}
	
	public override void OnInteractiveItem(string item)
	{
		// One table per call; an unknown item posts nothing but still plays the validate sound
		// below.
		Hashtable notificationData = new Hashtable();
		switch (item)
		{
		case "Cont_Retry":
			m_CurrentEntry = 0;
			m_Fading = true;
			m_IsActive = false;
			notificationData.Add("screenID", GUIManager.GUIType.FadeGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
			break;
		case "Cont_Stage":
			m_CurrentEntry = 1;
			m_IsActive = false;
			// The pop-up gets this gameObject and callback method names: choice 1 starts the fade,
			// while choice 2 and back only restore input; entry 1 stays stored so the fade takes
			// the level-select branch.
			notificationData.Add("caller", gameObject);
			notificationData.Add("bodyText", m_TextManager.GetMenusText("BackToLevelSelect"));
			notificationData.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
			notificationData.Add("choice2Text", m_TextManager.GetMenusText("No"));
			notificationData.Add("choice1CB", "OnGoBackToLevelSelect");
			notificationData.Add("choice2CB", "OnStayInThisMenu");
			notificationData.Add("backCB", "OnStayInThisMenu");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", notificationData);
			break;
		case "Cont_Menu":
			m_CurrentEntry = 2;
			m_IsActive = false;
			notificationData.Add("caller", gameObject);
			notificationData.Add("bodyText", m_TextManager.GetMenusText("BackToMainMenu"));
			notificationData.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
			notificationData.Add("choice2Text", m_TextManager.GetMenusText("No"));
			notificationData.Add("choice1CB", "OnGoBackToMainMenu");
			notificationData.Add("choice2CB", "OnStayInThisMenu");
			notificationData.Add("backCB", "OnStayInThisMenu");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", notificationData);
			break;
		case "Cont_Toys":
			m_CurrentEntry = 3;
			m_Fading = true;
			m_IsActive = false;
			notificationData.Add("screenID", GUIManager.GUIType.FadeGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
			break;
		case "Cont_Secrets":
			m_CurrentEntry = 4;
			m_Fading = true;
			m_IsActive = false;
			notificationData.Add("screenID", GUIManager.GUIType.FadeGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
			break;
		case "Cont_Items":
			m_CurrentEntry = 5;
			m_Fading = true;
			m_IsActive = false;
			notificationData.Add("screenID", GUIManager.GUIType.FadeGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
			break;
		case "Cont_Options":
			m_CurrentEntry = 6;
			m_Fading = true;
			m_IsActive = false;
			notificationData.Add("screenID", GUIManager.GUIType.FadeGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
			break;
		}
		
		// Play validate sound
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO, false);
	}
	
	public override void OnInteractiveItemRollOver(string item)
	{
		// The NavBar moves, animates and plays a sound only when the hovered entry differs from
		// the current one, so hovering the same entry again is silent.
		base.OnInteractiveItemRollOver(item);
		
		int nextEntry = m_CurrentEntry;
		switch (item)
		{
		case "Cont_Retry":
			nextEntry = 0;
			break;
		case "Cont_Stage":
			nextEntry = 1;
			break;
		case "Cont_Menu":
			nextEntry = 2;
			break;
		case "Cont_Toys":
			nextEntry = 3;
			break;
		case "Cont_Secrets":
			nextEntry = 4;
			break;
		case "Cont_Items":
			nextEntry = 5;
			break;
		case "Cont_Options":
			nextEntry = 6;
			break;
		}
		
		if (nextEntry != m_CurrentEntry)
		{
			m_CurrentEntry = nextEntry;
			m_NavBar.transform.parent = m_Entries[m_CurrentEntry];
			m_NavBar.transform.localPosition = Vector3.forward * 0.5f;
			m_NavBar.Play("Navbar");
			
			// Play roll-over sound
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE, false);
		}
	}
	
	public override void OnButton(string item)
	{
		Hashtable notificationData = new Hashtable();
		switch (item)
		{
		case "Cont_Back":
			notificationData.Add("screenID", GUIManager.GUIType.PauseGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", notificationData);
			// Hides the pause screen first, then resumes the game.
			NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);
			break;
		}
	}
	
	public override bool OnInputKey()
	{
		// Input is ignored while a pop-up, fade or sub-screen is pending.
		if (!m_IsActive) return false;
		
		if (MPInputManager.IsStarting("Validate", 1))
		{
			// Entry transform names match the case labels, so the keyboard and the pointer share
			// one path.
			OnInteractiveItem(m_Entries[m_CurrentEntry].name);
			// Consumed, so the popup it may open does not take the same key as its answer.
			return true;
		}
		// Return to game
		else if (MPInputManager.IsStarting("Cancel", 1) ||
			MPInputManager.IsStarting("Start", 1))
		{
			OnButton("Cont_Back");
			return true;
		}

		int previousEntry = m_CurrentEntry;
		if (MPInputManager.IsStarting("Up", 1))
		{
			// Up from 0 wraps to 6, and Down from 6 wraps to 0 through modulo 7.
			m_CurrentEntry--;
			if (m_CurrentEntry < 0)
			{
				m_CurrentEntry = m_Entries.Length - 1;
			}
		}
		else if (MPInputManager.IsStarting("Down", 1))
		{
			m_CurrentEntry = (m_CurrentEntry + 1) % m_Entries.Length;
		}
			
		if (m_CurrentEntry != previousEntry)
		{
			m_NavBar.transform.parent = m_Entries[m_CurrentEntry];
			m_NavBar.transform.localPosition = Vector3.forward * 0.5f;
			m_NavBar.Play("Navbar");
			
			// Play roll-over sound
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE, false);
			return true;
		}
		// Returns false when no key changed anything, so the input is not consumed.
		return false;
	}
	
	/// <summary>
	/// Animation events are ignored on this screen.
	/// </summary>
	public override void OnAnimationEvent(string eventName)
	{
		
	}
	
	#endregion
	
	#region Private methods
	
	private void OnFadeOutStart()
	{
		// Verify that a fading is planned
		if (!m_Fading) return;
		
		// Reset the fading flag
		m_Fading = false;
		Hashtable notificationData;
		switch (m_CurrentEntry)
		{
		case 0:
			// Retry resumes the game, hides the pause screen, then asks for the level to restart.
			NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
			notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.PauseGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", notificationData);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRetryLevel");
			break;
		case 1:
			Debug.Log("PauseGui OnSetLevelSelectionParameters");
			
			NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
			notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.PauseGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", notificationData);
			
			GameManager gameManager = (GameManager)FindObjectOfType(typeof(GameManager));
			// Passes one less than GameManager reports, so world 2, level 3 is sent as 1 and 2.
			notificationData.Add("world", gameManager.GetCurrentWorld()-1);
			notificationData.Add("level", gameManager.GetCurrentLevel()-1);
			notificationData.Add("isInMenuScene", false);
			notificationData.Add("progressAnim", false);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnSetLevelSelectionParameters", notificationData);
			
			// Keys pile up in the same table, so OnSetMenuState and OnLoadScene also receive the
			// earlier keys, and MenuScheduler reads only "state". The stored state is replayed
			// when "Menus" loads.
			notificationData.Add("state", MenuScheduler.MenuState.LevelSelection);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", notificationData);
			
			notificationData.Add("scene", "Menus");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", notificationData);
			break;
		case 2:
			NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
			notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.PauseGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", notificationData);
			
			// MenuScheduler stores MainMenu and shows it after "Menus" finishes loading.
			notificationData.Add("state", MenuScheduler.MenuState.MainMenu);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", notificationData);
			
			notificationData.Add("scene", "Menus");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", notificationData);
			break;
		// Sub-screens are shown directly, and the pause menu stays inactive until the matching
		// *Hided notification arrives.
		case 3:
			notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.ToyGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
			break;
		case 4:
			notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.SecretsGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
			break;
		case 5:
			notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.ItemsGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
			break;
		case 6:
			notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.OptionsGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
			break;
		}
	}
	
	void OnGoBackToMainMenu()
	{
		// m_CurrentEntry is already 2 from when the pop-up opened, so the fade ends in the
		// main-menu branch; input stays off.
		m_Fading = true;
		Hashtable notificationData = new Hashtable();
		notificationData.Add("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
	}
	
	void OnGoBackToLevelSelect()
	{
		// m_CurrentEntry is already 1, so the fade ends in the level-select branch.
		m_Fading = true;
		Hashtable notificationData = new Hashtable();
		notificationData.Add("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
	}
	
	void OnStayInThisMenu()
	{
		// The pop-up was declined, so input comes back with the NavBar still on the same entry.
		m_IsActive = true;
	}
	
	void OnOptionsHided()
	{
		// Checking the entry means the menu takes input back only after the options screen it
		// opened has closed.
		if (m_CurrentEntry == 6)
		{
			m_IsActive = true;
		}
	}
	
	void OnToysHided()
	{
		if (m_CurrentEntry == 3)
		{
			m_IsActive = true;
		}
	}
	
	void OnItemsHided()
	{
		if (m_CurrentEntry == 5)
		{
			m_IsActive = true;
		}
	}
	
	void OnSecretsHided()
	{
		if (m_CurrentEntry == 4)
		{
			m_IsActive = true;
		}
	}
	
	#endregion
}
