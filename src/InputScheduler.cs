using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands the frame's input to its listeners (GUI 0, camera 1, interactions 2) in ascending
/// priority, stopping at the first one that consumes it.
/// </summary>
[AddComponentMenu("Scripts/Input/InputScheduler")]
public class InputScheduler : MonoBehaviour
{
	private List<IInputListener> m_Listeners = new List<IInputListener>();

	/// <summary>
	/// Registering the same listener again keeps a single entry.
	/// </summary>
	public void RegisterListener(IInputListener listener)
	{
		if (m_Listeners.Contains(listener))
			return;

		int index = 0;
		while (index < m_Listeners.Count && m_Listeners[index].GetPriority() <= listener.GetPriority())
			++index;

		m_Listeners.Insert(index, listener);
	}

	void Update()
	{
		// Listeners destroyed with their scene drop out.
		m_Listeners.RemoveAll(IsDestroyed);

		foreach (IInputListener listener in m_Listeners.ToArray())
		{
			if (!IsDestroyed(listener) && !listener.ProcessInput())
				break;
		}
	}

	private static bool IsDestroyed(IInputListener listener)
	{
		return (listener as Object) == null;
	}
}
