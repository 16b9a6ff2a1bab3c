using UnityEngine;

/*
 * The animation event, for the callback of the animation
 */
public class Boss4AnimationEvent : MonoBehaviour
{
	public Boss4			m_Boss;

	/// <summary>
	/// This forwards the animation event name to the boss. Only "EndScan" and "EndRepair" have an
	/// effect.
	/// </summary>
	public void OnEvent(string eventName)
	{
		m_Boss.OnAnimationEvent(eventName);
	}
}
