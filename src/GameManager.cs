using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 
/// GameManager
/// 
/// This class is used to manage the game.
/// In this implementation, it is used to managed the game: pause, cheat, ...
/// 
/// </summary>
[AddComponentMenu("Scripts/Game/GameManager")]
public class GameManager : MonoBehaviour, IStateObject
{
	//
	// Exposed
	//

	//---------- Gameplay ---------

	public bool		m_GodMode = false;	// Indicates wether the player is invincible.

	//---------- Objects ---------

	public DynamicSave	m_DynamicSave;

	//
	// Fields
	//

	//---------- Gameplay ---------

	private bool	m_IsPaused = false;			// Indicates wether the game is paused.
	private bool	m_CheckPointTriggered = false;	// Indicates wether the player has triggered a checkpoint.
	private bool	m_Cutscene = false;			// Indicates whether we are playing a cutscene or not.
	private bool	m_GameOverDisplayed = false;// Indicates whether the GUI is displaying the game over menu (because Time.timeScale is still 1).
	private bool m_ToyFound = false;
	private bool m_SecretFound = false;

	// Save of the position

	private State		m_PreviousState;	// Previous state for dynamic save/respawn.
	private string		m_CutsceneEvent = string.Empty;
	private int		m_CutsceneDialogID = -1;
	private List<string> m_ReadDialogs = new List<string>();

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void	Start()
	{
		// Disabled because all work is driven by notifications, so Update never needs to run.
		enabled = false;
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPauseGame");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnUnPauseGame");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnMPPause");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnMPUnpause");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRetryLevel");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnCheckPoint");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnStartCutscene");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnEndCutscene");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnDisplayScreen");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnHideScreen");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelFinished");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnToyFound");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnSecretFound");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnDialogFinished");
		
		// Falls back to the first DynamicSave in the scene; SaveInitialState below dereferences
		// it, so one must exist.
		if (m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)GameObject.FindObjectOfType(typeof(DynamicSave));
		}
		
		// World numbers start at 1 while the controller colour index starts at 0.
		PS4ControllerColor.SetWorldColor(GetCurrentWorld() - 1);
		
		// Registers with DynamicSave last, after observers and the save reference are ready.
		SaveInitialState();
	}

	/// <summary>
	/// When the application is suspended, the game is paused and the pause menu is shown, unless it
	/// is already paused.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			if (!m_IsPaused)
			{
				NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");

				Hashtable hashIn = new Hashtable();
				hashIn.Add("screenID", GUIManager.GUIType.PauseGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", hashIn);
			}
		}
	}

	public int		GetCurrentWorld()
	{
		// Reads the world from the last character of the scene name before the first underscore,
		// so that character must be a digit. For example, "World2_Lvl3" gives 2.
		string[] splitName = Application.loadedLevelName.Split('_');
		string	worldDigit = splitName[0].Substring(splitName[0].Length - 1, 1);
		return (int.Parse(worldDigit));
	}

	public int		GetCurrentLevel()
	{
		// The scene name must contain "Lvl" followed by an integer. For example, "World2_Lvl3"
		// gives 3; a name without "Lvl" throws on the index.
		string[] splitName = Application.loadedLevelName.Split(new string[] { "Lvl" }, StringSplitOptions.None);
		return (int.Parse(splitName[1]));
	}

	/// <summary>
	/// Determines whether this instance is paused.
	/// </summary>
	public bool		IsPaused()
	{
		return (m_IsPaused);
	}
	
	/// <summary>
	/// Determines whether this instance has triggered a checkpoint.
	/// </summary>
	public bool		CheckPointTriggered()
	{
		return (m_CheckPointTriggered);
	}

	public void AddReadDialog(string id)
	{
		// Prefixes the id with a global level number that assumes five levels per world. For
		// example, world 2, level 3 gives "8_" + id. The prefix keeps the same dialog id in
		// different levels apart.
		string idLvl = ((GetCurrentWorld() - 1) * 5 + GetCurrentLevel()).ToString() + "_" + id;
		// Duplicates are ignored, so the list holds each level-scoped id once.
		if (!m_ReadDialogs.Contains(idLvl))
		{
			m_ReadDialogs.Add(idLvl);
		}
	}

	public bool IsReadDialog(string id)
	{
		string idLvl = ((GetCurrentWorld() - 1) * 5 + GetCurrentLevel()).ToString() + "_" + id;
		return m_ReadDialogs.Contains(idLvl);
	}

	/// <summary>
	/// Determines whether this instance is in a cutscene.
	/// </summary>
	public bool		IsInCutscene()
	{
		return (m_Cutscene);
	}
	
	/// <summary>
	/// Determines whether this instance has displayed the game over menu.
	/// </summary>
	public bool		IsGameOverDisplayed()
	{
		return (m_GameOverDisplayed);
	}

	public bool		IsBankOpened()
	{
		Profile currentProfile = StaticSave.GetCurrentProfile();
		return (currentProfile.IsBankOpened(GetCurrentWorld(), GetCurrentLevel()));
	}

	public bool		IsToyFound()
	{
		Profile currentProfile = StaticSave.GetCurrentProfile();
		return (currentProfile.IsToyFound(GetCurrentWorld(), GetCurrentLevel()));
	}

	/// <summary>
	/// Called when the OnPauseGame notification is sent.
	/// Pause the game.
	/// </summary>
	private void	OnPauseGame()
	{
		m_IsPaused = true;
	}

	/// <summary>
	/// Called when the OnUnPauseGame notification is sent.
	/// Unpause the game.
	/// </summary>
	private void	OnUnPauseGame()
	{
		m_IsPaused = false;
	}

	/// <summary>
	/// Both this pause path and the OnPauseGame path set the same flag; whichever unpause arrives
	/// last clears it.
	/// </summary>
	private void	OnMPPause()
	{
		m_IsPaused = true;
	}

	private void	OnMPUnpause()
	{
		m_IsPaused = false;
	}

	/// <summary>
	/// Called when the OnCheckpoint notification is sent.
	/// Triggers the checkpoint.
	/// </summary>
	/// <param name="notif">Notif.</param>
	private void	OnCheckPoint(NotificationCenter.Notification notif)
	{
		m_CheckPointTriggered = true;
	}

	/// <summary>
	/// Called when the OnRetryLevel notification is sent.
	/// Untriggers the checkpoint.
	/// </summary>
	private void	OnRetryLevel()
	{
		m_CheckPointTriggered = false;
	}

	/// <summary>
	/// Called when the OnStartCutscene notification is sent.
	/// Sets the game mode to Cutscene.
	/// </summary>
	private void	OnStartCutscene()
	{
		m_Cutscene = true;
	}

	/// <summary>
	/// Called when the OnEndCutscene notification is sent.
	/// Sets the game mode to InGame.
	/// </summary>
	private void	OnEndCutscene()
	{
		m_Cutscene = false;
	}

	/// <summary>
	/// Called when the OnDisplayScreen notification is sent.
	/// If the GameOver GUI has being displayed, set m_GameOverDisplayed to true.
	/// </summary>
	private void	OnDisplayScreen(NotificationCenter.Notification notif)
	{
		// The notification data must carry "screenID" as a boxed GUIType or int, otherwise the
		// cast throws.
		GUIManager.GUIType	id = (GUIManager.GUIType)((int)notif.data["screenID"]);

		if (id == GUIManager.GUIType.GameOverGUI)
		{
			m_GameOverDisplayed = true;
		}
	}

	/// <summary>
	/// Called when the OnHideScreen notification is sent.
	/// If the GameOver GUI has being hidden, set m_GameOverDisplayed to false.
	/// </summary>
	private void OnHideScreen(NotificationCenter.Notification notif)
	{
		GUIManager.GUIType	id = (GUIManager.GUIType)((int)notif.data["screenID"]);
		
		if (id == GUIManager.GUIType.GameOverGUI)
		{
			m_GameOverDisplayed = false;
		}
	}

	private void OnToyFound()
	{
		m_ToyFound = true;
		// The profile is updated before the totals are read, so the count includes this toy.
		int	numStatue = StaticSave.GetCurrentProfile().OnToyFound(GetCurrentWorld(), GetCurrentLevel());
		int	totalNumStatueFound = StaticSave.GetCurrentProfile().GetNbToysFound();

		Debug.Log("TOY FOUND : " + numStatue + " [" + totalNumStatueFound + "/20]");

		MPAchievementManager.Unlock("Toy_W" + GetCurrentWorld() + "_L" + GetCurrentLevel());

		Level22EventSender.SendFindStatue(numStatue, totalNumStatueFound);
		// Saves to disk immediately so the find persists even if the level is not finished.
		StaticSave.Save();
	}

	private void OnSecretFound()
	{
		m_SecretFound = true;
		StaticSave.GetCurrentProfile().OnSecretFound(GetCurrentWorld(), GetCurrentLevel());
		// Read after OnSecretFound so both counters include this secret.
		int		currentWorldFoundSecretCounter = StaticSave.GetCurrentProfile ().GetNbSecretFoundForWorld (GetCurrentWorld ());
		int		overallFoundSecretCounter      = StaticSave.GetCurrentProfile ().GetNbSecretFound ();

		Debug.Log ("Secret FOUND : " + GetCurrentWorld () + "-" + GetCurrentLevel () + "[" + currentWorldFoundSecretCounter + "/4] => [" + overallFoundSecretCounter + "/20]");

		Level22EventSender.SendPuzzleFound (GetCurrentWorld (), currentWorldFoundSecretCounter, overallFoundSecretCounter);
		// The world achievement unlocks only once the profile reports that world's secrets
		// complete.
		if (StaticSave.GetCurrentProfile().HasCompletedSecret(GetCurrentWorld())) {
			MPAchievementManager.Unlock("Secret_W" + GetCurrentWorld());
		}
		StaticSave.Save();
	}

	private void OnLevelFinished()
	{
		// If data are not init(i.e.no game launched when game launch ?), return.
		if (StaticSave.s_SaveData != null)
		{
			StaticSave.GetCurrentProfile().OnFinishedLevel(GetCurrentWorld(), GetCurrentLevel());
			MPGameEventsSender.SendGameProgress(StaticSave.GetCurrentProfile().GetPercentageFinished() * 1.0f);
			StaticSave.Save();
		}
	}

	private void OnDialogFinished(NotificationCenter.Notification notif)
	{
		// Only dialogs started through CutsceneShowDialog during a cutscene resume the game and
		// fire the stored event.
		if (m_Cutscene)
		{
			int dialogID = (int)notif.data["dialogID"];
			if (m_CutsceneDialogID == dialogID)
			{
				Hashtable hashIn = new Hashtable();
				hashIn.Add("event", m_CutsceneEvent);
				// Unpauses before posting the cutscene event, so its handlers see the game
				// running.
				NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnCutsceneEvent", hashIn);
			}
		}
	}

	/// <summary>
	/// Registered only by CutsceneShowCredits, so this runs just after credits are requested.
	/// </summary>
	private void OnFadeOutStart()
	{
		Hashtable hashIn = new Hashtable();
		hashIn["screenID"] = GUIManager.GUIType.CreditsGUI;
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", hashIn);
	}

	public void CutsceneShowDialog(int dialogID, string onFinished)
	{
		m_CutsceneEvent = onFinished;
		m_CutsceneDialogID = dialogID;
		Hashtable hashIn = new Hashtable();
		hashIn.Add("dialogID", dialogID);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateDialog", hashIn);
	}

	public void CutsceneShowGUI(GUIManager.GUIType gui)
	{
		Hashtable hashIn = new Hashtable();
		hashIn.Add("screenID", gui);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", hashIn);
	}

	public void CutscenePlayMusic(int music)
	{
		Hashtable hashIn = new Hashtable();
		hashIn.Add("musicID", music);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayMusic", hashIn);
	}

	public void CutsceneShowCredits()
	{
		// Subscribes before posting the fade screen, so the fade-out notification cannot be
		// missed.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
		Hashtable hashIn = new Hashtable();
		hashIn.Add("screenID", GUIManager.GUIType.IngameGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", hashIn);

		hashIn["screenID"] = GUIManager.GUIType.FadeGUI;
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", hashIn);

		Level22EventSender.SendGameFinished();
	}

	/// <summary>
	/// Saves the initial state.
	/// </summary>
	public void		SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}

	/*
	 * SaveState
	 * 
	 * Saves whether the toy and the secret have been found.
	 */
	public void		SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		// Created lazily; ResetToPreviousState throws if SaveState has never run.
		if (m_PreviousState == null)
		{
			m_PreviousState = new State();
		}
		m_PreviousState.m_ToyFound = this.m_ToyFound;
		m_PreviousState.m_SecretFound = this.m_SecretFound;
	}
	
	/// <summary>
	/// Resets the game manager to its initial state.
	/// </summary>
	public void		ResetToInitialState()
	{
		// The pause and checkpoint flags are deliberately left untouched; only per-attempt
		// findings and the cutscene flag are reset.
		m_ToyFound = false;
		m_SecretFound = false;
		m_Cutscene = false;
	}

	/// <summary>
	/// Resets the game manager to its previous state.
	/// </summary>
	public void		ResetToPreviousState()
	{
		m_ToyFound = m_PreviousState.m_ToyFound;
		m_SecretFound = m_PreviousState.m_SecretFound;
		// A respawn always leaves any cutscene.
		m_Cutscene = false;
	}

	/// <summary>
	/// 
	/// State
	/// 
	/// This class describes the internal state of the GameManager.
	/// 
	/// </summary>
	private class	State
	{
		public bool		m_ToyFound;
		public bool		m_SecretFound;
	}
}
