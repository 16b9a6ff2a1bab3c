using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An NPC pushing a trolley (on the same object as its MovingObject). A box standing still in its
/// loading zone, which is the player hidden in his box, catches its eye: it looks at it for
/// m_FocusTime, walks to it and loads it, carries it to the unload zone with the player inside,
/// drops it there and walks back to where it was. The carried player is hidden (LoadingZone) and
/// cannot move until the box is dropped.
/// </summary>
[AddComponentMenu("Scripts/Characters/BoxCarrier")]
public class BoxCarrier : MonoBehaviour
{
	public BoxCollider m_LoadingZone;	// Where the carrier picks up boxes
	public Transform m_UnloadZone;		// Where it drops them
	public float m_FocusTime = 1.0f;	// How long it looks at a box before walking to it

	private enum State
	{
		Idle,
		FocusOnBox,
		GoingToBox,
		BoxGone,
		Carrying
	}

	private State m_State = State.Idle;
	private float m_Timer = 0.0f;
	private bool m_IsCarrying = false;
	private Vector3 m_BoxPosition;
	private Vector3 m_ReturnPosition;

	private MovingObject m_MovingObject;
	private MovingObject m_Player;
	private VisionCone m_VisionCone;
	private TimeManager m_TimeManager;
	private GameManager m_GameManager;

	private void Start()
	{
		m_MovingObject = GetComponent<MovingObject>();
		m_VisionCone = GetComponent<VisionCone>();
		m_Player = GameObject.Find("Perso").GetComponent<MovingObject>();
		m_TimeManager = FindObjectOfType(typeof(TimeManager)) as TimeManager;
		m_GameManager = FindObjectOfType(typeof(GameManager)) as GameManager;

		NotificationCenter.DefaultCenter.AddObserver(this, "OnBoxLoaded");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBoxUnLoaded");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
	}

	private void Update()
	{
		// The carried player goes where the trolley goes, at his own depth.
		if (m_IsCarrying)
		{
			Vector3 position = m_Player.transform.position;
			position.x = transform.position.x;
			position.y = transform.position.y;
			m_Player.transform.position = position;
		}

		if (m_GameManager.IsPaused() || m_GameManager.IsInCutscene())
		{
			return;
		}

		// A suspicious carrier keeps watching the player; the box waits.
		if (m_VisionCone != null && (m_VisionCone.IsSuspicious() || m_VisionCone.IsGameOver()))
		{
			return;
		}

		if (m_State == State.Idle)
		{
			if (!m_MovingObject.IsStopped() && IsBoxInLoadingZone())
			{
				m_ReturnPosition = transform.position;

				NavPath navpath = GetComponent<NavPath>();
				if (navpath != null)
				{
					navpath.LeaveNavPoint(navpath.GetCurrentStep());
				}

				m_State = State.FocusOnBox;
				m_Timer = 0.0f;
				m_MovingObject.SetFocusOnBox();
			}
		}
		else if (m_State == State.FocusOnBox)
		{
			m_Timer += m_TimeManager.GetDeltaTime();
			if (m_Timer >= m_FocusTime)
			{
				// The box may be gone in the meantime.
				if (IsBoxInLoadingZone() && GoToBox())
				{
					m_State = State.GoingToBox;
				}
				else
				{
					m_State = State.Idle;
					m_MovingObject.SetStopped(false);
				}
			}
		}
		else if (m_State == State.GoingToBox)
		{
			if (!m_Player.IsHiddenInBox())
			{
				// The player left his box: the loading is called off (a suspicion is the only thing
				// that drops it) and the carrier walks on to the empty spot.
				m_State = State.BoxGone;
				m_MovingObject.SetSuspicious();
				m_MovingObject.EndSuspicious();
			}
			else if (m_Player.GetHiddenMode() == MovingObject.HiddenMode.Box && (m_Player.transform.position - m_BoxPosition).sqrMagnitude > 32.0f * 32.0f)
			{
				// A box pushed along is followed.
				GoToBox();
			}
		}
	}

	public bool IsCarryingSomething()
	{
		return m_IsCarrying;
	}

	private bool IsBoxInLoadingZone()
	{
		if (m_Player.GetHiddenMode() != MovingObject.HiddenMode.Box || m_Player.m_CurrentFloor != m_MovingObject.m_CurrentFloor)
		{
			return false;
		}

		Vector3 position = m_Player.transform.position;
		Bounds bounds = m_LoadingZone.bounds;
		return position.x >= bounds.min.x && position.x <= bounds.max.x && position.y >= bounds.min.y && position.y <= bounds.max.y;
	}

	private bool GoToBox()
	{
		GridPath path = m_MovingObject.GetGrid().ComputePath(transform.position, m_Player.transform.position);
		if (path == null)
		{
			return false;
		}

		m_BoxPosition = m_Player.transform.position;
		m_MovingObject.MoveToBox(path);
		return true;
	}

	/// <summary>
	/// Sent by MovingObject (so spelt) when the carrier turns suspicious, which drops its loading.
	/// </summary>
	private void OnStartSupicious()
	{
		if (m_State == State.GoingToBox)
		{
			m_State = State.BoxGone;
		}
	}

	/// <summary>
	/// Sent by MovingObject at the end of a plain walk. On the way to the box, it means the
	/// loading was called off (a suspicion drops it), so the carrier walks back.
	/// </summary>
	private void ObjectArrived()
	{
		if (m_State == State.GoingToBox || m_State == State.BoxGone)
		{
			m_State = State.Idle;

			GridPath path = m_MovingObject.GetGrid().ComputePath(transform.position, m_ReturnPosition);
			if (path != null)
			{
				m_MovingObject.Move(path);
			}
		}
	}

	/// <summary>
	/// Posted by the carrier's MovingObject when the loading clip ends: the player is on board.
	/// </summary>
	private void OnBoxLoaded(NotificationCenter.Notification notif)
	{
		if (notif.sender.gameObject != gameObject)
		{
			return;
		}

		m_State = State.Carrying;
		m_IsCarrying = true;

		m_Player.SetHiddenMode(MovingObject.HiddenMode.LoadingZone);
		m_Player.DisableMovingAbility();

		GridPath path = m_MovingObject.GetGrid().ComputePath(transform.position, m_UnloadZone.position);
		if (path != null)
		{
			m_MovingObject.MoveToUnloadZone(path);
		}
	}

	/// <summary>
	/// Posted by the carrier's MovingObject when the drop clip ends: the player is left in his box
	/// where the trolley stands, with only the box usable, and the carrier walks back.
	/// </summary>
	private void OnBoxUnLoaded(NotificationCenter.Notification notif)
	{
		if (notif.sender.gameObject != gameObject)
		{
			return;
		}

		m_State = State.Idle;
		m_IsCarrying = false;

		m_Player.GetComponent<Renderer>().enabled = true;
		m_Player.SetHiddenMode(MovingObject.HiddenMode.Box);
		m_Player.EnableMovingAbility();

		Hashtable data = new Hashtable();
		List<string> itemsToSave = new List<string>();
		itemsToSave.Add("Inv_Box");
		data.Add("itemsToSave", itemsToSave);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);

		m_MovingObject.SetStopped(false);
		GridPath path = m_MovingObject.GetGrid().ComputePath(transform.position, m_ReturnPosition);
		if (path != null)
		{
			m_MovingObject.Move(path);
		}
	}

	/// <summary>
	/// The player and the carrier are put back by their MovingObjects' own resets.
	/// </summary>
	private void OnGameResetToInitialState()
	{
		m_State = State.Idle;
		m_IsCarrying = false;
	}

	private void OnGameResetToPreviousState()
	{
		m_State = State.Idle;
		m_IsCarrying = false;
	}
}
