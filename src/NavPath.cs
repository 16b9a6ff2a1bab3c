using UnityEngine;

/// <summary>
/// Patrol of a non-player character (on the same object as its MovingObject). The character walks
/// from nav point to nav point along grid paths, waits at each, then goes on to the next, looping.
/// A point can give a clip to play while waiting there, an interaction the character uses while
/// there (a chair), and an action: the coffee machine (the coffee icon shows on the way there) or
/// the toilet (reached with MoveToToilet and sat on for m_LSTimeInToilet; a character infected by
/// a laxative heads straight for it). Whatever takes the character off its patrol (a hit, a donut,
/// a box, the electrical panel) calls LeaveNavPoint; the patrol takes up again once the character
/// stands free where it left it, or at its point.
/// </summary>
[AddComponentMenu("Scripts/Characters/NavPath")]
public class NavPath : MonoBehaviour
{
	public enum NavAction
	{
		None,
		CoffeeMachine,
		Toilet
	};

	[System.Serializable]
	public class NavPoint
	{
		public Vector3 m_Position = Vector3.zero;
		public float m_WaitTime = 0.0f;
		// Clip played on arrival, e.g. "Typing_000"; empty keeps the clip MovingObject sets.
		public string m_Animation = string.Empty;
		// Activated while the character is at the point, deactivated when it leaves.
		public InteractionBase m_Interaction = null;
		public NavAction m_Action = NavAction.None;
	}

	public NavPoint[] m_NavPoints = new NavPoint[0];
	public TimeManager m_TimeManager = null;

	private MovingObject m_MovingObject = null;
	private int m_CurrentStep = 0;
	private bool m_Started = false;
	private bool m_Walking = false;
	private bool m_Waiting = false;
	private bool m_Occupied = false;
	private float m_WaitTimer = 0.0f;

	// Taken off the patrol by LeaveNavPoint, at m_LeavePosition.
	private bool m_Left = false;
	private Vector3 m_LeavePosition = Vector3.zero;

	private void Start()
	{
		m_MovingObject = GetComponent<MovingObject>();

		if (m_TimeManager == null)
		{
			m_TimeManager = FindObjectOfType(typeof(TimeManager)) as TimeManager;
		}

		NotificationCenter.DefaultCenter.AddObserver(this, "OnInfectedByLaxative");
		// Posted once every object has been reset.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
	}

	private void Update()
	{
		// The first walk starts on the first frame, once MovingObject.Start has found the grid.
		if (!m_Started)
		{
			m_Started = true;
			GoToStep(m_CurrentStep);
			return;
		}

		// Stopped (suspicious, hit, eating), unable to move or walking, the character holds.
		bool free = !m_MovingObject.IsStopped() && m_MovingObject.CanMove() && !m_MovingObject.IsMoving();
		if (!free)
		{
			return;
		}

		NavPoint point = m_NavPoints[m_CurrentStep];

		if (m_Left)
		{
			if (IsNear(point.m_Position))
			{
				m_Left = false;
				ArriveAtStep();
			}
			else if (IsNear(m_LeavePosition))
			{
				m_Left = false;
				GoToStep(m_CurrentStep);
			}
			return;
		}

		if (m_Waiting)
		{
			m_WaitTimer += m_TimeManager.GetDeltaTime();
			if (m_WaitTimer >= GetWaitTime(point))
			{
				ReleasePoint();
				m_CurrentStep = (m_CurrentStep + 1) % m_NavPoints.Length;
				GoToStep(m_CurrentStep);
			}
		}
	}

	public int GetCurrentStep()
	{
		return m_CurrentStep;
	}

	/// <summary>
	/// The character is taken off its patrol where it stands: it gives up the point at step (stands
	/// up from its chair) and the walk or the wait there is dropped.
	/// </summary>
	public void LeaveNavPoint(int step)
	{
		m_CurrentStep = step;
		ReleasePoint();

		m_Walking = false;
		m_Waiting = false;

		// Taken off again before coming back (hit on the way to the panel), the patrol still waits
		// for the place it was first taken from.
		if (!m_Left)
		{
			m_Left = true;
			m_LeavePosition = transform.position;
		}
	}

	private void ReleasePoint()
	{
		NavPoint point = m_NavPoints[m_CurrentStep];
		if (m_Occupied && point.m_Interaction != null)
		{
			point.m_Interaction.DeActivate(false);
		}

		m_Occupied = false;
	}

	private bool IsNear(Vector3 position)
	{
		Vector2 offset = transform.position - position;
		return offset.sqrMagnitude <= 32.0f * 32.0f;
	}

	private float GetWaitTime(NavPoint point)
	{
		if (point.m_Action == NavAction.Toilet)
		{
			return GameParameters.Params.m_LSTimeInToilet;
		}

		return point.m_WaitTime;
	}

	/// <summary>
	/// Walks the character from where it stands to the point at step. A point out of reach is
	/// skipped once its wait is over.
	/// </summary>
	private void GoToStep(int step)
	{
		NavPoint point = m_NavPoints[step];
		Grid grid = m_MovingObject.GetGrid();

		m_Walking = false;
		m_Waiting = false;
		m_WaitTimer = 0.0f;

		GridPath path = null;
		Vector2 cross;
		if (grid.SelectNearestFreeCross(point.m_Position, out cross))
		{
			path = grid.ComputePathFinding(grid.WorldToGrid(transform.position), cross);
		}

		if (path == null)
		{
			Debug.LogWarning("NavPath : no path to point " + step + " of " + name);
			m_Waiting = true;
			return;
		}

		// The grid path ends at the nearest free cross; the point itself comes last.
		path.Add(grid.WorldToGrid(point.m_Position));
		path.Optimize(grid);

		m_Walking = true;

		if (point.m_Action == NavAction.Toilet)
		{
			m_MovingObject.MoveToToilet(path);
		}
		else
		{
			if (point.m_Action == NavAction.CoffeeMachine)
			{
				NotificationCenter.DefaultCenter.PostNotification(this, "OnGoToCoffeeMachine");
			}
			m_MovingObject.Move(path);
		}
	}

	private void ArriveAtStep()
	{
		NavPoint point = m_NavPoints[m_CurrentStep];

		m_Walking = false;
		m_Waiting = true;
		m_WaitTimer = 0.0f;

		if (!string.IsNullOrEmpty(point.m_Animation))
		{
			m_MovingObject.SetAnimation(point.m_Animation);
		}

		if (point.m_Action == NavAction.CoffeeMachine)
		{
			NotificationCenter.DefaultCenter.PostNotification(this, "OnArriveAtCoffeeMachine");
		}

		if (point.m_Interaction != null)
		{
			point.m_Interaction.Activate(false);
		}
		m_Occupied = true;
	}

	/// <summary>
	/// The patrol starts over at step from where the character stands.
	/// </summary>
	private void Restart(int step)
	{
		ReleasePoint();
		m_Left = false;
		m_CurrentStep = step;

		if (m_Started)
		{
			GoToStep(m_CurrentStep);
		}
	}

	#region MovingObject messages
	// Sent by MovingObject at the end of a plain path.
	private void ObjectArrived()
	{
		if (m_Walking && m_NavPoints[m_CurrentStep].m_Action != NavAction.Toilet)
		{
			ArriveAtStep();
		}
	}

	private void ArrivedInToilet()
	{
		if (m_Walking && m_NavPoints[m_CurrentStep].m_Action == NavAction.Toilet)
		{
			ArriveAtStep();
		}
	}
	#endregion

	#region notifications
	/// <summary>
	/// Posted by the MovingObject of a character that drank from a spiked cup: it leaves for its
	/// toilet point, if its patrol has one.
	/// </summary>
	private void OnInfectedByLaxative(NotificationCenter.Notification notif)
	{
		if (notif.sender.gameObject != gameObject)
		{
			return;
		}

		for (int i = 0 ; i < m_NavPoints.Length ; ++i)
		{
			if (m_NavPoints[i].m_Action == NavAction.Toilet)
			{
				Restart(i);
				return;
			}
		}
	}

	/// <summary>
	/// MovingObject leaves a character with a NavPath where it stands, so the patrol starts over
	/// from there.
	/// </summary>
	private void OnGameResetToInitialState()
	{
		Restart(0);
	}

	/// <summary>
	/// The character is back at its checkpoint position and walks on to its current point. A
	/// dizzy one stays down where it is, as MovingObject leaves it, and takes its patrol up from
	/// there.
	/// </summary>
	private void OnGameResetToPreviousState()
	{
		KnockOut ko = GetComponent<KnockOut>();
		SecurityAgent agent = GetComponent<SecurityAgent>();
		if ((ko != null && ko.IsDizzy()) || (agent != null && agent.IsDizzy()))
		{
			m_Left = true;
			m_LeavePosition = transform.position;
			return;
		}

		Restart(m_CurrentStep);
	}
	#endregion
}
