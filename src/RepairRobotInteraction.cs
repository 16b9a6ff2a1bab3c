using UnityEngine;
using System.Collections;

/// <summary>
/// The place beside Boss 4's scanner where the player repairs a robot: while a robot stands
/// stopped there (OnRobotStopped) and the player is in range, the drop of the robot's colour can
/// be used from the inventory. Using it spends the drop and asks the boss to repair the robot
/// (OnRepairRobot). The robot going on (OnRobotRestarted) ends it.
/// </summary>
[AddComponentMenu("Scripts/Interaction/RepairRobotInteraction")]
public class RepairRobotInteraction : InteractionBase
{
	// The drop of each colour, in the order of HelicopterGenerator.HelicopterColor.
	private static readonly string[] s_Drops = { "Inv_Drop_G", "Inv_Drop_R", "Inv_Drop_Y" };

	private BrokenRobot m_Robot;
	private bool m_PlayerIn;

	public override void Start()
	{
		base.Start();

		NotificationCenter.DefaultCenter.AddObserver(this, "OnRobotStopped");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRobotRestarted");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
	}

	public override Vector2 GetActualInteractivePoint()
	{
		return transform.position;
	}

	public override void OnEnter(MovingObject obj)
	{
		if (obj.name != "Perso") return;

		m_PlayerIn = true;
		ShowDrop("OnActivateInventoryItem");
	}

	public override void OnExit(MovingObject obj)
	{
		if (obj.name != "Perso") return;

		ShowDrop("OnDeactivateInventoryItem");
		m_PlayerIn = false;
	}

	private void OnRobotStopped(NotificationCenter.Notification notif)
	{
		m_Robot = (BrokenRobot)notif.data["robot"];
		ShowDrop("OnActivateInventoryItem");
	}

	private void OnRobotRestarted()
	{
		ShowDrop("OnDeactivateInventoryItem");
		m_Robot = null;
	}

	// A reset sends the robots from the belt's start again: none stands stopped.
	private void OnGameResetToInitialState()
	{
		m_Robot = null;
	}

	private void OnGameResetToPreviousState()
	{
		m_Robot = null;
	}

	private void ShowDrop(string notification)
	{
		if (m_Robot == null || !m_PlayerIn) return;

		Hashtable data = new Hashtable();
		data.Add("itemName", s_Drops[(int)m_Robot.GetColor()]);
		NotificationCenter.DefaultCenter.PostNotification(this, notification, data);
	}

	private void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{
		if (!m_IsEnabled || !m_PlayerIn || m_Robot == null || m_Robot.IsRepaired()) return;

		string itemName = (string)notif.data["itemName"];
		if (itemName != s_Drops[(int)m_Robot.GetColor()]) return;

		Hashtable ht = new Hashtable();
		ht.Add("itemName", itemName);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", ht);

		Hashtable data = new Hashtable();
		data.Add("robot", m_Robot);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnRepairRobot", data);
	}
}
