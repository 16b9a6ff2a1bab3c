/*
 * Drives a code-locked safe interaction. When the player is in range an action icon appears.
 * Activating it either plays an intro dialog, guarded by a GameSession flag, or pauses the game
 * and opens the bank GUI. The GUI sends the entered code back through an OnBankValidate
 * notification, and a match swaps in the opened version, shows the obtained-object screen and
 * posts OnSecretFound. Closing that screen unpauses the game and then either plays a follow-up
 * dialog (ID -3) once per session or hides this object, and the end of that dialog hides it too.
 * m_Opened is seeded from GameManager in Start and decides visibility at startup and on every
 * reset.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/BankInteraction")] 
public class BankInteraction : InteractionBase, IStateObject
{
	public bool m_Opened;
	public GameObject m_OpenedVersion;
	public int m_DialogID;
	public IconLoader m_IconLoader;
	public DynamicSave m_DynamicSave;
	public GameManager m_GameManager;
	/// <summary>
	/// Compared for exact string equality with the code the bank GUI sends in OnBankValidate.
	/// </summary>
	public string m_Code = "000000";
	
	/// <summary>
	/// Once set, Activate on this instance skips the intro dialog and opens the bank GUI directly.
	/// </summary>
	private bool m_WasActivated = false;
	/// <summary>
	/// Raised only while OnBankValidate posts its own OnHideScreen. This component's OnHideScreen
	/// handler then ignores that BankGUI close, so m_IsActive stays true for the obtained-object
	/// screen that follows.
	/// </summary>
	private bool m_DontDeactivate = false;
	private IconAction m_ActivateInteractionIcon;

	// Use this for initialization
	public override void Start () 
	{
		base.Start();
		
		if(m_IconLoader == null)
		{
			m_IconLoader = (IconLoader)FindObjectOfType(typeof(IconLoader));
		}
		if(m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}
		if(m_GameManager == null)
		{
			m_GameManager = (GameManager)FindObjectOfType(typeof(GameManager));
		}
		// Start needs m_IconLoader and m_GameManager resolved, either assigned or found in the
		// scene, because both are dereferenced here without checks.
		m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
		m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);
		
		m_Opened = m_GameManager.IsBankOpened();
		
		if(m_OpenedVersion != null)
		{
			m_OpenedVersion.SetActive(m_Opened);
		}
		// An already opened bank deactivates itself here, and the observer registration below
		// still runs because Start continues after SetActive(false).
		gameObject.SetActive(!m_Opened);
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnDialogFinished");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBankValidate");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnHideScreen");

		SaveInitialState();
		
		enabled = false;
	}
	
	// Update is called once per frame
	public override void Update () 
	{
	}
	
	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		m_ActivateInteractionIcon.Click();
		// The intro dialog plays only when a dialog ID is set, this instance has not requested it
		// yet, and no bank in the session has triggered it. OnDialogFinished then opens the GUI
		// once that dialog ends.
		if(m_DialogID != 0 && !m_WasActivated && !GameSession.m_BankDialogTriggered)
		{
			GameSession.m_BankDialogTriggered = true;
			Hashtable table = new Hashtable();
			table.Add("dialogID", m_DialogID);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateDialog", table);
			m_WasActivated = true;
		}
		else
		{
			// Pauses before asking for the bank screen. This class posts OnUnPauseGame only after
			// the obtained-object screen closes or after dialog -3 ends.
			NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
			Hashtable table = new Hashtable();
			table.Add("screenID", GUIManager.GUIType.BankGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", table);
		}
	}
	
	public override void DeActivate(bool playerActivation)
	{
	}
	
	public override Vector2 GetActualInteractivePoint()
	{
		return transform.position;
	}
	
	public override void OnEnter(MovingObject obj)
	{
		// Only the object named "Perso" counts, and nothing happens while disabled, while the icon
		// is already shown, or once the bank is open.
		if(!m_IsEnabled || obj.name != "Perso" || m_IsActive || m_Opened)
		{
			return;
		}
		
		m_IsActive = true;
		m_ActivateInteractionIcon.Activate();
	}
	
	public override void OnExit(MovingObject obj)
	{
		if(!m_IsEnabled || obj.name != "Perso" || !m_IsActive)
		{
			return;
		}
		
		m_IsActive = false;
		m_ActivateInteractionIcon.DeActivate();
	}
	
	public override void OnStay(MovingObject obj)
	{
		// Repeats the OnEnter test on every contact callback, so the icon comes back if m_IsActive
		// was cleared (for example by closing the bank GUI) while the player is still inside.
		if(!m_IsEnabled || !m_IsEnabled || obj.name != "Perso" || m_IsActive || m_Opened)
		{
			return;
		}
		
		m_IsActive = true;
		m_ActivateInteractionIcon.Activate();
	}
	
	public override bool IsActivable()
	{
		return m_IsEnabled && !m_Opened;
	}
	
	private void OnDialogFinished(NotificationCenter.Notification notif)
	{
		// Every dialog end reaches this handler, and its payload is expected to carry an int under
		// "dialogID".
		int dialogID = (int)notif.data["dialogID"];
		if(m_IsActive && m_DialogID == dialogID)
		{
			Hashtable table = new Hashtable();
			table.Add("screenID", GUIManager.GUIType.BankGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", table);
		}
		else if(dialogID == -3)
		{
			// Dialog -3 is the one posted from OnHideScreen after the secret is shown; when it
			// ends, the game is unpaused and the opened bank hides itself.
			NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
			gameObject.SetActive(false);
		}
	}
	
	private void OnBankValidate(NotificationCenter.Notification notif)
	{
		string code = (string)notif.data["code"];
		if(code == m_Code)
		{
			Hashtable table = new Hashtable();
			table.Add("screenID", GUIManager.GUIType.BankGUI);
			m_DontDeactivate = true;
			NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", table);
			m_DontDeactivate = false;
			// The same Hashtable is reused: screenID is overwritten and objectName added, so the
			// next post requests the obtained-object screen naming "Secret".
			table["screenID"] = GUIManager.GUIType.ObjectObtentionGUI;
			table.Add("objectName", "Secret");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", table);
			
			if(m_OpenedVersion != null)
			{
				m_OpenedVersion.SetActive(true);
			}
			// From here IsActivable returns false and OnEnter/OnStay return early. The resets keep
			// this value, so the bank stays open after a checkpoint reload.
			m_Opened = true;
			
			NotificationCenter.DefaultCenter.PostNotification(this, "OnSecretFound");
			
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_BANK_CODE_OK, false);
		}
		else
		{
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_BANK_CODE_ERROR, false);
		}
	}
	
	private void OnHideScreen(NotificationCenter.Notification notif)
	{
		// Evaluates as !m_IsEnabled || (m_IsActive && !m_DontDeactivate), because && binds tighter
		// than ||.
		if(!m_IsEnabled || m_IsActive && !m_DontDeactivate)
		{
			GUIManager.GUIType guiType = (GUIManager.GUIType)(int)notif.data["screenID"];
			if(guiType == GUIManager.GUIType.BankGUI)
			{
				m_IsActive = false;
			}
			else if(m_IsActive && guiType == GUIManager.GUIType.ObjectObtentionGUI)
			{
				// Only an active bank reacts to the obtained-object screen closing, so that screen
				// closing in other contexts is ignored here.
				m_IsActive = false;
				NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
				
				if(!GameSession.m_BankOpenedDialogTriggered)
				{
					// The first time in the session this posts dialog -3, whose end hides this
					// object in OnDialogFinished; on later occasions the object is hidden right
					// away.
					GameSession.m_BankOpenedDialogTriggered = true;
					Hashtable table = new Hashtable();
					table.Add("dialogID", -3);
					NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateDialog", table);
				}
				else
				{
					gameObject.SetActive(false);
				}
			}
		}		
	}
	
	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}
	
	/// <summary>
	/// Nothing is captured per checkpoint; m_Opened alone drives both reset methods.
	/// </summary>
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
	}
	
	/// <summary>
	/// Both resets do the same work: they rebuild visibility from m_Opened, hide the icon, clear
	/// m_IsActive and re-enable interactions.
	/// </summary>
	public void ResetToInitialState()
	{
		if(m_OpenedVersion != null)
		{
			m_OpenedVersion.SetActive(m_Opened);
		}
		gameObject.SetActive(!m_Opened);
		m_ActivateInteractionIcon.DeActivate();
		m_IsActive = false;
		
		OnEnableInteractions();
	}
	
	public void ResetToPreviousState()
	{
		if(m_OpenedVersion != null)
		{
			m_OpenedVersion.SetActive(m_Opened);
		}
		gameObject.SetActive(!m_Opened);
		m_ActivateInteractionIcon.DeActivate();
		m_IsActive = false;
		
		OnEnableInteractions();
	}
	
}
