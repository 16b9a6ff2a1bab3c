using UnityEngine;

/*
 * The class of the vision cone of the Boss 3 ovens
 * It is a scripted version of the vvision cone of the camera
 */
public class OvenVisionCone : MonoBehaviour
{
	public float	m_Angle;
	public float	m_Radius;

	private bool	m_IsOvenOpened;

	private void Start()
	{
		Material mat = (Material)Resources.Load("PathMaterial");
	}

	private void Update()
	{
	}

	public void Open()
	{
		// Allow us to check the detection
		m_IsOvenOpened = true;
	}

	public void Close()
	{
		// Stop checking the detection
		m_IsOvenOpened = false;
	}

	/// <summary>
	/// A closed oven never detects. The radius test compares squared lengths, so no square root is
	/// taken.
	/// </summary>
	public bool IsInside(Vector3 pos)
	{	
		// Check if the oven is opened
		if(!m_IsOvenOpened)
		{
			return false;
		}

		// Check if inside the circle
		Vector3 diff = pos - transform.position;
		if(diff.sqrMagnitude > m_Radius * m_Radius)
		{
			return false;
		}
		
		// Check if inside the parabol
		float angle = Mathf.Abs(Vector2.Angle(diff, -Vector2.up));
		if(angle > m_Angle / 2.0f)
		{
			return false;
		}
		
		return true;
	}
}
