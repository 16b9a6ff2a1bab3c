/*
 * Persists across scenes and reacts to user log-out and user change events: on the visible title
 * menu it resets options or keeps waiting, elsewhere it disengages the user, clears user data and
 * sends the menus back to the main menu.
 */
using UnityEngine;
using System.Collections;

public class Level22UserManager : MonoBehaviour
{
	public GameObject MainMenu;
	
	// Use this for initialization
	void Start ()
	{
		DontDestroyOnLoad(gameObject);
		
		UnityEngine.Debug.Log("[Level22UserManager] Start");
		MPAppEvents.OnUserLoggedOut += LoggedOut;
		MPAppEvents.OnUserChanged += ChangeUser;
		
		if(MainMenu == null)
		{
			// If no menu was assigned, it is looked up by name; the handlers below read it without
			// a null check.
			MainMenu = GameObject.Find("Cont_TitleScreen");
		}
	}
	
	public void ChangeUser()
	{
		UnityEngine.Debug.Log("[Level22UserManager] ChangeUser");
		

		if (MainMenu.activeInHierarchy)
		{
			OptionsGUI optionsGUI = FindObjectOfType<OptionsGUI>();
			if (optionsGUI) { optionsGUI.Reset(); }

			UnityEngine.Debug.Log("Update & reload");
			MainMenu.GetComponent<MainMenuGUI>().ReloadProfile(true);
		}
		else
		{
			BackToMenu();
		}
	}
	
	public void LoggedOut()
	{
		UnityEngine.Debug.Log("[Level22UserManager] LoggedOut");
		
		// While the title menu is waiting for a user, only the saved user data is cleared, so the
		// menu keeps waiting instead of being reset.
		if (MainMenu.activeInHierarchy && 
		    MainMenu.GetComponent<MainMenuGUI>().WaitingForUser()) 
		{
			StaticSave.ClearUserData();
			UnityEngine.Debug.Log("Continue to wait for engagement...");
		}
		else
		{
			BackToMenu();
		}
	}
	
	public void BackToMenu()
	{
		UnityEngine.Debug.Log("[Level22UserManager] BackToMenu");
		MPGameSession.Instance.DesengageUser();
		StaticSave.ClearUserData();
		
		// If in menu. Get back to home
		if(GameObject.Find("GUI"))
		{
			Hashtable htable = new Hashtable();
			htable.Add("state", MenuScheduler.MenuState.MainMenu);
			NotificationCenter.DefaultCenter.PostNotification (this, "OnSetMenuState", htable);
			// The same table is reused, so the scene notification carries both the menu state and
			// the scene name.
			htable.Add("scene", "Menus");	
			NotificationCenter.DefaultCenter.PostNotification (this, "OnLoadScene", htable);
		}
	}
}
