/*
 * Keeps one menu state alive across scene loads and turns it into screen-display notifications.
 * Awake keeps the object from being destroyed on load, and Start and each later scene load run
 * OnLevelWasLoaded. That method subscribes to the two state notifications and, outside the
 * level-loading and world scenes, either starts the splash timer or replays the stored state.
 * Update counts the splash time, then asks for a fade and a load of "Menus" with the state set to
 * MainMenu. OnSetMenuState only records a state for the next load, while OnChangeMenuState
 * switches screens at once.
 */
using UnityEngine;
using System.Collections;

public class MenuScheduler : MonoBehaviour
{
	public enum MenuState
	{
		SplashScreen,
		MainMenu,
		LevelSelection,
		ToysScreen,
		SecretsScreen,
		Credits,
        UnlockScreen,
		None
	}
	
	/// <summary>
	/// Starts as SplashScreen, the first enum member, so the first qualifying scene load starts the
	/// splash timer instead of showing a screen.
	/// </summary>
	private MenuState	m_State;
	
	public float		m_SplashTime = 4.0f;
	/// <summary>
	/// A negative value means the timer is idle, and Update counts only while the value is zero or
	/// more.
	/// </summary>
	private float		m_SplashTimer = -1.0f;
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	// Use this for initialization
	void Start()
	{
		// The argument is not read, so 0 only lets the first scene go through the same path as
		// later loads.
		OnLevelWasLoaded(0);
	}
	
	// Update is called once per frame
	void Update()
	{
		if (m_SplashTimer >= 0.0f)
		{
			m_SplashTimer += Time.deltaTime;
			
			if (m_SplashTimer >= m_SplashTime)
			{
				// Reset to -1 before posting so the transition fires once and not on every later
				// frame.
				m_SplashTimer = -1.0f;
				
				Hashtable notificationData = new Hashtable();
				notificationData.Add("screenID", GUIManager.GUIType.FadeGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
				
				// Set before the load so the following OnLevelWasLoaded for "Menus" replays
				// MainMenu through ChangeState.
				m_State = MenuState.MainMenu;
		
				// The same table is reused, so OnLoadScene receives both "screenID" and "scene".
				notificationData.Add("scene", "Menus");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", notificationData);
			}
		}
	}
	
    void OnLevelWasLoaded(int level)
    {
		NotificationCenter.DefaultCenter.AddObserver(this, "OnSetMenuState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnChangeMenuState");
		
        // Any name containing "World" also covers "ExWorld"; in these scenes the state is left as
        // it is for when the menus load again.
        if (Application.loadedLevelName != "LevelLoader" &&
			!Application.loadedLevelName.Contains("ExWorld") &&
			!Application.loadedLevelName.Contains("World"))
		{
			if (m_State == MenuState.SplashScreen)
			{
				m_SplashTimer = 0.0f;
			}
			else
			{
				ChangeState(m_State);
			}
		}
    }
	
	/// <summary>
	/// Only MainMenu, LevelSelection and UnlockScreen post a display request, and the other states
	/// are stored without showing anything.
	/// </summary>
	private void ChangeState(MenuState newState)
	{
		m_State = newState;
		if (m_State == MenuState.MainMenu)
		{
			Hashtable notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.MainMenuGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
		}
		else if (m_State == MenuState.LevelSelection)
		{
			Hashtable notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.LevelSelectionGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
		}
		else if (m_State == MenuState.UnlockScreen)
		{
			Hashtable notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.UnlockGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
		}
	}
	
	private void OnSetMenuState(NotificationCenter.Notification notif)
	{
		// The data must hold a MenuState under "state", or the unboxing cast throws.
		m_State = (MenuState)notif.data["state"];
	}
	
	private void OnChangeMenuState(NotificationCenter.Notification notif)
	{
		MenuState state = (MenuState)notif.data["state"];
		
		// The main menu is hidden only when it is the current state, before the new state is
		// shown.
		if (m_State == MenuState.MainMenu)
		{
			Hashtable notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.MainMenuGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", notificationData);
		}
		
		ChangeState(state);
	}
}
