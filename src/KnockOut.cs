using UnityEngine;
using System.Collections;

/// <summary>
/// An NPC the book can knock out (on the same object as its MovingObject and VisionCone). Hit, it
/// plays its hit clip; once down (OnPNJKO) it stays dizzy for m_KODizzyTime, then gets up and
/// goes on with what it was doing. A checkpoint reload leaves a dizzy NPC down; a retry of the
/// level wakes it.
/// </summary>
[AddComponentMenu("Scripts/Characters/KnockOut")]
public class KnockOut : MonoBehaviour
{
	private MovingObject m_MovingObject;
	private TimeManager m_TimeManager;

	private bool m_IsDizzy = false;
	private float m_DizzyTimer = -1.0f;	// Time spent down, -1 while standing or falling

	private void Start()
	{
		m_MovingObject = GetComponent<MovingObject>();
		m_TimeManager = FindObjectOfType(typeof(TimeManager)) as TimeManager;

		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
	}

	private void Update()
	{
		if (m_DizzyTimer >= 0.0f)
		{
			m_DizzyTimer += m_TimeManager.GetDeltaTime();
			if (m_DizzyTimer >= GameParameters.Params.m_KODizzyTime)
			{
				m_DizzyTimer = -1.0f;
				m_IsDizzy = false;
				m_MovingObject.RecoverFromHitByBook();
			}
		}
	}

	public bool IsDizzy()
	{
		return m_IsDizzy;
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

	public bool IsSeated()
	{
		return m_MovingObject.IsSeated();
	}

	/// <summary>
	/// Dizzy from the hit on, so the book does not pick it again while it falls.
	/// </summary>
	public void Hit()
	{
		m_IsDizzy = true;
		m_MovingObject.HitByBook();

		Hashtable data = new Hashtable();
		data.Add("parent", transform);
		data.Add("hitType", "hitBook");
		NotificationCenter.DefaultCenter.PostNotification(this, "OnAddHit", data);
	}

	/// <summary>
	/// Sent by MovingObject when the hit clip ends and the NPC is down.
	/// </summary>
	private void OnPNJKO()
	{
		m_DizzyTimer = 0.0f;
	}

	private void OnGameResetToInitialState()
	{
		m_IsDizzy = false;
		m_DizzyTimer = -1.0f;
	}

	/// <summary>
	/// Comes after every object's reset: a dizzy NPC kept its place, and is put down again.
	/// </summary>
	private void OnGameResetToPreviousState()
	{
		if (m_IsDizzy)
		{
			m_MovingObject.SetStopped(true);
			m_MovingObject.SetAnimation("Hit-Stand_000");
			if (m_DizzyTimer < 0.0f)
			{
				m_DizzyTimer = 0.0f;
			}
		}
	}
}
