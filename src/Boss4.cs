using System.Collections;

using UnityEngine;

/*
 * The boss4 manager
 */
public class Boss4 : MonoBehaviour, IStateObject
{
	// All our data about how long we must wait before sending a robot
	public float						m_StopTime = 5.0f;
	private float						m_StopTimer;

	// The robots
	public BrokenRobot[] 				m_BrokenRobots = new BrokenRobot[3];
	private int							m_CurrentRobot;
	
	// The data about when the robot must be stopped
	public float						m_StopPosition;					// The posistion along the conveyor belt at which the robot must stop
	private bool						m_RobotRepaired;				// When a robot is repaired, we need to continue his route
	
	// The data about the conveyor belt
	public ConveyorBelt					m_ConveyorBelt;
	
	// The animations
	public Animation					m_BodyAnimation;
	public Animation					m_ScanAnimation;
	
	// Handling the determination of the win
	public int							m_PiecesBeforeWin = 1;		// We've found all necessarey pieces of the key we can win
	private int							m_PiecesCount;				// How many piece we've recovered so far
	public tk2dTextMesh[]				m_CounterText = new tk2dTextMesh[2];	// The text in the world that display the missing pieces
	public USSequencer					m_EndCutsene;				// The end cutscene
	
	// A special case in repairing is when the boss needs to repair a robot
	private bool						m_IsRepairing;
	private BrokenRobot					m_RobotToRepair;
	public GameObject					m_RepairFX;

	// Miscelianeous data
	private TimeManager					m_TimeManager;
    private DynamicSave     			m_DynamicSave;

    // Initial State
    private State               m_InitialState;

    /// <summary>
    /// Only one base position is stored. All robots are reset to robot 0's starting point.
    /// </summary>
    class State
    {
        public Vector3  m_RobotsBasePosition;
    }

	/// <summary>
	/// LaunchRobot and UpdateCounter use neither manager, so they may run before the lookups.
	/// SaveInitialState must come after the DynamicSave lookup.
	/// </summary>
	private void Start()
	{
		// Launch the first robot
		LaunchRobot();
		UpdateCounter();

		// Init the data
		m_TimeManager = (TimeManager)FindObjectOfType(typeof(TimeManager));
        m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));

		// Setup some notification
		NotificationCenter.DefaultCenter.AddObserver(this, "OnObjectFallenFromConveyorBelt");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnAddItemToInventory");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRepairRobot");
        SaveInitialState();
	}

	/// <summary>
	/// The belt stops once per robot at m_StopPosition. It restarts after m_StopTime seconds, or
	/// later if a repair animation is still playing. For example, with 5 s and a 7 s repair, the
	/// restart waits for "EndRepair".
	/// </summary>
	private void Update()
	{
		// Check for the time the conveyor belt must be stopped
		if(m_ConveyorBelt.IsStopped())
		{
			// Update the timer
			m_StopTimer += m_TimeManager.GetDeltaTime();

			// Ask to start it if the time is over
			if((m_StopTimer >= m_StopTime) && !m_IsRepairing)
			{
				m_ConveyorBelt.SetState(ConveyorBelt.ConveyorBeltState.Normal);
				m_BrokenRobots[m_CurrentRobot].Stop(false);
				// This flag marks the robot as past its stop, so the position check below does not
				// stop it again. LaunchRobot clears the flag.
				m_RobotRepaired = true;
			}
		}
		// Otherwhise check for the robot posistion
		else if(m_BrokenRobots[m_CurrentRobot].transform.position.x >= m_StopPosition && !m_RobotRepaired)
		{
			// Ask to stop the tape
			m_ConveyorBelt.SetState(ConveyorBelt.ConveyorBeltState.Off);
			m_BrokenRobots[m_CurrentRobot].Stop(true);

			// Set the time
			m_StopTimer = 0.0f;

			// Start the animation associated
			m_ScanAnimation.gameObject.SetActive(true);

            // Play sound
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS4_SCAN);
		}
	}

	/// <summary>
	/// These events arrive through Boss4AnimationEvent. "EndRepair" needs OnRepairRobot to have set
	/// m_RobotToRepair first.
	/// </summary>
	public void OnAnimationEvent(string e)
	{
		switch(e)
		{
		case "EndScan":
			m_ScanAnimation.gameObject.SetActive(false);
			break;
		case "EndRepair":
			m_BodyAnimation.Play("BossR&D_Stand", PlayMode.StopAll);
			m_RobotToRepair.Repair();
			m_IsRepairing = false;
			ActivateRepairFX(false);
			break;
		default:
			break;
		}
	}

	private void OnRepairRobot(NotificationCenter.Notification notif)
	{
		// The notification data must carry a BrokenRobot under "robot", or the cast fails.
		m_RobotToRepair = (BrokenRobot)notif.data["robot"];
		m_BodyAnimation.Play("BossR&D_Repair", PlayMode.StopAll);
		ActivateRepairFX(true);
		m_IsRepairing = true;

		// Play sound
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_BOSS4_ROBOT_REPAIRED);
	}

	/// <summary>
	/// Every robot that falls off launches the next one, repaired or not. Only repaired robots
	/// count as pieces. Robot indices cycle 0, 1, 2.
	/// </summary>
	private void OnObjectFallenFromConveyorBelt()
	{
		// Check if the robot was well repaired
		if(m_BrokenRobots[m_CurrentRobot].IsRepaired())
		{
			// Update the pieces
			m_PiecesCount++;
			UpdateCounter();

			// The win fires only on exact equality, so it fires once as the count passes the
			// target.
			if(m_PiecesCount == m_PiecesBeforeWin)
			{
				// Tell the game that we are winning
				NotificationCenter.DefaultCenter.PostNotification(this, "OnBossWin");

				// Start the cutscene
				NotificationCenter.DefaultCenter.PostNotification(this, "OnStartCutscene");
				m_EndCutsene.SetPlaybackTime(0.0f);
				m_EndCutsene.Play();
			}
			else
			{
				// Tell the conveyor belt to say victory!
				NotificationCenter.DefaultCenter.PostNotification(this, "OnNewRobotRepaired");
			}
		}

		// Lauch a new robot
		m_CurrentRobot = (m_CurrentRobot + 1) % 3;
		LaunchRobot();
	}

	private void LaunchRobot()
	{
		// Launch the good robot
		m_BrokenRobots[m_CurrentRobot].Init();
		m_ConveyorBelt.AddObject(m_BrokenRobots[m_CurrentRobot].gameObject);
		m_RobotRepaired = false;
	}

	private void ActivateRepairFX(bool activate)
	{
		m_RepairFX.SetActive(activate);
		if(activate)
		{
			tk2dAnimatedSprite[] anims = m_RepairFX.GetComponentsInChildren<tk2dAnimatedSprite>();
			foreach(tk2dAnimatedSprite anim in anims)
			{
				anim.Play();
			}
		}
	}

	/// <summary>
	/// Both text meshes show the pieces still missing. With 1 needed and 0 found, they read "1".
	/// </summary>
	private void UpdateCounter()
	{
		for(int i = 0; i < 2; i++)
		{
			m_CounterText[i].text = (m_PiecesBeforeWin - m_PiecesCount).ToString();
			m_CounterText[i].Commit();
		}
	}

	private void OnGameResetToInitialState()
	{
		// Launch a robot
		LaunchRobot();
	}

	private void OnGameResetToPreviousState()
	{
		// Launch a robot
		LaunchRobot();
	}

	/// <summary>
	/// Taking any one drop removes the other two, so the player holds at most one drop colour.
	/// </summary>
	private void OnAddItemToInventory(NotificationCenter.Notification notif)
	{
		// Check if the player took an item
		string itemName = (string)notif.data["itemName"];
		Hashtable removeData = new Hashtable();
		switch(itemName)
		{
		case "Inv_Drop_G":
			removeData.Add("itemName", "Inv_Drop_R");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", removeData);
			removeData["itemName"] = "Inv_Drop_Y";
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", removeData);
			break;
		case "Inv_Drop_R":
			removeData.Add("itemName", "Inv_Drop_G");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", removeData);
			removeData["itemName"] = "Inv_Drop_Y";
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", removeData);
			break;
		case "Inv_Drop_Y":
			removeData.Add("itemName", "Inv_Drop_R");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", removeData);
			removeData["itemName"] = "Inv_Drop_G";
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", removeData);
			break;
		}
	}

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);

        // Save the initial state
        m_InitialState = new State();
        // Registration happens before the position capture. Only robot 0's position is recorded.
        m_InitialState.m_RobotsBasePosition = m_BrokenRobots[0].transform.position;
    }
	public void SaveState(Vector3 playerPos, Vector3 cameraPos) {}

	public void ResetToInitialState()
	{
		// Reset variables
		m_StopTimer = 0.0f;
		m_PiecesCount = 0;
		m_CurrentRobot = 0;

		// Reset the robots
		for(int i = 0; i < 3; i++)
		{
			m_BrokenRobots[i].transform.position = m_InitialState.m_RobotsBasePosition;
		}

		// Reset the UI
		UpdateCounter();

		// Reset the animation
		m_IsRepairing = false;
		m_BodyAnimation.Play("BossR&D_Stand", PlayMode.StopAll);
		ActivateRepairFX(false);
		m_ScanAnimation.gameObject.SetActive(false);
	}

	public void ResetToPreviousState()
	{
		// Reset variables
		m_StopTimer = 0.0f;
		m_PiecesCount = 0;
		m_CurrentRobot = 0;
		
		// Reset the robots
		for(int i = 0; i < 3; i++)
		{
			m_BrokenRobots[i].transform.position = m_InitialState.m_RobotsBasePosition;
		}
		
		// Reset the UI
		UpdateCounter();
		
		// Reset the animation
		m_IsRepairing = false;
		m_BodyAnimation.Play("BossR&D_Stand", PlayMode.StopAll);
		ActivateRepairFX(false);
		m_ScanAnimation.gameObject.SetActive(false);
	}
}
