/*
 * Lets the player put certain inventory items onto a conveyor belt. While "Perso" is in the zone,
 * each name in m_ObjectNames is announced with OnActivateInventoryItem, and with
 * OnDeactivateInventoryItem on leaving. Clicking one of those items stores its name in
 * m_ItemToCreate and starts the player's generic action. On OnEndGenericAction, the prefab loaded
 * in Start is instantiated under m_UpperItemBatcher, given this object's location fields, added to
 * the belt and announced with OnRemoveItemFromInventory and OnMovingObjectCreated. Resets clear
 * the pending item.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/ConveyorBeltObjectInteraction")]
public class ConveyorBeltObjectInteraction : InteractionBase, IStateObject
{
    public ConveyorBelt m_ConveyorBelt;
    public GameObject m_UpperItemBatcher;
    public DynamicSave m_DynamicSave;

    /// <summary>
    /// Each entry is both the prefab file name under m_PrefabsFolder in Resources and the inventory
    /// item name sent and accepted in notifications.
    /// </summary>
    public string[] m_ObjectNames = { "Inv_Bombe", "Inv_Leurre" };

    private System.Collections.Generic.Dictionary<string, GameObject> m_Prefabs = new System.Collections.Generic.Dictionary<string, GameObject>();
    private string m_PrefabsFolder = "Prefabs/";
    private MovingObject m_Player;
    /// <summary>
    /// "None" marks that no item is waiting to be created, so an item literally named "None" would
    /// never be spawned.
    /// </summary>
    private string m_ItemToCreate = "None";

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
        if (m_ConveyorBelt == null)
        {
            // Missing references only log a warning; Start carries on.
            Debug.LogWarning("No ConveyorBelt set for ConveyorBeltObjectInteraction : " + name);
        }
        if (m_UpperItemBatcher == null)
        {
            Debug.LogWarning("No UpperItemBatcher set for ConveyorBeltObjectInteraction : " + name);
        }
        if (m_DynamicSave == null)
        {
            m_DynamicSave = (DynamicSave)GameObject.FindObjectOfType(typeof(DynamicSave));
        }

        // A prefab that fails to load is logged and left out of m_Prefabs; a duplicate name in the
        // list would make Dictionary.Add throw.
        foreach (string name in m_ObjectNames)
        {
            UnityEngine.Object prefab = Resources.Load(m_PrefabsFolder + name);
            if (prefab != null)
            {
                m_Prefabs.Add(name, (GameObject)prefab);
            }
            else
            {
                Debug.LogError("Unable to load " + m_PrefabsFolder + name);
            }
        }

        NotificationCenter.DefaultCenter.AddObserver(this, "OnEndGenericAction");

        SaveInitialState();

        enabled = false;
    }

    // Update is called once per frame
    public override void Update()
    {

    }

    /// <summary>
    /// Does nothing; placing an item goes through OnInventoryItemClicked instead.
    /// </summary>
    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
	}

	public override void DeActivate (bool playerActivation)
	{
		
	}
	
	public override Vector2 GetActualInteractivePoint ()
	{
		return transform.position;
	}
	
	public override void OnEnter (MovingObject obj)
	{
		if (!m_IsEnabled || m_IsActive || obj.name != "Perso") {
			return;
		}

        m_IsActive = true;

        m_Player = obj;

        // One notification per listed name, each with its own hashtable.
        for (int i = 0; i < m_ObjectNames.Length; ++i)
        {
            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            hash.Add("itemName", m_ObjectNames[i]);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", hash);
        }
	}
	
	public override void OnExit (MovingObject obj)
	{
        if (!m_IsEnabled || !m_IsActive || obj.name != "Perso")
        {
			return;
		}

        m_IsActive = false;

        for (int i = 0; i < m_ObjectNames.Length; ++i)
        {
            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            hash.Add("itemName", m_ObjectNames[i]);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", hash);
        }
    }
	
	/// <summary>
	/// Repeats the OnEnter check, so the items are offered even when no enter call passed it, for
	/// instance after a reset cleared m_IsActive while the player stood here.
	/// </summary>
	public override void OnStay (MovingObject obj)
	{
		if (!m_IsEnabled || m_IsActive || obj.name != "Perso") {
			return;
		}

        m_IsActive = true;

        m_Player = obj;

        for (int i = 0; i < m_ObjectNames.Length; ++i)
        {
            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            hash.Add("itemName", m_ObjectNames[i]);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", hash);
        }
    }

    void OnInventoryItemClicked(NotificationCenter.Notification notif)
    {
        // Clicks count only while the player is inside the zone.
        if (!m_IsEnabled || !m_IsActive)
        {
            return;
        }

        string itemName = (string)notif.data["itemName"];

        if (ExistsInObjects(itemName))
        {
            m_ItemToCreate = itemName;
            // The item is not spawned yet; OnEndGenericAction creates it when the action ends.
            m_Player.PlayGenericAction(180);
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PUT_OBJECT_ON_CONVEYORBELT);
        }
    }

    /// <summary>
    /// Exact, case-sensitive match against the configured names.
    /// </summary>
    private bool ExistsInObjects(string itemName)
    {
        for (int i = 0; i < m_ObjectNames.Length; ++i)
        {
            if (m_ObjectNames[i] == itemName)
            {
                return true;
            }
        }
        return false;
    }

    void OnEndGenericAction()
    {
        // An OnEndGenericAction with no pending item from a click here is ignored.
        if (m_ItemToCreate != "None")
        {
            // The indexer throws KeyNotFoundException if this name's prefab failed to load in
            // Start.
            GameObject go = (GameObject)Instantiate(m_Prefabs[m_ItemToCreate]);
            go.transform.parent = m_UpperItemBatcher.transform;
            Item newItem = go.GetComponent<Item>();
            // Copies the four location fields from the Item on this object; both objects must
            // carry an Item component.
            Item baseItem = GetComponent<Item>();
            newItem.m_Floor = baseItem.m_Floor;
            newItem.m_Board = baseItem.m_Board;
            newItem.m_Tilemap = baseItem.m_Tilemap;
            newItem.m_Grid = baseItem.m_Grid;
            m_ConveyorBelt.AddObject(go);

            // Falling objects also get the belt's ID and the save reference.
            FallingObject fo = go.GetComponent<FallingObject>();
            if (fo != null)
            {
                fo.m_ConveyorBeltID = m_ConveyorBelt.m_ID;
                fo.m_DynamicSave = m_DynamicSave;
            }

            // The hashtable is reused: OnRemoveItemFromInventory carries only itemName, then the
            // object key is added for OnMovingObjectCreated.
            System.Collections.Hashtable hash = new System.Collections.Hashtable();
            hash.Add("itemName", m_ItemToCreate);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", hash);
            hash.Add("object", go.GetComponent<MovingObject>());
            NotificationCenter.DefaultCenter.PostNotification(this, "OnMovingObjectCreated", hash);

            // Cleared so a later action end spawns nothing more.
            m_ItemToCreate = "None";
        }
    }

	public void SaveInitialState ()
	{
		m_DynamicSave.AddStateObject(this);
	}

	public void SaveState (Vector3 playerPos, Vector3 cameraPos)
	{
	}

	/// <summary>
	/// No snapshot is kept; both resets only clear the active flag and any pending item, leaving
	/// spawned objects as they are.
	/// </summary>
	public void ResetToInitialState ()
	{
		m_IsActive = false;
		m_ItemToCreate = "None";
		
		OnEnableInteractions ();
	}

	public void ResetToPreviousState ()
	{
		m_IsActive = false;
		m_ItemToCreate = "None";
		
		OnEnableInteractions ();
	}
}
