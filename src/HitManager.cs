/*
 * Spawns hit-effect sprites when notified and tracks them in groups so that each group can be
 * destroyed together. OnAddHit creates one hit sprite under the given parent, adds a second sprite
 * for projectile hits, and stores them as one group in m_HitList. A book hit's group destroys
 * itself when its animation ends, other hits only hide their sprite, and OnEndProjectileHit later
 * destroys a projectile group. Registering with DynamicSave lets both resets destroy every
 * remaining group.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Game/HitManager")]
public class HitManager : MonoBehaviour, IStateObject
{
	public GameObject	m_HitPrefab;
	public GameObject	m_Hit2Prefab;

	public DynamicSave		m_DynamicSave;

	/// <summary>
	/// Each inner list is one hit: one sprite, or two for a projectile hit, kept in insertion
	/// order.
	/// </summary>
	private List<List<GameObject>> m_HitList = new List<List<GameObject>>();
	/// <summary>
	/// Offset of the first sprite from its parent; a projectile's second sprite sits at the
	/// parent's origin instead.
	/// </summary>
	private Vector3 m_LocalPosition = new Vector3(0.0f, 50.0f, -0.1f);

	void	Start()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "OnAddHit");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnEndProjectileHit");

		if (m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)GameObject.FindObjectOfType(typeof(DynamicSave));
		}

		SaveInitialState();
	}
	
	void	OnAddHit(NotificationCenter.Notification notif)
	{
		Transform	parent = (Transform)notif.data["parent"];
		string		hitType = (string)notif.data["hitType"];
		List<GameObject> newHitList = new List<GameObject>();
		
		GameObject		newHit = (GameObject)GameObject.Instantiate(m_HitPrefab);
		newHit.transform.parent = parent;
		newHit.transform.localPosition = m_LocalPosition;
		
		tk2dAnimatedSprite sprite = newHit.GetComponent<tk2dAnimatedSprite>();
		// Only book hits destroy their group when the animation completes; other hits stay hidden
		// until a reset or OnEndProjectileHit.
		if (hitType == "hitBook")
		{
			sprite.animationCompleteDelegate = OnHitEnd;
		}
		else
		{
			sprite.animationCompleteDelegate = OnHitEndHide;
		}
		newHitList.Add(newHit);

		if (hitType == "hitProjectile")
		{
			GameObject		newHit2 = (GameObject)GameObject.Instantiate(m_Hit2Prefab);
			newHit2.transform.parent = parent;
			newHit2.transform.localPosition = Vector3.zero;
			newHitList.Add(newHit2);
		}
		

		m_HitList.Add(newHitList);
	}
	
	void	OnHitEnd(tk2dAnimatedSprite sprite, int clipId)
	{
		// Delete list
		List<GameObject> hit = m_HitList.Find(list => list.Contains(sprite.gameObject));
		m_HitList.Remove(hit);
		foreach (GameObject go in hit)
		{
			Destroy(go);
		}
	}

	void	OnHitEndHide(tk2dAnimatedSprite sprite, int clipId)
	{
		sprite.GetComponent<Renderer>().enabled = false;
	}

	void	OnEndProjectileHit()
	{
		// Delete list: the oldest projectile hit's, the only kind with a second sprite (a reset
		// may have cleared it)
		List<GameObject> hit = m_HitList.Find(list => list.Count == 2);
		if (hit == null)
		{
			return;
		}
		m_HitList.Remove(hit);
		foreach (GameObject go in hit)
		{
			Destroy(go);
		}
	}

	/// <summary>
	/// Saves the initial state.
	/// </summary>
	public void		SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}
	
	/*
	 * SaveState
	 */
	public void		SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
	}
	
	/// <summary>
	/// Resets to initial state.
	/// </summary>
	public void		ResetToInitialState()
	{
		// Destroy is deferred to the end of the frame, so the list is cleared afterwards to drop
		// the stale references.
		foreach (List<GameObject> list in m_HitList)
		{
			foreach (GameObject hit in list)
			{
				Destroy(hit);
			}
		}
		m_HitList.Clear();
	}
	
	/*
	 * ResetToPreviousState
	 */
	public void		ResetToPreviousState()
	{
		foreach (List<GameObject> list in m_HitList)
		{
			foreach (GameObject hit in list)
			{
				Destroy(hit);
			}
		}
		m_HitList.Clear();
	}
}
