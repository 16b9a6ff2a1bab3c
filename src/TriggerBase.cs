using UnityEngine;

/// <summary>
/// Base of the zones the player walks into (dialog, monolog, checkpoint, cutscene, secret room).
/// Every frame the player's position is tested against the trigger's collider; Activate is called
/// once when the player comes in and DeActivate once when the player goes out. m_PlayerIn is set
/// by Activate and cleared by DeActivate; m_IsActivated is left to the subclasses ("already
/// fired"). Reset is called on every game reset (checkpoint reload or retry).
/// </summary>
[AddComponentMenu("Scripts/Trigger/TriggerBase")]
public class TriggerBase : MonoBehaviour
{
	protected bool m_IsActivated = false;
	protected bool m_PlayerIn = false;

	private Collider m_Collider;
	private Transform m_Player;
	// Whether the player was inside at the last test; kept apart from m_PlayerIn because the
	// subclasses that do not call base.Activate never set that one.
	private bool m_PlayerInside = false;

	private void Awake()
	{
		m_Collider = GetComponent<Collider>();
	}

	public virtual void Start()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGamePreReset");
	}

	// Not tied to Start, since some subclasses do not call base.Start().
	private void Update()
	{
		if (m_Player == null)
		{
			GameObject player = GameObject.Find("Perso");
			if (player == null)
			{
				return;
			}
			m_Player = player.transform;
		}

		bool inside = IsPlayerInside();
		if (inside && !m_PlayerInside)
		{
			m_PlayerInside = true;
			Activate();
		}
		else if (!inside && m_PlayerInside)
		{
			m_PlayerInside = false;
			DeActivate();
		}
	}

	/// <summary>
	/// The player's position (its feet) against the collider's box, on the ground plane only: the
	/// depth z of the player and of the trigger are ignored.
	/// </summary>
	private bool IsPlayerInside()
	{
		if (!m_Collider.enabled)
		{
			return false;
		}

		Bounds bounds = m_Collider.bounds;
		Vector3 position = m_Player.position;
		position.z = bounds.center.z;
		return bounds.Contains(position);
	}

	public virtual void Activate()
	{
		m_PlayerIn = true;
	}

	public virtual void DeActivate()
	{
		m_PlayerIn = false;
	}

	/// <summary>
	/// Called on every game reset; the base trigger keeps its state, a subclass re-arms here.
	/// </summary>
	protected virtual void Reset()
	{
	}

	private void OnGamePreReset()
	{
		Reset();
	}
}
