/*
 * Models a breakable window with three looks, kept by switching renderers on itself, on a damaged
 * object, and on two broken objects plus the first broken object's children. Hit moves the window
 * to Damaged or Broken and removes the matching collider zones from the grid, and the two reset
 * methods put those zones back and restore the renderers. Start registers the window with a
 * DynamicSave as a state object. SaveState then snapshots the state, ResetToPreviousState rolls
 * back to that snapshot, and ResetToInitialState forces Normal.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Decor/BreakableWindow")]
public class BreakableWindow : MonoBehaviour, IStateObject
{
	/// <summary>
	/// Collider zones follow the state: the window's own zone is in the grid only while Normal, and
	/// the damaged object's zone stays until Broken.
	/// </summary>
	private enum WindowState
	{
		Normal,
		Damaged,
		Broken
	}

	private class State
	{
		public BreakableWindow.WindowState m_State;
	}

	public Vector3 m_RelativeCollisionPoint;

	public GameObject m_DamagedVersion;

	public GameObject m_BrokenVersion;

	public GameObject m_BrokenVersion2;

	public DynamicSave m_DynamicSave;

	private BreakableWindow.WindowState m_State;

	private Grid m_Grid;

	/// <summary>
	/// The snapshot written by SaveState; ResetToPreviousState reads it, so SaveState must have run
	/// first.
	/// </summary>
	private BreakableWindow.State m_PreviousState;

	public void Start()
	{
		// The grid is searched under the grandparent, then under the great-grandparent if none was
		// found.
		this.m_Grid = this.transform.parent.parent.GetComponentInChildren<Grid>();
		if (this.m_Grid == null)
		{
			this.m_Grid = this.transform.parent.parent.parent.GetComponentInChildren<Grid>();
		}
		if (this.m_DynamicSave == null)
		{
			this.m_DynamicSave = (DynamicSave)UnityEngine.Object.FindObjectOfType(typeof(DynamicSave));
		}
		// All alternate looks start hidden so only the intact window renders.
		this.m_DamagedVersion.GetComponent<Renderer>().enabled = false;
		this.m_BrokenVersion.GetComponent<Renderer>().enabled = false;
		this.m_BrokenVersion2.GetComponent<Renderer>().enabled = false;
		for (int i = 0; i < this.m_BrokenVersion.transform.childCount; i++)
		{
			this.m_BrokenVersion.transform.GetChild(i).GetComponent<Renderer>().enabled = false;
		}
		this.SaveInitialState();
	}

	public void Update()
	{
	}

	public Vector3 GetCollisionPoint()
	{
		return this.transform.position + this.m_RelativeCollisionPoint;
	}

	public bool IsBroken()
	{
		return this.m_State == BreakableWindow.WindowState.Broken;
	}

	/// <summary>
	/// weightCount below 3 damages and 3 or more breaks. Weight 2 on a Normal window makes it
	/// Damaged; another weight 2 leaves it Damaged and only replays the sound; weight 3 then breaks
	/// it. A heavy hit on an already broken window redoes the broken setup and posts OnBookHit
	/// again.
	/// </summary>
	public void Hit(int weightCount)
	{
		if (weightCount < 3)
		{
			if (this.m_State == BreakableWindow.WindowState.Normal)
			{
				this.m_State = BreakableWindow.WindowState.Damaged;
				this.GetComponent<Renderer>().enabled = false;
				this.m_DamagedVersion.GetComponent<Renderer>().enabled = true;
				this.RemoveCollider(base.gameObject);
			}
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_WINDOW_DAMAGED, false);
		}
		else
		{
			// From Damaged the window's own zone is already gone, so it is removed only when
			// breaking straight from Normal.
			if (this.m_State == BreakableWindow.WindowState.Normal)
			{
				this.GetComponent<Renderer>().enabled = false;
				this.RemoveCollider(base.gameObject);
			}
			this.m_State = BreakableWindow.WindowState.Broken;
			this.m_DamagedVersion.GetComponent<Renderer>().enabled = false;
			this.RemoveCollider(this.m_DamagedVersion);
			this.m_BrokenVersion.GetComponent<Renderer>().enabled = true;
			this.m_BrokenVersion2.GetComponent<Renderer>().enabled = true;
			for (int i = 0; i < this.m_BrokenVersion.transform.childCount; i++)
			{
				this.m_BrokenVersion.transform.GetChild(i).GetComponent<Renderer>().enabled = true;
			}
			NotificationCenter.DefaultCenter.PostNotification(this, "OnBookHit");
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_WINDOW_BROKEN, false);
		}
	}

	private void RemoveCollider(GameObject obj)
	{
		Item item = obj.GetComponent<Item>();
		if (item != null)
		{
			this.m_Grid.RemoveColliderZone(item.GetColliderZone());
		}
	}

	private void AddCollider(GameObject obj)
	{
		Item item = obj.GetComponent<Item>();
		if (item != null)
		{
			this.m_Grid.AddColliderZone(item.GetColliderZone());
		}
	}

	public void SaveInitialState()
	{
		this.m_DynamicSave.AddStateObject(this);
	}

	/// <summary>
	/// Only the state enum is kept; playerPos and cameraPos are not used.
	/// </summary>
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		this.m_PreviousState = new BreakableWindow.State();
		this.m_PreviousState.m_State = this.m_State;
	}

	/// <summary>
	/// Re-adds every zone the current state had removed before forcing Normal. Broken adds both the
	/// window's zone and the damaged object's zone.
	/// </summary>
	public void ResetToInitialState()
	{
		switch (this.m_State)
		{
		case BreakableWindow.WindowState.Normal:
			break;
		case BreakableWindow.WindowState.Damaged:
			this.AddCollider(base.gameObject);
			break;
		case BreakableWindow.WindowState.Broken:
			this.AddCollider(base.gameObject);
			this.AddCollider(this.m_DamagedVersion);
			break;
		}
		this.m_State = BreakableWindow.WindowState.Normal;
		this.GetComponent<Renderer>().enabled = true;
		this.m_DamagedVersion.GetComponent<Renderer>().enabled = false;
		this.m_BrokenVersion.GetComponent<Renderer>().enabled = false;
		this.m_BrokenVersion2.GetComponent<Renderer>().enabled = false;
		for (int i = 0; i < this.m_BrokenVersion.transform.childCount; i++)
		{
			this.m_BrokenVersion.transform.GetChild(i).GetComponent<Renderer>().enabled = false;
		}
	}

	/// <summary>
	/// Adds back only the zones removed since the snapshot. A current Broken state with a Damaged
	/// snapshot re-adds just the damaged object's zone, since the window's own zone was already
	/// gone when the snapshot was taken.
	/// </summary>
	public void ResetToPreviousState()
	{
		switch (this.m_State)
		{
		case BreakableWindow.WindowState.Normal:
			break;
		case BreakableWindow.WindowState.Damaged:
			if (this.m_PreviousState.m_State == BreakableWindow.WindowState.Normal)
			{
				this.AddCollider(base.gameObject);
			}
			break;
		case BreakableWindow.WindowState.Broken:
			if (this.m_PreviousState.m_State == BreakableWindow.WindowState.Normal)
			{
				this.AddCollider(base.gameObject);
				this.AddCollider(this.m_DamagedVersion);
			}
			else if (this.m_PreviousState.m_State == BreakableWindow.WindowState.Damaged)
			{
				this.AddCollider(this.m_DamagedVersion);
			}
			break;
		}
		this.m_State = this.m_PreviousState.m_State;
		// Renderers are then set from the restored state alone, so they match it whatever the
		// current look was.
		switch (this.m_State)
		{
		case BreakableWindow.WindowState.Normal:
			this.GetComponent<Renderer>().enabled = true;
			this.m_DamagedVersion.GetComponent<Renderer>().enabled = false;
			this.m_BrokenVersion.GetComponent<Renderer>().enabled = false;
			this.m_BrokenVersion2.GetComponent<Renderer>().enabled = false;
			for (int i = 0; i < this.m_BrokenVersion.transform.childCount; i++)
			{
				this.m_BrokenVersion.transform.GetChild(i).GetComponent<Renderer>().enabled = false;
			}
			break;
		case BreakableWindow.WindowState.Damaged:
			this.GetComponent<Renderer>().enabled = false;
			this.m_DamagedVersion.GetComponent<Renderer>().enabled = true;
			this.m_BrokenVersion.GetComponent<Renderer>().enabled = false;
			this.m_BrokenVersion2.GetComponent<Renderer>().enabled = false;
			for (int j = 0; j < this.m_BrokenVersion.transform.childCount; j++)
			{
				this.m_BrokenVersion.transform.GetChild(j).GetComponent<Renderer>().enabled = false;
			}
			break;
		case BreakableWindow.WindowState.Broken:
			this.GetComponent<Renderer>().enabled = false;
			this.m_DamagedVersion.GetComponent<Renderer>().enabled = false;
			this.m_BrokenVersion.GetComponent<Renderer>().enabled = true;
			this.m_BrokenVersion2.GetComponent<Renderer>().enabled = true;
			for (int k = 0; k < this.m_BrokenVersion.transform.childCount; k++)
			{
				this.m_BrokenVersion.transform.GetChild(k).GetComponent<Renderer>().enabled = true;
			}
			break;
		}
	}
}
