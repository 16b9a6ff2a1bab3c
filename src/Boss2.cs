using UnityEngine;
using System.Collections;

/// <summary>
/// The boss of world 2, in the server room (on the same object as its MovingObject and
/// VisionCone). A cutscene walks it to the server the player hit, then has it check that server's
/// screen, turned to m_CheckScreenAngle. Only while it checks the screen can the book reach it;
/// knocked out, it plays m_KOCutscene. A checkpoint reload puts it back where and as it was.
/// </summary>
[AddComponentMenu("Scripts/Characters/Boss2")]
public class Boss2 : MonoBehaviour
{
	public enum Boss2State
	{
		BOSS2_IDLE,
		BOSS2_MOVETOSERVER,
		BOSS2_CHECKSCREEN,
		BOSS2_KO
	}

	public Transform	m_ServerHit;				// Where the boss stands to check the hit server
	public float		m_CheckScreenAngle = 180.0f;	// Its facing while checking the screen (180 looks up)
	public USSequencer	m_KOCutscene;				// Played once the book has knocked it out

	private Boss2State	m_State = Boss2State.BOSS2_IDLE;
	private Boss2State	m_PreviousState = Boss2State.BOSS2_IDLE;
	private Vector3		m_PreviousPosition;

	private MovingObject m_MovingObject;
	private VisionCone	m_VisionCone;

	private void Start()
	{
		m_MovingObject = GetComponent<MovingObject>();
		m_VisionCone = GetComponent<VisionCone>();

		NotificationCenter.DefaultCenter.AddObserver(this, "OnCheckPoint");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
	}

	public Boss2State GetState()
	{
		return m_State;
	}

	/// <summary>
	/// Within the book's reach, on the ground plane (the position is given with z cleared).
	/// </summary>
	public bool IsClose(Vector3 position)
	{
		Vector3 myPosition = transform.position;
		myPosition.z = 0.0f;
		return (myPosition - position).sqrMagnitude <= GameParameters.Params.m_KORadius * GameParameters.Params.m_KORadius;
	}

	public void Hit()
	{
		m_State = Boss2State.BOSS2_KO;
		m_MovingObject.HitByBook();
		// Knocked out, it sees no more (its sight knows the guards' knock-outs, not the boss's).
		m_VisionCone.enabled = false;

		Hashtable data = new Hashtable();
		data.Add("parent", transform);
		data.Add("hitType", "hitBook");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnAddHit", data);
	}

	/// <summary>
	/// The walk's end posts OnCutsceneEvent with onFinished as the event.
	/// </summary>
	public void MoveBossToServerHit(string onFinished)
	{
		m_State = Boss2State.BOSS2_MOVETOSERVER;
		m_MovingObject.CutsceneMoveCharacter(m_ServerHit.position, onFinished);
	}

	public void Boss2CheckScreen()
	{
		m_State = Boss2State.BOSS2_CHECKSCREEN;
		m_MovingObject.Orient(m_CheckScreenAngle);
	}

	/// <summary>
	/// Sent by MovingObject when the hit clip ends and the boss is down.
	/// </summary>
	private void OnPNJKO()
	{
		if (m_KOCutscene != null)
		{
			NotificationCenter.DefaultCenter.PostNotification(this, "OnStartCutscene");
			m_KOCutscene.SetPlaybackTime(0.0f);
			m_KOCutscene.Play();
		}
		else
		{
			Debug.LogWarning("No KO cutscene attached to Boss 2");
		}
	}

	private void OnCheckPoint()
	{
		m_PreviousState = m_State;
		m_PreviousPosition = transform.position;
	}

	private void OnGameResetToInitialState()
	{
		m_State = Boss2State.BOSS2_IDLE;
		m_VisionCone.enabled = true;
	}

	/// <summary>
	/// Comes after every object's reset, which took the boss back to its start: past the idle
	/// state, it is put back where the checkpoint found it.
	/// </summary>
	private void OnGameResetToPreviousState()
	{
		m_State = m_PreviousState;
		m_VisionCone.enabled = (m_State != Boss2State.BOSS2_KO);

		if (m_State == Boss2State.BOSS2_CHECKSCREEN)
		{
			transform.position = m_PreviousPosition;
			m_MovingObject.Orient(m_CheckScreenAngle);
		}
		else if (m_State == Boss2State.BOSS2_KO)
		{
			transform.position = m_PreviousPosition;
			m_MovingObject.SetStopped(true);
			m_MovingObject.SetAnimation("Hit-Stand_000");
		}
	}
}
