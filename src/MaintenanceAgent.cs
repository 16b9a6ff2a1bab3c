using UnityEngine;

/// <summary>
/// The maintenance agent (on the same object as its MovingObject). The darkness does not surprise
/// it: when an electrical panel cuts the power it walks to m_PanelPosition, works on the panel for
/// m_MATimeAtPanel, brings the power back (the panel's DeActivate) and walks back to where it was.
/// </summary>
[AddComponentMenu("Scripts/Characters/MaintenanceAgent")]
public class MaintenanceAgent : MonoBehaviour
{
	public Transform m_PanelPosition;	// Where the agent stands to repair the electrical panel

	private enum State
	{
		Idle,
		GoingToPanel,
		AtPanel
	}

	private State m_State = State.Idle;
	private float m_Timer = 0.0f;
	private InteractionBase m_Panel;
	private Vector3 m_ReturnPosition;

	private MovingObject m_MovingObject;
	private VisionCone m_VisionCone;
	private TimeManager m_TimeManager;

	private void Start()
	{
		m_MovingObject = GetComponent<MovingObject>();
		m_VisionCone = GetComponent<VisionCone>();
		m_TimeManager = FindObjectOfType(typeof(TimeManager)) as TimeManager;

		NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateDarkness");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
	}

	private void Update()
	{
		if (m_State != State.AtPanel)
		{
			return;
		}

		// A suspicious agent keeps watching the player; the repair waits.
		if (m_VisionCone != null && (m_VisionCone.IsSuspicious() || m_VisionCone.IsGameOver()))
		{
			return;
		}

		m_Timer += m_TimeManager.GetDeltaTime();
		if (m_Timer >= GameParameters.Params.m_MATimeAtPanel)
		{
			m_State = State.Idle;
			// A panel already back on is left as it is.
			m_Panel.DeActivate(false);

			GridPath path = m_MovingObject.GetGrid().ComputePath(transform.position, m_ReturnPosition);
			if (path != null)
			{
				m_MovingObject.Move(path);
			}
		}
	}

	/// <summary>
	/// Posted by the electrical panel whose power was cut.
	/// </summary>
	private void OnActivateDarkness(NotificationCenter.Notification notif)
	{
		if (m_State != State.Idle)
		{
			return;
		}

		GridPath path = m_MovingObject.GetGrid().ComputePath(transform.position, m_PanelPosition.position);
		if (path == null)
		{
			return;
		}

		m_Panel = notif.sender.GetComponent<InteractionBase>();
		m_ReturnPosition = transform.position;

		NavPath navpath = GetComponent<NavPath>();
		if (navpath != null)
		{
			navpath.LeaveNavPoint(navpath.GetCurrentStep());
		}

		m_State = State.GoingToPanel;
		m_MovingObject.MoveToElectricalPanel(path);
	}

	/// <summary>
	/// Sent by MovingObject on arrival at the panel, where it plays the action clip.
	/// </summary>
	private void ArrivedAtPanel()
	{
		m_State = State.AtPanel;
		m_Timer = 0.0f;
	}

	/// <summary>
	/// The agent is put back by its MovingObject's reset, the power by the panel's.
	/// </summary>
	private void OnGameResetToInitialState()
	{
		m_State = State.Idle;
	}

	private void OnGameResetToPreviousState()
	{
		m_State = State.Idle;
	}
}
