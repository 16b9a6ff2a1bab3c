using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A vending machine the player pushes from its action icon. Each push moves it by
/// m_PushMovement, up to m_MaxPushCount pushes. The interactions that name it as their
/// m_Distributor stay off until it has been pushed twice; it then switches them on. The push count
/// and the position are saved and restored at checkpoints.
/// </summary>
[AddComponentMenu("Scripts/Interaction/DistributorInteraction")]
public class DistributorInteraction : InteractionBase, IStateObject
{
	private class State
	{
		public int m_PushCount;
		public Vector3 m_Position;
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// How far one push moves the machine; the player pushes from the side opposite to it.
	/// </summary>
	public Vector3 m_PushMovement = new Vector3(32, 0, 0);
	public int m_MaxPushCount = 2;
	public IconLoader m_IconLoader;
	public DynamicSave m_DynamicSave;

	private IconAction m_ActivateInteractionIcon;
	private int m_PushCount = 0;
	private bool m_Pushing = false;
	private MovingObject m_Player;
	private List<InteractionBase> m_Dependents = new List<InteractionBase>();
	private State m_InitialState;
	private State m_PreviousState;

	/////////////////////////////////////////////////////////////////////////

	public override void Start()
	{
		base.Start();

		if (m_IconLoader == null)
		{
			m_IconLoader = (IconLoader)FindObjectOfType(typeof(IconLoader));
		}
		if (m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}

		m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
		m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);

		// The whole level is searched, inactive floors included.
		foreach (InteractionBase interaction in transform.root.GetComponentsInChildren<InteractionBase>(true))
		{
			if (interaction.m_Distributor == this)
			{
				m_Dependents.Add(interaction);
			}
		}
		EnableDependents();

		NotificationCenter.DefaultCenter.AddObserver(this, "OnPushFinished");

		SaveInitialState();

		enabled = false;
	}

	public override void Update()
	{
	}

	public int GetPushCount()
	{
		return m_PushCount;
	}

	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		if (m_Pushing || m_PushCount >= m_MaxPushCount)
		{
			return;
		}

		m_Pushing = true;
		m_ActivateInteractionIcon.Click();

		// Pushing toward the right is done from the left side.
		m_Player.Push(m_PushMovement.x > 0);
	}

	public override void DeActivate(bool playerActivation)
	{
	}

	public override Vector2 GetActualInteractivePoint()
	{
		return transform.position;
	}

	public override void OnEnter(MovingObject obj)
	{
		if (!m_IsEnabled || obj.name != "Perso" || m_IsActive || m_PushCount >= m_MaxPushCount)
		{
			return;
		}

		m_IsActive = true;
		m_Player = obj;
		m_ActivateInteractionIcon.Activate();
	}

	public override void OnExit(MovingObject obj)
	{
		// Ignored during a push, so the end of the push still finds the player.
		if (!m_IsEnabled || obj.name != "Perso" || !m_IsActive || m_Pushing)
		{
			return;
		}

		m_IsActive = false;
		m_ActivateInteractionIcon.DeActivate();
	}

	public override void OnStay(MovingObject obj)
	{
		OnEnter(obj);
	}

	public override bool IsActivable()
	{
		return m_IsEnabled && m_PushCount < m_MaxPushCount;
	}

	/////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Posted by the player when its push clip ends: the machine moves, the player walks again,
	/// and from the second push on the dependent interactions come back.
	/// </summary>
	private void OnPushFinished()
	{
		if (!m_Pushing)
		{
			return;
		}

		m_Pushing = false;
		m_PushCount++;
		MoveTo(transform.position + m_PushMovement);

		m_Player.EnableMovingAbility();

		// Cleared so a player still in range gets the icon back while pushes are left.
		m_IsActive = false;

		EnableDependents();
	}

	private void EnableDependents()
	{
		foreach (InteractionBase interaction in m_Dependents)
		{
			interaction.ForceEnable(m_PushCount >= 2);
		}
	}

	/// <summary>
	/// Moves the machine together with its collider zone in the grid and recomputes its depth.
	/// </summary>
	private void MoveTo(Vector3 position)
	{
		Vector3 offset = position - transform.position;
		transform.position = position;

		Item item = GetComponent<Item>();
		if (item != null)
		{
			RaycastZone zone = item.GetColliderZone();
			if (zone != null)
			{
				item.m_Grid.RemoveColliderZone(zone);
				zone.Move(offset);
				item.m_Grid.AddColliderZone(zone);
			}
			item.ChangeHeight(item.m_GroundHeight);
		}
	}

	/////////////////////////////////////////////////////////////////////////
	#region Save

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);

		m_InitialState = new State();
		m_InitialState.m_PushCount = m_PushCount;
		m_InitialState.m_Position = transform.position;
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		m_PreviousState = new State();
		m_PreviousState.m_PushCount = m_PushCount;
		m_PreviousState.m_Position = transform.position;
	}

	public void ResetToInitialState()
	{
		RestoreState(m_InitialState);
	}

	public void ResetToPreviousState()
	{
		// Requires SaveState to have run at least once, otherwise m_PreviousState is null.
		RestoreState(m_PreviousState);
	}

	private void RestoreState(State state)
	{
		m_PushCount = state.m_PushCount;
		MoveTo(state.m_Position);
		m_Pushing = false;

		m_ActivateInteractionIcon.DeActivate();
		m_IsActive = false;

		OnEnableInteractions();
		EnableDependents();
	}

	#endregion
}
