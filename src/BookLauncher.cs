/*
 * Implements the book inventory tool, set up on the first Activate(true) by caching the player,
 * its grid, every KnockOut and one Boss2. GetBookIcon returns "Inv_Book_On" in two cases: a
 * KnockOut is close, unseated, not dizzy and has CheckOcclusion false, or the boss is close, has
 * CheckOcclusion false and is in its check-screen state. Fire strikes the nearest non-dizzy
 * KnockOut, or the boss when no KnockOut is found, after turning the player to one of four aligned
 * angles.
 */
using UnityEngine;
using System.Xml.Serialization;


public class BookLauncher
{
	private bool m_IsActivated;
	private bool m_Initialized = false;
	private bool m_IsEnable;
	private Transform m_Player;
	private KnockOut [] m_KnockOuts;
	private Boss2 m_Boss;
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
		m_IsEnable = true;
		
		m_Player = GameObject.Find("Perso").transform;
		m_Grid = m_Player.GetComponent<MovingObject>().m_Grid;
		m_KnockOuts = (KnockOut[])Object.FindObjectsOfType(typeof(KnockOut));
		m_Boss = (Boss2)Object.FindObjectOfType(typeof(Boss2));
	}
	
	public string GetBookIcon()
	{
		Vector3 playerPosition = m_Player.position;
		playerPosition.z = 0f;
		
		foreach(KnockOut ko in m_KnockOuts)
		{
			if(ko.IsDizzy())
			{
				continue;
			}
			
			if(ko.IsClose(playerPosition) && !ko.IsSeated())
			{
				if(!m_Grid.CheckOcclusion(playerPosition, ko.transform.position))
				{
					return "Inv_Book_On";
				}
				continue;
			}
		}
		
		if(m_Boss != null && m_Boss.GetState() == Boss2.Boss2State.BOSS2_CHECKSCREEN && m_Boss.IsClose(playerPosition) && !m_Grid.CheckOcclusion(playerPosition, m_Boss.transform.position) )
		{
			return "Inv_Book_On";
		}
		
		return "Inv_Book_Off";
	}
	
	public void Fire()
	{
		Vector3 playerPosition = m_Player.position;
		playerPosition.z = 0f;
		
		Vector3 current;
		
		KnockOut targetKnockOut = null;
		// Squared distances are compared against this value, so a KnockOut 1000 units away or
		// farther is never chosen.
		float smallestDist = 1000000;
		
		foreach(KnockOut ko in m_KnockOuts)
		{
			if(ko.IsDizzy())
			{
				continue;
			}
			current = ko.transform.position;
			current.z = 0;
			float squareMag = (current - playerPosition).sqrMagnitude;
			if(squareMag < smallestDist)
			{
				smallestDist = squareMag;
				targetKnockOut = ko;
			}
		}
		
		// The boss fallback checks neither the boss's state nor its distance.
		if(targetKnockOut != null || m_Boss != null)
		{
			Vector3 direction;
			if (targetKnockOut != null)
			{
				direction = targetKnockOut.transform.position - playerPosition;
			}
			else
			{
				direction = m_Boss.transform.position - playerPosition;
			}
			
			// Measures the angle from straight down and mirrors it for targets on the right. A
			// target directly right gives 90 and then 270; directly left gives 90, above gives
			// 180, below gives 0.
			float angle = Vector2.Angle(- Vector2.up, direction.normalized);
			if(direction.x > 0)
			{
				angle = 360 - angle;
			}
			
			// Angles in (315, 360] or [0, 45] keep the default of 0.
			int angleAligned = 0;
			
			if(angle > 45 && angle <= 135)
			{
				angleAligned = 90;
			}
			else if(angle > 135 && angle <= 225)
			{
				angleAligned = 180;
			}
			else if(angle > 225 && angle <= 315)
			{
				angleAligned = 270;
			}
			
			m_Player.GetComponent<MovingObject>().PlayHitAnimation(angleAligned);
			
			if(targetKnockOut != null)
			{
				targetKnockOut.Hit();
			}
			else 
			{
				m_Boss.Hit();
			}
			
			NotificationCenter.DefaultCenter.PostNotification(targetKnockOut, "OnBookHit");
			
			SoundHelper.PlayFXSound(m_Player, SoundType.FXSoundType.FX_IG_HIT_WITH_BOOK, false);
		}
	}
	
	public void Enable(bool enable)
	{
		m_IsEnable = enable;
	}
	
	public bool IsEnable()
	{
		return m_IsEnable;
	}
}
