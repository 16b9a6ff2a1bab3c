using UnityEngine;
using System.Collections;

/// <summary>
/// The level's toy: the player who comes to it finds it (OnToyFound, which the GameManager records
/// in the profile), and it goes from the floor. A toy found on an earlier play is gone at load.
/// </summary>
[AddComponentMenu("Scripts/Interaction/ToyInteraction")]
public class ToyInteraction : InteractionBase
{
	public GameManager m_GameManager;

	public override void Start()
	{
		base.Start();

		if (m_GameManager == null)
		{
			m_GameManager = (GameManager)FindObjectOfType(typeof(GameManager));
		}
		gameObject.SetActive(!m_GameManager.IsToyFound());
	}

	public override Vector2 GetActualInteractivePoint()
	{
		return transform.position;
	}

	public override void OnEnter(MovingObject obj)
	{
		if (!m_IsEnabled || obj.name != "Perso") return;

		NotificationCenter.DefaultCenter.PostNotification(this, "OnToyFound");
		gameObject.SetActive(false);
	}
}
