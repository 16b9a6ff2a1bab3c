/*
 * Moves an object by a fraction of the camera's travel since the recorded start: with coef 0.1, a
 * camera 50 units to the right moves it 5; z is pinned at 10.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
	private Vector3 m_OriginalPosition;

	private Vector3 m_OriginalCameraPosition;

	public float m_ParallaxCoef = 0.1f;

	public void Awake()
	{
		this.m_OriginalPosition = base.transform.position;
	}

	public void SetOriginalCameraPosition(Vector3 cameraPos)
	{
		this.m_OriginalCameraPosition = cameraPos;
	}

	public void UpdateParallax(Vector3 cameraPos)
	{
		Vector3 offset = cameraPos - this.m_OriginalCameraPosition;
		offset *= this.m_ParallaxCoef;
		Vector3 position = this.m_OriginalPosition + offset;
		position.z = 10f;
		base.transform.position = position;
	}
}
