using UnityEngine;

/*
 * The animation event, for the callback of the animation
 */
public class TrashBomb : MonoBehaviour
{
	public Trash			m_Trash;

	/// <summary>
	/// Animation events reach the Trash through this component on the bomb object.
	/// </summary>
	public void OnBombEnd()
	{
		m_Trash.OnBombEnd();
	}
}
