using UnityEngine;
using System.Collections;


public class ProjectileLauncher
{
	private bool m_IsActivated;
	private bool m_Initialized = false;
	private Transform m_Player;
	private MovingObject [] m_Characters;
	private Grid m_Grid;
	
	public bool IsActivated()
	{
		return m_IsActivated;
	}
	
	public void Activate(bool activation)
	{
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
		m_Characters = (MovingObject[])Object.FindObjectsOfType(typeof(MovingObject));
	}
	
	public string GetProjectileIcon()
	{
		return GetTarget() != null ? "Inv_Projectile_On" : "Inv_Projectile_Off";
	}
	
	public void Fire()
	{
		MovingObject target = GetTarget();
		if(target == null)
		{
			return;
		}
		
		m_Player.GetComponent<MovingObject>().PlayShootAnimation(GetAngle(m_Player.position, target.transform.position));
		target.HitByProjectile(GetAngle(target.transform.position, m_Player.position));
		
		Hashtable data = new Hashtable();
		data.Add("parent", target.transform);
		data.Add("hitType", "hitProjectile");
		NotificationCenter.DefaultCenter.PostNotification(target, "OnAddHit", data);
		
		Hashtable item = new Hashtable();
		item.Add("itemName", "Inv_Projectile");
		NotificationCenter.DefaultCenter.PostNotification(target, "OnRemoveItemFromInventory", item);
	}
	
	/// <summary>
	/// The nearest character other than the player within the projectile's range and with a clear
	/// line, or null.
	/// </summary>
	private MovingObject GetTarget()
	{
		Vector3 playerPosition = m_Player.position;
		playerPosition.z = 0f;
		
		MovingObject target = null;
		float smallestDist = GameParameters.Params.m_MOProjectileDistance * GameParameters.Params.m_MOProjectileDistance;
		
		foreach(MovingObject character in m_Characters)
		{
			if(character != null && character.transform != m_Player && IsNearer(m_Grid, playerPosition, character.transform.position, ref smallestDist))
			{
				target = character;
			}
		}
		
		return target;
	}
	
	/// <summary>
	/// The angle from straight down of the direction from one point to the other, made clockwise
	/// 0..360 by mirroring when it goes to the right, as MovingObject turns.
	/// </summary>
	public static float GetAngle(Vector3 from, Vector3 to)
	{
		Vector3 direction = to - from;
		direction.z = 0f;
		float angle = Vector2.Angle(- Vector2.up, direction.normalized);
		if(direction.x > 0)
		{
			angle = 360 - angle;
		}
		return angle;
	}
	
	/// <summary>
	/// Whether a point is within the projectile's range of the player with a clear line, and nearer
	/// than the nearest so far (a squared distance, that it then takes).
	/// </summary>
	public static bool IsNearer(Grid grid, Vector3 playerPosition, Vector3 point, ref float smallestDist)
	{
		point.z = 0f;
		float squareMag = (point - playerPosition).sqrMagnitude;
		if(squareMag <= smallestDist && !grid.CheckOcclusion(playerPosition, point))
		{
			smallestDist = squareMag;
			return true;
		}
		return false;
	}
}
