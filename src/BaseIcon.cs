using UnityEngine;

/// <summary>
/// An in-world icon attached to an object (its parent) at an offset. It shows while its object is
/// active: Activate shows it, DeActivate hides it, and it starts hidden.
/// </summary>
[AddComponentMenu("Scripts/Icon/BaseIcon")]
public class BaseIcon : MonoBehaviour
{
	private GameObject m_Parent;

	/// <summary>
	/// The icon is put under the parent, relativePosition world units away from the parent's
	/// position and one unit in front of it, so it follows the parent from then on.
	/// </summary>
	public virtual void Initialize(GameObject parent, Vector2 relativePosition)
	{
		m_Parent = parent;

		transform.parent = parent.transform;
		Vector3 parentPosition = parent.transform.position;
		transform.position = new Vector3(parentPosition.x + relativePosition.x, parentPosition.y + relativePosition.y, parentPosition.z - 1.0f);

		DeActivate();
	}

	public virtual void Activate()
	{
		gameObject.SetActive(true);
	}

	public virtual void DeActivate()
	{
		gameObject.SetActive(false);
	}

	public GameObject GetParent()
	{
		return m_Parent;
	}
}
