using System.Collections;

using UnityEngine;

/*
 * The boss4's robot manager
 */
public class BrokenRobot : MonoBehaviour
{
	// The robot info
	public HelicopterGenerator.HelicopterColor		m_Color;
	
	// A referenece to the other state of the robot
	public GameObject								m_RepairedVersion;
	
	// If the robot have to stop, and how much time
	private bool									m_IsStopped = false;

	// Is the robot repaired yet?
	private bool									m_IsRepaired = false;

	private void Start()
	{
	}
	
	private void Update()
	{
	}

	/// <summary>
	/// This undoes Repair, so a robot reused by the launch cycle starts broken again.
	/// </summary>
	public void Init()
	{
		// Reinit variables
		m_IsStopped = false;
		m_IsRepaired = false;

		// Reset rendering
		GetComponent<Renderer>().enabled = true;
		m_RepairedVersion.SetActive(false);
	}

	public bool IsRepaired()
	{
		return m_IsRepaired;
	}
	
	/// <summary>
	/// The stop notification carries this robot under "robot". The restart notification carries no
	/// data.
	/// </summary>
	public void Stop(bool stopped)
	{
		m_IsStopped = stopped;
		if(m_IsStopped)
		{
			Hashtable data = new Hashtable();
			data.Add("robot", this);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRobotStopped", data);
		}
		else
		{
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRobotRestarted");
		}
	}

	/// <summary>
	/// The broken sprite is hidden and the repaired object shown. Init reverses this swap.
	/// </summary>
	public void Repair()
	{
		m_IsRepaired = true;

		GetComponent<Renderer>().enabled = false;
		m_RepairedVersion.SetActive(true);
	}

	public HelicopterGenerator.HelicopterColor GetColor()
	{
		return m_Color;
	}
}
