/*
 * Shows a gallery of collectible items as a horizontal strip that slides one item per step, with a
 * name and description text for the item in view. Show marks each item locked or unlocked from the
 * current save profile, resets the strip to the first item and fills the texts. The arrows call
 * ChangeItem, which sets a target x and blanks the texts; Update slides the strip and refills the
 * texts when it arrives. Going back requests the fade screen, and OnFadeOutStart, registered in
 * Reset, announces that the screen closed and hides it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/ItemsGUI")]
public class ItemsGUI : GUIScreen
{
    public float m_Speed = 1000.0f;
    /// <summary>
    /// Spacing between items in the strip; the item at index n sits at base x − n·480.
    /// </summary>
    private static float ITEM_OFFSET = 480.0f;
    /// <summary>
    /// The order sets each item's index for ChangeItem and its place in the strip; each name is
    /// looked up as a child of Cont_Items.
    /// </summary>
    private static string[] s_ItemsName = 
	{ 
		"Inv_Card",
		"Inv_Newspaper",
		"Inv_Donut",
		"Inv_Box",
		"Inv_Bombe",
		"Inv_Leurre",
		"Inv_Coffee",
		"Inv_Projectile",
		"Inv_Laxative",
		"Inv_Book",
		"Inv_Weight",
		"Inv_RadioactiveDonut",
		"Inv_LaxativeDonut",
		"Inv_Blade",
		"Inv_Drop_G",
		"Inv_Drop_R",
		"Inv_Drop_Y"
	};

    /// <summary>
    /// Sized from the name table when the object is constructed, so each name gets one slot.
    /// </summary>
    private Transform[] m_Items = new Transform[s_ItemsName.Length];
    private Transform m_ContItems;
    private GameObject m_ItemName;
    private GameObject m_Infos;
    private Vector3 m_BasePosition;
    private Vector3 m_TargetPosition;

    /// <summary>
    /// Zero-based index of the item currently in view, from 0 to the table length − 1.
    /// </summary>
    private int m_Offset;

    public override void Awake()
    {
        m_ContItems = transform.FindChild("Cont_Items");
        for (int i = 0; i < s_ItemsName.Length; i++)
        {
            m_Items[i] = m_ContItems.FindChild(s_ItemsName[i]);
        }

        m_ItemName = transform.FindChild("Cont_Name").gameObject;
        m_Infos = transform.FindChild("Cont_Infos").gameObject;

        // Captured so that Show can return the strip to the first item.
        m_BasePosition = m_ContItems.localPosition;

        base.Awake();
    }

    public override void Reset()
    {
        base.Reset();
        NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
    }

    public override void Show()
    {
        base.Show();

        DisplayItems();

        m_ContItems.localPosition = m_BasePosition;
        // Vector3.zero doubles as "no slide in progress", which keeps Update idle.
        m_TargetPosition = Vector3.zero;
        m_Offset = 0;
        SetCurrentItemName();
    }

    public override void Update()
    {
        if (m_TargetPosition != Vector3.zero)
        {
            float x = m_ContItems.localPosition.x;
            float sign = Mathf.Sign(m_TargetPosition.x - x);

            // At speed 1000 and a 0.02 s frame the strip moves 20 units, so one 480-unit step
            // takes 24 frames.
            x += sign * Time.deltaTime * m_Speed;

            if ((sign < 0 && x < m_TargetPosition.x) || (sign > 0 && x > m_TargetPosition.x))
            {
                // m_Offset already points to the new item, so the texts that ChangeItem blanked
                // are refilled only once the slide ends.
                SetCurrentItemName();
                x = m_TargetPosition.x;
                m_TargetPosition = Vector3.zero; // indique le fin du déplacement
            }

            Vector3 tmpPos = m_ContItems.localPosition;
            tmpPos.x = x;
            m_ContItems.localPosition = tmpPos;
        }
    }

    public override void OnButton(string item)
    {
        if (!m_IsActive)
        {
            return;
        }

        switch (item)
        {
            case "Cont_Back":
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE);
                GoBack();
                break;
            case "Cont_ArrowL":
                ChangeItem(-1);
                break;
            case "Cont_ArrowR":
                ChangeItem(1);
                break;
        }
    }

    public override bool OnInputKey()
    {
        if (!m_IsActive)
        {
            return false;
        }

        if (MPInputManager.IsStarting("Cancel"))
        {
            // Cancel acts like the back button and leaves the input unconsumed, while the arrow
            // keys report it as consumed.
            OnButton("Cont_Back");
            return false;
        }
        else if (MPInputManager.IsStarting("Left"))
        {
            OnButton("Cont_ArrowL");
            return true;
        }
        else if (MPInputManager.IsStarting("Right"))
        {
            OnButton("Cont_ArrowR");
            return true;
        }

        return false;
    }

    public override void OnAnimationEvent(string eventName)
    {
    }

    private void DisplayItems()
    {
        for (int i = 0; i < s_ItemsName.Length; i++)
        {
            GameObject unlocked = m_Items[i].FindChild("unlocked").gameObject;
            GameObject locked = m_Items[i].FindChild("locked").gameObject;

            // Each transform was found by its table name, so the profile is queried with the same
            // string as the table entry.
            if (StaticSave.GetCurrentProfile().IsItemUsed(m_Items[i].name))
            {
                unlocked.SetActive(true);
                locked.SetActive(false);
            }
            else
            {
                unlocked.SetActive(false);
                locked.SetActive(true);
            }
        }
    }

    private void SetCurrentItemName()
    {
        // An item not yet used shows "???" and no description, so nothing about it is revealed.
        if (StaticSave.GetCurrentProfile().IsItemUsed(m_Items[m_Offset].name))
        {
            SetText(m_ItemName, m_TextManager.GetObjectObtentionDesc(m_Items[m_Offset].name));
            SetText(m_Infos, m_TextManager.GetMenusText(m_Items[m_Offset].name));
        }
        else
        {
            SetText(m_ItemName, "???");
            SetText(m_Infos, string.Empty);
        }
    }

    private void SetText(GameObject cont, string text)
    {
        tk2dTextMesh[] texts = cont.GetComponentsInChildren<tk2dTextMesh>();
        foreach (tk2dTextMesh mesh in texts)
        {
            mesh.text = text;
            mesh.Commit();
        }
    }

    private void ChangeItem(int offset)
    {
        int newIndex = m_Offset + offset;

        // Both ends are hard stops with the error sound and no wrapping; with 17 names, pressing
        // right at index 16 stays at 16.
        if (newIndex < 0 || newIndex >= s_ItemsName.Length)
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR);
            return;
        }
        else
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ARROW);
        }

        m_Offset = newIndex;

        m_TargetPosition = m_ContItems.position;
        // Example: index 3 gives target x = base x − 1440; Update moves only x toward it.
        m_TargetPosition.x = m_BasePosition.x - m_Offset * ITEM_OFFSET;

        SetText(m_ItemName, string.Empty);
        SetText(m_Infos, string.Empty);
    }

    private void GoBack()
    {
        // Only requests the fade; the screen actually closes in OnFadeOutStart once the fade-out
        // begins.
        m_IsActive = false;
        m_Fading = true;

        Hashtable notifData = new Hashtable();
        notifData.Add("screenID", GUIManager.GUIType.FadeGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notifData);
    }

    void OnFadeOutStart()
    {
        if (!m_Fading)
        {
            return;
        }

        m_Fading = false;

        // OnItemsHided is posted without data before the screen hides.
        NotificationCenter.DefaultCenter.PostNotification(this, "OnItemsHided");
        Hide();
    }
}
