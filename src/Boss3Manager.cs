using System.Collections;

using UnityEngine;

/*
 * The main class of the Boss 3 Manager
 * It scripts all the events and monitor the game over
 */
public class Boss3Manager : MonoBehaviour, IStateObject
{
	public GameObject	m_SafeZone;
	public GameObject	m_BossVisionZone;

	public Floor		m_Floor;
	public Boss3		m_Boss;
	public MovingObject	m_Player;

	/* Game Over variables */
	private bool		m_GameOver = false;
	/// <summary>
	/// One timer serves both the cone cycle and the game-over delay. GameOver zeroes it so the
	/// delay starts from 0.
	/// </summary>
	private float		m_Timer;

	/* Miscelianeous */
	private bool		m_DisplayingCone = false;
	private int			m_CurrentConeID = 0;
	
	private TimeManager		m_TimeManager;
    private DynamicSave     m_DynamicSave;
    private GameManager     m_GameManager;

	/* Data of the mechanism */
	public float[]		m_DisplayTime = { 5.0f, 4.0f, 3.0f, 2.0f };		// The number of seconds the cone is opened ( dependant of the number of helico repaired )
	public float[]		m_WaitingTime = { 2.0f, 1.8f, 1.6f, 1.4f };		// The number of seconds before a cone start appearing ( dependant of the number of helico repaired )
	public Oven[]		m_Ovens = new Oven[3];							// The ovens ( links to the cones ) that are deployed on the map
	/// <summary>
	/// These are indices into m_Ovens (0 to 2). Oven 1 comes up twice per four-step cycle.
	/// </summary>
	private int[]		m_ConesOrder = { 0, 1, 2, 1 };					// The order the cones are opened in
	
	// When set to false, no cone is displayed and the player is basically safe
	private bool		m_BossSessionStarted = true;

	private void Start()
	{
		// Initialisation of all data
		m_TimeManager = (TimeManager)FindObjectOfType(typeof(TimeManager));
        m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
        m_GameManager = (GameManager)FindObjectOfType(typeof(GameManager));
		// This must follow the DynamicSave lookup above, since registration uses it.
		SaveInitialState();
	}

	private void Update()
	{
        // Check for the time before the game is really lost
		if(!m_GameManager.IsGameOverDisplayed() && m_GameOver)
		{
			// This posts OnDisplayScreen every frame past the delay until the GameManager reports
			// the screen shown.
			m_Timer += m_TimeManager.GetDeltaTime();
			if(m_Timer >= GameParameters.Params.m_VCDelayBeforeGameOver)
			{
				Hashtable data = new Hashtable();
				data.Add("screenID", GUIManager.GUIType.GameOverGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", data);
			}
		}

		if(m_GameOver == true)
		{
			return;
		}

		// Manage the displaying of the ovens and their vision cone
		ProcessConeDisplay();
		if(m_BossSessionStarted)
		{
			CheckPlayerDetection();
		}
	}

	/// <summary>
	/// The waiting and display phases alternate. At hit count 0, the oven waits 2 s, opens, stays
	/// open 5 s, closes, and then the next oven in m_ConesOrder starts its wait. The timer is
	/// zeroed rather than reduced, so each frame's overshoot is dropped.
	/// </summary>
	private void ProcessConeDisplay()
	{
		// Update the timer
		m_Timer += m_TimeManager.GetDeltaTime();

		// Check if the cone must be closed
		if(m_DisplayingCone)
		{
			if(m_Timer >= m_DisplayTime[m_Boss.GetHitCount()])
			{
				// Close the oven
				m_Timer = 0.0f;
				m_Ovens[m_ConesOrder[m_CurrentConeID]].Close();

				// Update the current ID
				m_CurrentConeID = (m_CurrentConeID + 1) % m_ConesOrder.Length;

				// Update the variables
				m_DisplayingCone = false;
			}
		}
		// The cone must be opened
		else
		{
			if(m_Timer >= m_WaitingTime[m_Boss.GetHitCount()])
			{
				// Open the oven
				m_Timer = 0.0f;
				m_Ovens[m_ConesOrder[m_CurrentConeID]].Open();

				// Check if its the one in the middle
				if(m_ConesOrder[m_CurrentConeID] == 1 && !m_Boss.IsDead())
				{
					m_Boss.UseShovel();
				}

				// Update the variables
				m_DisplayingCone = true;
			}
		}
	}

	private void CheckPlayerDetection()
	{
		if(m_GameManager.m_GodMode || m_Boss.IsDead() || m_Boss.IsSmokeOut())
		{
			return;
		}

		// Check if the player is inside the big detection zone
		if(PlayerInsideZone(m_BossVisionZone.GetComponent<Collider>()))
		{
			GameOver();
			return;
		}

		// Otherwhise check if the player is detected
		if((m_DisplayingCone) && (m_Player.m_CurrentFloor == m_Floor))
		{
			// Check that the player is not inside the safe zone
			if(!PlayerInsideZone(m_SafeZone.GetComponent<Collider>()))
			{
				// Check if the player is inside the detection zone
				if(m_Ovens[m_ConesOrder[m_CurrentConeID]].IsInside(m_Player.transform.position))
				{
					GameOver();
					return;
				}
			}
		}

	}

	/// <summary>
	/// The collider must be a BoxCollider or the cast throws. Only x and y are tested, so depth is
	/// ignored.
	/// </summary>
	private bool PlayerInsideZone(Collider col)
	{
		BoxCollider boxCollider = (BoxCollider)col;
		bool insideX = ((m_Player.transform.position.x >= boxCollider.bounds.min.x) && (m_Player.transform.position.x <= boxCollider.bounds.max.x));
		bool insideY = ((m_Player.transform.position.y >= boxCollider.bounds.min.y) && (m_Player.transform.position.y <= boxCollider.bounds.max.y));
		return (insideX && insideY);
	}

	private void GameOver()
	{
		// First, play the little horror music
		SoundHelper.PlayJingle(this, SoundType.FXSoundType.FX_IG_PNJ_GAMEOVER);

		// Notify all the part of the game that this game is over!
		Hashtable data = new Hashtable();
		data.Add("playerTransform", m_Boss.transform);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnCameraLock", data);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
		// "PNJ" is added after the earlier posts, so only OnGameOver receives it in the shared
		// table.
		data.Add("PNJ", null);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnGameOver", data);
		m_Player.Stop();
		m_Player.DisableMovingAbility();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnPlayerStopped");
		m_Boss.GameOver();

		// The flag is set last, so the notifications above go out while Update still treats the
		// game as running.
		m_GameOver = true;
		m_Timer = 0.0f;
	}

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}
	
	public void SaveState(Vector3 playerPos, Vector3 cameraPos) {}
	
	public void ResetToInitialState()
	{
		m_GameOver = false;
		m_DisplayingCone = false;
		m_Timer = 0.0f;
		m_CurrentConeID = 0;
		// Exactly three ovens are assumed here.
		for(int i = 0; i < 3; i++)
		{
			m_Ovens[i].Reset();
		}
	}
	
	public void ResetToPreviousState()
	{
		m_GameOver = false;
		m_DisplayingCone = false;
		m_Timer = 0.0f;
		m_CurrentConeID = 0;
		for(int i = 0; i < 3; i++)
		{
			m_Ovens[i].Reset();
		}
	}
}
