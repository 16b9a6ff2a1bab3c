using UnityEngine;
using System.Collections;

/// <summary>
/// The drop a drone leaves where a force shield destroyed it (ForceShield.m_Drop): the player who
/// comes to it takes it into the inventory (OnAddItemToInventory), and it goes from the floor.
/// </summary>
[AddComponentMenu("Scripts/Interaction/DropInteraction")]
public class DropInteraction : InteractionBase
{
	// The inventory item it gives: Inv_Drop_G, Inv_Drop_R or Inv_Drop_Y.
	public string m_ItemName;

	public override Vector2 GetActualInteractivePoint()
	{
		return transform.position;
	}

	public override void OnEnter(MovingObject obj)
	{
		if (!m_IsEnabled || obj.name != "Perso") return;

		Hashtable data = new Hashtable();
		data.Add("itemName", m_ItemName);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnAddItemToInventory", data);

		gameObject.SetActive(false);
	}
}
