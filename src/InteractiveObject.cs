using UnityEngine;

/// <summary>
/// Something on a floor the player can walk to and use. A click on its collider (on a child of
/// this object) walks the player to its interactive point, the object's position plus
/// m_InteractivePosition. While the player of its floor stands within m_Radius of that point, the
/// interactions on this object get OnEnter, then OnStay every frame, and OnExit when the player
/// leaves; they get them even when disabled.
/// </summary>
[AddComponentMenu("Scripts/Interaction/InteractiveObject")]
public class InteractiveObject : MonoBehaviour
{
	public Floor m_Floor = null;
	public Vector3 m_InteractivePosition = Vector3.zero;
	public float m_Radius = 32.0f;

	// The click target; when not set, the first collider found on a child that is not an icon.
	public Collider m_Collider = null;
	public InteractionManager m_InteractionManager = null;

	private Grid m_Grid = null;
	private MovingObject m_PlayerInside = null;

	private void Start()
	{
		if (m_Floor == null)
		{
			m_Floor = GetComponentInParent<Floor>();
		}

		m_Grid = m_Floor.GetComponentInChildren<Grid>();

		if (m_InteractionManager == null)
		{
			m_InteractionManager = FindObjectOfType(typeof(InteractionManager)) as InteractionManager;
		}

		// InteractionManager finds this object as the parent of the collider it hit. The icons put
		// under this object have colliders of their own and are passed over.
		if (m_Collider == null)
		{
			for (int i = 0 ; i < transform.childCount && m_Collider == null ; ++i)
			{
				Transform child = transform.GetChild(i);
				if (child.GetComponent<BaseIcon>() == null)
				{
					m_Collider = child.GetComponent<Collider>();
				}
			}
		}

		if (m_Collider != null)
		{
			m_InteractionManager.AddInteractionCollider(m_Collider);
		}
	}

	private void Update()
	{
		// The grid knows the player only while the player walks on this floor.
		MovingObject player = m_Grid.GetPlayer();

		bool inside = false;
		if (player != null)
		{
			Vector2 offset = player.transform.position - GetInteractivePoint();
			inside = offset.sqrMagnitude <= m_Radius * m_Radius;
		}

		if (inside)
		{
			if (m_PlayerInside == null)
			{
				m_PlayerInside = player;
				foreach (InteractionBase interaction in GetComponents<InteractionBase>())
				{
					interaction.OnEnter(player);
				}
			}
			else
			{
				foreach (InteractionBase interaction in GetComponents<InteractionBase>())
				{
					interaction.OnStay(player);
				}
			}
		}
		else if (m_PlayerInside != null)
		{
			MovingObject leaving = m_PlayerInside;
			m_PlayerInside = null;
			foreach (InteractionBase interaction in GetComponents<InteractionBase>())
			{
				interaction.OnExit(leaving);
			}
		}
	}

	public Vector3 GetInteractivePoint()
	{
		return transform.position + m_InteractivePosition;
	}

	/// <summary>
	/// Asks the interaction on this object; an object without one can always be walked to.
	/// </summary>
	public bool IsActivable()
	{
		InteractionBase interaction = GetComponent<InteractionBase>();
		return interaction == null || interaction.IsActivable();
	}

	/// <summary>
	/// Puts the object at position, keeping its depth; its click collider and presence zone follow.
	/// </summary>
	public void MoveTo(Vector3 position)
	{
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}
}
