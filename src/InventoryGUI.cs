/*
 * Shows up to three inventory slots as button containers and keeps their icons, counts and
 * visibility in step with an Inventory component. Inventory notifications drive the display:
 * OnInventoryChanged rebuilds the slots, the activate and deactivate handlers swap a slot's icon,
 * and the enable and disable handlers lock or unlock items by turning their renderers off or on.
 * Clicks and the three item keys go through OnInteractiveItem, which posts a click notification
 * only for a present, unlocked item that is activable. Container m_Items[i] is paired with
 * Inventory.GetItem(i), and item removal is committed from the "Out" animation event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/GUI/InventoryGUI")]
public class InventoryGUI : GUIScreen
{
    /// <summary>
    /// If left unassigned, Reset fills it with the first Inventory found in the scene.
    /// </summary>
    public Inventory m_Inventory;

    /// <summary>
    /// Slot containers indexed 0 to 2, paired by index with the inventory's items.
    /// </summary>
    private GameObject[] m_Items = new GameObject[3];

    public override void Awake()
    {
        base.Awake();
        Reset();
    }

    public override void Reset()
    {
        base.Reset();

        for (int i = 0; i < transform.childCount; i++)
        {
            // Containers are found by the names Cont_Bt_Obj_1, Cont_Bt_Obj_2 and so on, and start
            // hidden until OnInventoryChanged fills them.
            m_Items[i] = transform.Find("Cont_Bt_Obj_" + (i + 1)).gameObject;
            m_Items[i].SetActive(false);
        }

        if (m_Inventory == null)
        {
            m_Inventory = (Inventory)FindObjectOfType(typeof(Inventory));
        }

        NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryChanged");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateInventoryItem");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDeactivateInventoryItem");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnEnableInventory");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDisableInventory");
    }

    public override void OnInteractiveItem(string itemName)
    {
        // Maps the container name to a zero-based slot; for example Cont_Bt_Obj_2 gives 1.
        int index = 4;
        switch (itemName)
        {
            case "Cont_Bt_Obj_1" :
                index = 0;
                break;
            case "Cont_Bt_Obj_2":
                index = 1;
                break;
            case "Cont_Bt_Obj_3":
                index = 2;
                break;
        }

        Inventory.InventoryItem item = m_Inventory.GetItem(index);
        // "None" marks an empty slot; clicks on a locked item are ignored silently, while a
        // present item that is not activable plays the error sound.
        if (item != null && item.m_Name != "None" && !item.m_Locked)
        {
            bool activable = false;
            if (item.m_AlwaysActive)
            {
                // l'item est toujours actif
                activable = true;
            }
            else
            {
                // l'icone activable est affichée => l'item est activable
                activable = item.m_CurrentIcon == item.m_ActivationIcon;
            }
            // An item that is not always active counts as activable only while it shows its
            // activation icon, which OnActivateInventoryItem sets and OnDeactivateInventoryItem
            // replaces.
            if (activable)
            {
                Hashtable notifData = new Hashtable();
                notifData.Add("itemName", item.m_Name);
                // This class does not apply the item itself; it only posts the item's name with
                // the click notification.
                NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryItemClicked", notifData);
            }
            else
            {
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR);
            }
        }
    }

    public override void OnAnimationEvent(string eventName)
    {
        switch (eventName)
        {
            case "Out":
                // Removal is committed from the animation event, so the inventory entry is dropped
                // when the clip reaches that event rather than when the slot empties.
                m_Inventory.CommitItemRemoval();
                break;
        }
    }

    public override bool OnInputKey()
    {
        if (!m_IsActive)
        {
            return false;
        }

        // If several item keys start in the same frame, the highest one wins, because each later
        // check overwrites index.
        int index = -1;
        if (InputWrapper.Wrapper.GetInventory1KeyDown() || MPInputManager.IsStarting("Item1"))
        {
            // GetIndexOfObject returns the one-based position or -1, and a valid result is turned
            // back into a container name.
            index = GetIndexOfObject(1);
        }
        if (InputWrapper.Wrapper.GetInventory2KeyDown() || MPInputManager.IsStarting("Item2"))
        {
            index = GetIndexOfObject(2);
        }
        if (InputWrapper.Wrapper.GetInventory3KeyDown() || MPInputManager.IsStarting("Item3"))
        {
            index = GetIndexOfObject(3);
        }

        if (index != -1)
        {
            OnInteractiveItem("Cont_Bt_Obj_" + index);
        }

        // Item keys never consume input; every path returns false.
        return false;
    }

    private void OnInventoryChanged()
    {
        if (m_Inventory == null)
        {
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            Inventory.InventoryItem item = m_Inventory.GetItem(i);

            if (item.m_Name == "None")
            {
                // A slot that has just become empty plays Bt_Out and stays active while it plays;
                // a slot that was already empty is hidden at once.
                if (item.m_Changed)
                {
                    item.m_Changed = false;
                    m_Items[i].GetComponent<Animation>().Play("Bt_Out");
                }
                else
                {
                    m_Items[i].SetActive(false);
                }
            }
            else
            {
                // AddItem reads m_Changed to decide on the Bt_In animation, so the flag is cleared
                // only afterwards; a locked item stays visible in layout but with its renderers
                // off.
                AddItem(m_Items[i], item);
                item.m_Changed = false;
                if (item.m_Locked)
                {
                    ActivateItemRenderers(m_Items[i], false);
                }
            }
        }
    }

    /// <summary>
    /// Walks the container's children by name: the child matching the current icon and BG_On are
    /// shown, Cont_Number follows the count, and any other icon child is hidden. Stopping the
    /// animation and resetting the scale first clears any pose left by an earlier clip.
    /// </summary>
    private void AddItem(GameObject cont, Inventory.InventoryItem item)
    {
        cont.SetActive(true);
        cont.GetComponent<Animation>().Stop();
        cont.transform.localScale = Vector3.one;

        // on regarde si le conteneur a déjà des items
        for (int i = 0; i < cont.transform.childCount; i++)
        {
            Transform child = cont.transform.GetChild(i);

            if (child.name == item.m_CurrentIcon)
            {
                child.gameObject.SetActive(true);
                // Re-enables every renderer in the container, undoing a lock applied by
                // ActivateItemRenderers.
                ActivateItemRenderers(cont, true);

                if (item.m_Count <= 1)
                {
                    Transform contText = cont.transform.Find("Cont_Number");
                    contText.gameObject.SetActive(false);
                }

                if (item.m_Changed)
                {
                    cont.GetComponent<Animation>().Play("Bt_In");
                }

            }
            else if (child.name == "BG_On")
            {
                child.gameObject.SetActive(true);
            }
            else if (child.name != "Cont_Number")
            {
                child.gameObject.SetActive(false);
            }
            else if (child.name == "Cont_Number")
            {
                if (item.m_Count > 1)
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }

        // The count text is written only when the count is above 1; for example 3 items show "3",
        // while a single item has its text renderer turned off.
        tk2dTextMesh[] texts = cont.GetComponentsInChildren<tk2dTextMesh>();
        foreach (tk2dTextMesh mesh in texts)
        {
            if (item.m_Count > 1)
            {
                mesh.text = item.m_Count.ToString();
                mesh.Commit();
                mesh.GetComponent<Renderer>().enabled = true;
            }
            else
            {
                mesh.GetComponent<Renderer>().enabled = false;
            }
        }
    }

    /// <summary>
    /// Looks the item up by name among the three slots and switches its current icon to the
    /// activation icon, which lets OnInteractiveItem treat it as activable. It then shows that icon
    /// and plays Bt_Pop. A name that matches no slot changes nothing.
    /// </summary>
    private void OnActivateInventoryItem(NotificationCenter.Notification notif)
    {
        string itemName = (string)notif.data["itemName"];
        Inventory.InventoryItem item = null;
        int itemIndex = 0;

        for (int i = 0; i < 3; i++)
        {
            if (m_Inventory.GetItem(i).m_Name == itemName)
            {
                itemIndex = i;
                item = m_Inventory.GetItem(i);
                item.m_CurrentIcon = item.m_ActivationIcon;
                break;
            }
        }

        if (item == null)
        {
            return;
        }

        // BG_On is left in whatever state it already has; only icon children and Cont_Number are
        // changed.
        for (int i = 0; i < m_Items[itemIndex].transform.childCount; i++)
        {
            Transform child = m_Items[itemIndex].transform.GetChild(i);

            if (child.name == item.m_ActivationIcon)
            {
                child.gameObject.SetActive(true);
                m_Items[itemIndex].GetComponent<Animation>().Play("Bt_Pop");
            }
            else if (child.name != "Cont_Number" && child.name != "BG_On")
            {
                child.gameObject.SetActive(false);
            }
            else if (child.name == "Cont_Number")
            {
                if (item.m_Count > 1)
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the activation handler: it switches to the deactivation icon, after which an item
    /// that is not always active refuses clicks.
    /// </summary>
    private void OnDeactivateInventoryItem(NotificationCenter.Notification notif)
    {
        string itemName = (string)notif.data["itemName"];
        Inventory.InventoryItem item = null;
        int itemIndex = 0;

        for (int i = 0; i < 3; i++)
        {
            if (m_Inventory.GetItem(i).m_Name == itemName)
            {
                itemIndex = i;
                item = m_Inventory.GetItem(i);
                item.m_CurrentIcon = item.m_DeActivationIcon;
                break;
            }
        }

        if (item == null)
        {
            return;
        }

        // Rewind, Sample and Stop apply the first frame of the animation and halt it, returning
        // the slot to its resting pose, for example after Bt_Pop.
        m_Items[itemIndex].GetComponent<Animation>().Rewind();
        m_Items[itemIndex].GetComponent<Animation>().Sample();
        m_Items[itemIndex].GetComponent<Animation>().Stop();

        for (int i = 0; i < m_Items[itemIndex].transform.childCount; i++)
        {
            Transform child = m_Items[itemIndex].transform.GetChild(i);

            // Cont_Number and BG_On are left untouched here, so the count display stays as AddItem
            // last set it.
            if (child.name == item.m_DeActivationIcon)
            {
                child.gameObject.SetActive(true);
            }
            else if (child.name != "Cont_Number" && child.name != "BG_On")
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    private void DisplayCount(GameObject cont)
    {
        tk2dTextMesh[] texts = cont.GetComponentsInChildren<tk2dTextMesh>();
        foreach (tk2dTextMesh mesh in texts)
        {
            mesh.GetComponent<Renderer>().enabled = true;
        }
    }

    public override void Activate(bool active)
    {
        base.Activate(active);

        // Deactivation hides every slot; activation rebuilds them from the inventory's current
        // contents.
        if (!active)
        {
            for (int i = 0; i < 3; i++)
            {
                m_Items[i].SetActive(false);
            }
        }
        else
        {
            OnInventoryChanged();
        }
    }

    public void OnEnableInventory() 
    {
        // Unlocks each present item and turns its renderers back on; because that also turns on
        // the count text's renderer, Cont_Number is hidden again for counts of 1 or less.
        for (int itemIndex = 0; itemIndex < 3; itemIndex++)
        {
            Inventory.InventoryItem item = m_Inventory.GetItem(itemIndex);
            if (item.m_Name != "None")
            {
                item.m_Locked = false;
                ActivateItemRenderers(m_Items[itemIndex], true);
                if (item.m_Count <= 1)
                {
                    Transform contText = m_Items[itemIndex].transform.Find("Cont_Number");
                    contText.gameObject.SetActive(false);
                }
            }
        }
    }
    public void OnDisableInventory(NotificationCenter.Notification notif) 
    {
        List<string> itemsToSave = new List<string>();
        // Without an itemsToSave entry the list stays empty, so every present item gets locked.
        if (notif.data.ContainsKey("itemsToSave"))
        {
            itemsToSave = (List<string>)notif.data["itemsToSave"];
        }

        for (int itemIndex = 0; itemIndex < 3; itemIndex++)
        {
            Inventory.InventoryItem item = m_Inventory.GetItem(itemIndex);
            // Example: with itemsToSave holding Inv_Card while Inv_Card and Inv_Donut are held,
            // only the donut's slot is locked and its renderers turned off.
            if (item.m_Name != "None" && !itemsToSave.Contains(item.m_Name))
            {
                // l'objet n'est pas dans la liste, on le bloque pour le changement de monde
                item.m_Locked = true;
                ActivateItemRenderers(m_Items[itemIndex], false);
            }
            else if (item.m_Name != "None")
            {
                // on le débloque
                item.m_Locked = false;
                ActivateItemRenderers(m_Items[itemIndex], true);
                if (item.m_Count <= 1)
                {
                    Transform contText = m_Items[itemIndex].transform.Find("Cont_Number");
                    contText.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// A key position is accepted only if at least that many slots are counted as occupied; with
    /// two slots counted, key 3 gives -1 and key 2 gives 2. The position itself is returned, not a
    /// zero-based index.
    /// </summary>
    private int GetIndexOfObject(int position)
    {
        int count = GetItemCount();
        switch (position)
        {
            case 1:
                if (count >= 1)
                {
                    return 1;
                }
                break;
            case 2:
                if (count >= 2)
                {
                    return 2;
                }
                break;
            case 3:
                if (count == 3)
                {
                    return 3;
                }
                break;
        }

        return -1;
    }

    private int GetItemCount()
    {
        int count = 0;
        for (int i = 0; i < 3; i++)
        {
            // A slot counts if its container is active, or if it is hidden but still holds a
            // locked item.
            if (m_Items[i].activeInHierarchy 
                || (!m_Items[i].activeInHierarchy && m_Inventory.GetItem(i).m_Locked && m_Inventory.GetItem(i).m_Name != "None"))
            {
                count++;
            }
        }

        return count;
    }

    private void ActivateItemRenderers(GameObject cont, bool activate)
    {
        // Covers every renderer under the container, icons, background and count text alike.
        Renderer[] childRenderers = cont.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in childRenderers)
        {
            renderer.enabled = activate;
        }
    }
}
