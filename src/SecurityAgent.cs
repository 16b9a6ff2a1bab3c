using UnityEngine;
using System.Collections;

/// <summary>
/// A security agent in a spacesuit (on the same object as its MovingObject and VisionCone). It
/// does not mind the darkness, but a donut the player puts down within its sight draws it: it
/// looks at it for m_FocusTime, walks there and eats it, then walks back to where it was. A
/// radioactive donut stuns it: m_SARadioactivePreStunTime after eating it is dizzy for
/// m_SARadioactiveStunTime, then needs m_SARadioactivePostStunTime to recover. A checkpoint
/// reload leaves a dizzy agent where it is.
/// </summary>
[AddComponentMenu("Scripts/Characters/SecurityAgent")]
public class SecurityAgent : MonoBehaviour
{
	public float m_FocusTime = 1.0f;	// How long the agent looks at a donut before walking to it

	private enum State
	{
		Idle,
		FocusOnDonut,
		GoingToDonut,
		Eating,
		PreStun,
		Stunned,
		PostStun
	}

	private State m_State = State.Idle;
	private float m_Timer = 0.0f;
	private Vector3 m_DonutPosition;
	private string m_DonutType = null;
	private Vector3 m_ReturnPosition;

	private MovingObject m_MovingObject;
	private VisionCone m_VisionCone;
	private TimeManager m_TimeManager;

	private void Start()
	{
		m_MovingObject = GetComponent<MovingObject>();
		m_VisionCone = GetComponent<VisionCone>();
		m_TimeManager = FindObjectOfType(typeof(TimeManager)) as TimeManager;

		NotificationCenter.DefaultCenter.AddObserver(this, "OnAddDonut");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
	}

	private void Update()
	{
		if (m_State == State.Idle || m_State == State.GoingToDonut || m_State == State.Eating)
		{
			return;
		}

		// A suspicious agent keeps watching the player; the donut waits.
		if (m_VisionCone != null && (m_VisionCone.IsSuspicious() || m_VisionCone.IsGameOver()))
		{
			return;
		}

		m_Timer += m_TimeManager.GetDeltaTime();

		if (m_State == State.FocusOnDonut)
		{
			if (m_Timer >= m_FocusTime)
			{
				GridPath path = m_MovingObject.GetGrid().ComputePath(transform.position, m_DonutPosition);
				if (path != null)
				{
					m_State = State.GoingToDonut;
					m_MovingObject.MoveToDonut(path);
				}
				else
				{
					m_State = State.Idle;
					m_MovingObject.SetStopped(false);
				}
			}
		}
		else if (m_State == State.PreStun)
		{
			if (m_Timer >= GameParameters.Params.m_SARadioactivePreStunTime)
			{
				m_State = State.Stunned;
				m_Timer = 0.0f;
				m_MovingObject.SetAnimation("Hit-Stand_000");
			}
		}
		else if (m_State == State.Stunned)
		{
			if (m_Timer >= GameParameters.Params.m_SARadioactiveStunTime)
			{
				m_State = State.PostStun;
				m_Timer = 0.0f;
				m_MovingObject.SetAnimation("Stand_000");
			}
		}
		else if (m_State == State.PostStun)
		{
			if (m_Timer >= GameParameters.Params.m_SARadioactivePostStunTime)
			{
				GoBack();
			}
		}
	}

	public bool IsDizzy()
	{
		return m_State == State.Stunned;
	}

	/// <summary>
	/// The donut is put down by the player: the agent goes for it when it is free, on the
	/// player's floor, and sees the spot within m_VCRadius2 with nothing in between.
	/// </summary>
	private void OnAddDonut(NotificationCenter.Notification notif)
	{
		if (m_State != State.Idle || m_MovingObject.IsStopped())
		{
			return;
		}

		MovingObject player = notif.sender.GetComponent<MovingObject>();
		if (player.m_CurrentFloor != m_MovingObject.m_CurrentFloor)
		{
			return;
		}

		Vector3 donutPosition = (Vector3)notif.data["position"];
		donutPosition.z = 0.0f;
		Vector3 position = transform.position;
		position.z = 0.0f;

		float radius = GameParameters.Params.m_VCRadius2;
		if ((donutPosition - position).sqrMagnitude > radius * radius || m_MovingObject.GetGrid().CheckOcclusion(position, donutPosition))
		{
			return;
		}

		m_DonutPosition = donutPosition;
		m_DonutType = (string)notif.data["donutType"];
		m_ReturnPosition = transform.position;

		NavPath navpath = GetComponent<NavPath>();
		if (navpath != null)
		{
			navpath.LeaveNavPoint(navpath.GetCurrentStep());
		}

		m_State = State.FocusOnDonut;
		m_Timer = 0.0f;
		m_MovingObject.SetFocusOnDonut();
	}

	/// <summary>
	/// Sent by MovingObject on arrival at the donut; the end of this clip sends OnDonutEated.
	/// </summary>
	private void StartEatDonut()
	{
		m_State = State.Eating;
		m_MovingObject.SetAnimation("Eat_000");
	}

	private void OnDonutEated()
	{
		if (m_DonutType == "Inv_RadioactiveDonut")
		{
			m_State = State.PreStun;
			m_Timer = 0.0f;
			m_MovingObject.SetStopped(true);
		}
		else
		{
			GoBack();
		}
	}

	private void GoBack()
	{
		m_State = State.Idle;
		m_MovingObject.SetStopped(false);

		GridPath path = m_MovingObject.GetGrid().ComputePath(transform.position, m_ReturnPosition);
		if (path != null)
		{
			m_MovingObject.Move(path);
		}
	}

	private void OnGameResetToInitialState()
	{
		m_State = State.Idle;
	}

	/// <summary>
	/// Comes after every object's reset: a stunned agent kept its place, and is put down again.
	/// </summary>
	private void OnGameResetToPreviousState()
	{
		if (m_State == State.Stunned)
		{
			m_MovingObject.SetStopped(true);
			m_MovingObject.SetAnimation("Hit-Stand_000");
		}
		else
		{
			m_State = State.Idle;
		}
	}
}
