using UnityEngine;

/// <summary>
/// An object the player drops onto a conveyor belt (bomb, decoy); the belt carries it and lets it
/// fall at its end. It is made during play, not part of the level, so any reset (retry or
/// checkpoint reload) takes it out of the level again, together with its own state objects.
/// </summary>
[AddComponentMenu("Scripts/Interaction/FallingObject")]
public class FallingObject : MonoBehaviour, IStateObject
{
	/// <summary>
	/// Set by whoever drops the object: the id of the belt carrying it, and the level's DynamicSave.
	/// </summary>
	public int m_ConveyorBeltID;
	public DynamicSave m_DynamicSave;

	private bool m_ToRemove = false;

	void Start()
	{
		if (m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}

		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");

		SaveInitialState();
	}

	/// <summary>
	/// The removal waits for the end of the DynamicSave's reset loop, which these two
	/// notifications follow: the object's state objects (this one and its MovingObject) leave the
	/// DynamicSave, then the object goes.
	/// </summary>
	private void OnGameResetToInitialState()
	{
		Remove();
	}

	private void OnGameResetToPreviousState()
	{
		Remove();
	}

	private void Remove()
	{
		if (!m_ToRemove)
		{
			return;
		}

		foreach (Component component in GetComponents<Component>())
		{
			if (component is IStateObject)
			{
				m_DynamicSave.RemoveStateObject((IStateObject)component);
			}
		}

		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	#region Save

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}

	/// <summary>
	/// Nothing to keep: a checkpoint reload removes the object like a retry does.
	/// </summary>
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
	}

	public void ResetToInitialState()
	{
		m_ToRemove = true;
	}

	public void ResetToPreviousState()
	{
		m_ToRemove = true;
	}

	#endregion
}
