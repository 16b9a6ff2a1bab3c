using UnityEngine;
using System.Collections;

/// <summary>
/// The player's three item slots. An item comes in on OnAddItemToInventory and goes on
/// OnRemoveItemFromInventory (both with an "itemName"); every change is told to the GUI with
/// OnInventoryChanged. An emptied slot is named "None" and marked changed until the GUI's "Out"
/// animation commits the removal, which packs the remaining items to the front. The first time an
/// item is got it is recorded in the profile. The book, the laser blade, the projectile and the
/// weights are fired from here.
/// The slots are saved and restored at checkpoints.
/// </summary>
[AddComponentMenu("Scripts/Inventory/Inventory")]
public class Inventory : MonoBehaviour, IStateObject
{
	[System.Serializable]
	public class InventoryItem
	{
		public string m_Name = "None";
		/// <summary>
		/// An always active item can be used anywhere; the others only while an interaction in
		/// range shows their activation icon.
		/// </summary>
		public bool m_AlwaysActive = false;
		/// <summary>
		/// Names of the slot's icon objects for the usable and the unusable item.
		/// </summary>
		public string m_ActivationIcon;
		public string m_DeActivationIcon;
		public string m_CurrentIcon;
		/// <summary>
		/// In m_ItemTypes, the count one gain of the item gives; in a slot, the count held.
		/// </summary>
		public int m_Count = 1;
		public bool m_Locked = false;
		public bool m_Changed = false;
	}

	private class State
	{
		public string[] m_Names = new string[SLOT_COUNT];
		public int[] m_Counts = new int[SLOT_COUNT];
	}

	private const int SLOT_COUNT = 3;

	/// <summary>
	/// Every item the level can hold: its name, icons, always active flag and count per gain.
	/// </summary>
	public InventoryItem[] m_ItemTypes = new InventoryItem[0];
	/// <summary>
	/// Names of the items the player has when the level starts.
	/// </summary>
	public string[] m_StartItems = new string[0];
	public DynamicSave m_DynamicSave;

	private InventoryItem[] m_Slots = new InventoryItem[SLOT_COUNT];
	private BookLauncher m_BookLauncher = new BookLauncher();
	private BladeLauncher m_BladeLauncher = new BladeLauncher();
	private ProjectileLauncher m_ProjectileLauncher = new ProjectileLauncher();
	private WeightLauncher m_WeightLauncher = new WeightLauncher();
	private State m_InitialState;
	private State m_PreviousState;

	void Awake()
	{
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			m_Slots[i] = new InventoryItem();
		}

		NotificationCenter.DefaultCenter.AddObserver(this, "OnAddItemToInventory");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRemoveItemFromInventory");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
	}

	void Start()
	{
		if (m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}

		foreach (string itemName in m_StartItems)
		{
			AddItem(itemName);
		}

		SaveInitialState();
	}

	/// <summary>
	/// A launcher is on while its item is held (switched here, once every Start has run). The
	/// icons of the launched items follow their launchers: On when a target is in reach, Off
	/// otherwise; the change goes through the GUI's own activation notifications.
	/// </summary>
	void Update()
	{
		bool bookHeld = HasItem("Inv_Book");
		if (bookHeld != m_BookLauncher.IsActivated())
		{
			m_BookLauncher.Activate(bookHeld);
		}
		if (bookHeld)
		{
			RefreshIcon("Inv_Book", m_BookLauncher.GetBookIcon());
		}

		bool bladeHeld = HasItem("Inv_Blade");
		if (bladeHeld != m_BladeLauncher.IsActivated())
		{
			m_BladeLauncher.Activate(bladeHeld);
		}
		if (bladeHeld)
		{
			RefreshIcon("Inv_Blade", m_BladeLauncher.GetBladeIcon());
		}

		bool projectileHeld = HasItem("Inv_Projectile");
		if (projectileHeld != m_ProjectileLauncher.IsActivated())
		{
			m_ProjectileLauncher.Activate(projectileHeld);
		}
		if (projectileHeld)
		{
			RefreshIcon("Inv_Projectile", m_ProjectileLauncher.GetProjectileIcon());
		}

		int weightCount = GetCount("Inv_Weight");
		if ((weightCount > 0) != m_WeightLauncher.IsActivated())
		{
			m_WeightLauncher.Activate(weightCount > 0);
		}
		if (weightCount > 0)
		{
			RefreshIcon("Inv_Weight", m_WeightLauncher.GetWeightIcon());
		}
	}

	/// <summary>
	/// The item in a slot (0 to 2), or null for any other index.
	/// </summary>
	public InventoryItem GetItem(int index)
	{
		if (index < 0 || index >= SLOT_COUNT)
		{
			return null;
		}
		return m_Slots[index];
	}

	/// <summary>
	/// Packs the items to the front, over the slots emptied since the last commit, and tells the
	/// GUI.
	/// </summary>
	public void CommitItemRemoval()
	{
		int next = 0;
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			if (m_Slots[i].m_Name != "None")
			{
				InventoryItem item = m_Slots[i];
				m_Slots[i] = m_Slots[next];
				m_Slots[next] = item;
				next++;
			}
		}
		for (int i = next; i < SLOT_COUNT; i++)
		{
			m_Slots[i] = new InventoryItem();
		}

		NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryChanged");
	}

	/////////////////////////////////////////////////////////////////////////

	private void OnAddItemToInventory(NotificationCenter.Notification notif)
	{
		AddItem((string)notif.data["itemName"]);
	}

	private void OnRemoveItemFromInventory(NotificationCenter.Notification notif)
	{
		string itemName = (string)notif.data["itemName"];
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			InventoryItem item = m_Slots[i];
			if (item.m_Name == itemName)
			{
				item.m_Count--;
				if (item.m_Count <= 0)
				{
					item.m_Name = "None";
					item.m_Changed = true;
				}
				NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryChanged");
				return;
			}
		}
	}

	private void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{
		string itemName = (string)notif.data["itemName"];
		if (itemName == "Inv_Book")
		{
			m_BookLauncher.Fire();
		}
		else if (itemName == "Inv_Blade")
		{
			m_BladeLauncher.Fire();
		}
		else if (itemName == "Inv_Projectile")
		{
			m_ProjectileLauncher.Fire();
		}
		else if (itemName == "Inv_Weight")
		{
			m_WeightLauncher.Fire(GetCount("Inv_Weight"));
		}
	}

	/// <summary>
	/// An item already held stacks; a new one takes the first empty slot. With the three slots
	/// full the item is refused.
	/// </summary>
	private void AddItem(string itemName)
	{
		InventoryItem type = GetItemType(itemName);
		if (type == null)
		{
			Debug.LogError("Unknown inventory item " + itemName);
			return;
		}

		for (int i = 0; i < SLOT_COUNT; i++)
		{
			if (m_Slots[i].m_Name == itemName)
			{
				m_Slots[i].m_Count += type.m_Count;
				NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryChanged");
				return;
			}
		}

		for (int i = 0; i < SLOT_COUNT; i++)
		{
			if (m_Slots[i].m_Name == "None")
			{
				m_Slots[i] = NewItem(type, type.m_Count);
				m_Slots[i].m_Changed = true;

				RecordFoundItem(itemName);

				NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryChanged");
				return;
			}
		}

		Debug.LogWarning("Inventory full, " + itemName + " not added");
	}

	private InventoryItem GetItemType(string itemName)
	{
		foreach (InventoryItem type in m_ItemTypes)
		{
			if (type.m_Name == itemName)
			{
				return type;
			}
		}
		return null;
	}

	/// <summary>
	/// A slot item made from its type: unlocked, and showing its activation icon only if it is
	/// always active.
	/// </summary>
	private InventoryItem NewItem(InventoryItem type, int count)
	{
		InventoryItem item = new InventoryItem();
		item.m_Name = type.m_Name;
		item.m_AlwaysActive = type.m_AlwaysActive;
		item.m_ActivationIcon = type.m_ActivationIcon;
		item.m_DeActivationIcon = type.m_DeActivationIcon;
		item.m_CurrentIcon = type.m_AlwaysActive ? type.m_ActivationIcon : type.m_DeActivationIcon;
		item.m_Count = count;
		return item;
	}

	/// <summary>
	/// The first find of an item goes to the profile and is saved at once.
	/// </summary>
	private void RecordFoundItem(string itemName)
	{
		Profile profile = StaticSave.GetCurrentProfile();
		if (!profile.IsItemUsed(itemName))
		{
			profile.OnFoundItem(itemName);
			Level22EventSender.SendItemFound();
			StaticSave.Save();
		}
	}

	private bool HasItem(string itemName)
	{
		return GetCount(itemName) > 0;
	}

	private int GetCount(string itemName)
	{
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			if (m_Slots[i].m_Name == itemName)
			{
				return m_Slots[i].m_Count;
			}
		}
		return 0;
	}

	private void RefreshIcon(string itemName, string icon)
	{
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			InventoryItem item = m_Slots[i];
			if (item.m_Name == itemName && item.m_CurrentIcon != icon)
			{
				Hashtable ht = new Hashtable();
				ht.Add("itemName", itemName);
				if (icon == item.m_ActivationIcon)
				{
					NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", ht);
				}
				else
				{
					NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", ht);
				}
			}
		}
	}

	/////////////////////////////////////////////////////////////////////////
	#region Save

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
		m_InitialState = GetState();
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		m_PreviousState = GetState();
	}

	public void ResetToInitialState()
	{
		SetState(m_InitialState);
	}

	public void ResetToPreviousState()
	{
		// Requires SaveState to have run at least once, otherwise m_PreviousState is null.
		SetState(m_PreviousState);
	}

	private State GetState()
	{
		State state = new State();
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			state.m_Names[i] = m_Slots[i].m_Name;
			state.m_Counts[i] = m_Slots[i].m_Count;
		}
		return state;
	}

	/// <summary>
	/// The slots come back from the names and counts, unlocked and with their default icon.
	/// </summary>
	private void SetState(State state)
	{
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			string itemName = state.m_Names[i];
			if (itemName == "None")
			{
				m_Slots[i] = new InventoryItem();
			}
			else
			{
				m_Slots[i] = NewItem(GetItemType(itemName), state.m_Counts[i]);
			}
		}

		NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryChanged");
	}

	#endregion
}
