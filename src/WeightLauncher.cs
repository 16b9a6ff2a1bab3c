/*
 * Throws the player's weights at breakable windows. On the first activation it caches the player,
 * the player's grid and every BreakableWindow in the scene; windows created later are never seen.
 * GetTarget picks the window that the icon and Fire both use. GetWeightIcon and Fire rely on that
 * cache, so Activate(true) or Initialize must run before them.
 */
using UnityEngine;
using System.Collections;


public class WeightLauncher
{
	private bool m_IsActivated;
	private bool m_Initialized = false;
	private Transform m_Player;
	private BreakableWindow [] m_Windows;
	private Grid m_Grid;
	
	public bool IsActivated()
	{
		return m_IsActivated;
	}
	
	public void Activate(bool activation)
	{
		// Lookups run only on the first activation, and deactivating keeps them.
		if(activation && !m_Initialized)
		{
			Initialize();
		}
		
		m_IsActivated = activation;
	}
	
	public void Initialize()
	{
		m_Initialized = true;
		
		m_Player = GameObject.Find("Perso").transform;
		m_Grid = m_Player.GetComponent<MovingObject>().m_Grid;
		m_Windows = (BreakableWindow[])Object.FindObjectsOfType(typeof(BreakableWindow));
	}
	
	public string GetWeightIcon()
	{
		return GetTarget() != null ? "Inv_Weight_On" : "Inv_Weight_Off";
	}
	
	/// <summary>
	/// Every weight held goes at the window at once.
	/// </summary>
	public void Fire(int weightCount)
	{
		BreakableWindow target = GetTarget();
		if(target == null)
		{
			return;
		}
		
		m_Player.GetComponent<MovingObject>().PlayShootAnimation(ProjectileLauncher.GetAngle(m_Player.position, target.GetCollisionPoint()));
		target.Hit(weightCount);
		
		// The window is the sender of each notification, and one item is removed per weight
		// thrown.
		for(int i = 0; i < weightCount; i++)
		{
			Hashtable item = new Hashtable();
			item.Add("itemName", "Inv_Weight");
			NotificationCenter.DefaultCenter.PostNotification(target, "OnRemoveItemFromInventory", item);
		}
	}
	
	/// <summary>
	/// The nearest window not broken whose collision point is within the projectile's range with a
	/// clear line, or null.
	/// </summary>
	private BreakableWindow GetTarget()
	{
		Vector3 playerPosition = m_Player.position;
		playerPosition.z = 0f;
		
		BreakableWindow target = null;
		// This starts at the squared projectile range and is passed by ref, so each window is
		// tested against whatever IsNearer left there.
		float smallestDist = GameParameters.Params.m_MOProjectileDistance * GameParameters.Params.m_MOProjectileDistance;
		
		foreach(BreakableWindow window in m_Windows)
		{
			if(window != null && !window.IsBroken() && ProjectileLauncher.IsNearer(m_Grid, playerPosition, window.GetCollisionPoint(), ref smallestDist))
			{
				target = window;
			}
		}
		
		return target;
	}
}
