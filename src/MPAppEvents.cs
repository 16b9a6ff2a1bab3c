using UnityEngine;

/// <summary>
/// Application life-cycle events of the platform: user sign-in changes, the system menu, suspend
/// and resume, the main controller's connection and the save data being ready. Each Fire method
/// raises its event for whoever listens.
/// </summary>
public static class MPAppEvents
{
	public static event System.Action OnUserLoggedIn;
	public static event System.Action OnUserLoggedOut;
	public static event System.Action OnUserChanged;
	public static event System.Action OnNewGameSession;
	public static event System.Action OnHardwareMenuOpened;
	public static event System.Action OnHardwareMenuClosed;
	public static event System.Action OnSuspending;
	public static event System.Action OnResuming;
	public static event System.Action OnMainControllerDisconnected;
	public static event System.Action OnMainControllerReconnected;
	public static event System.Action OnSaveDataReady;

	//----------------------------
	// USERS
	//----------------------------
	public static void FireUserLoggedIn(int userId)
	{
		Debug.Log("[MPAppEvents] User logged in : " + userId);
		if (OnUserLoggedIn != null)
			OnUserLoggedIn();
	}

	public static void FireUserLoggedOut()
	{
		Debug.Log("[MPAppEvents] User logged out");
		if (OnUserLoggedOut != null)
			OnUserLoggedOut();
	}

	public static void FireUserChanged(int oldUserId, int newUserId)
	{
		Debug.Log("[MPAppEvents] User changed : " + oldUserId + " >> " + newUserId);
		if (OnUserChanged != null)
			OnUserChanged();
	}

	public static void FireNewGameSession()
	{
		if (OnNewGameSession != null)
			OnNewGameSession();
	}

	//----------------------------
	// SYSTEM
	//----------------------------
	/// <summary>
	/// The system menu (or any constrained state of the application) opened or closed.
	/// </summary>
	public static void FireHardwareMenu(bool opened)
	{
		if (opened)
		{
			if (OnHardwareMenuOpened != null)
				OnHardwareMenuOpened();
		}
		else
		{
			if (OnHardwareMenuClosed != null)
				OnHardwareMenuClosed();
		}
	}

	public static void FireSuspending()
	{
		if (OnSuspending != null)
			OnSuspending();
	}

	public static void FireResuming()
	{
		if (OnResuming != null)
			OnResuming();
	}

	//----------------------------
	// CONTROLLER
	//----------------------------
	public static void FireMainControllerDisconnected()
	{
		if (OnMainControllerDisconnected != null)
			OnMainControllerDisconnected();
	}

	public static void FireMainControllerReconnected()
	{
		if (OnMainControllerReconnected != null)
			OnMainControllerReconnected();
	}

	//----------------------------
	// SAVE DATA
	//----------------------------
	public static void FireSaveDataReady()
	{
		if (OnSaveDataReady != null)
			OnSaveDataReady();
	}
}
