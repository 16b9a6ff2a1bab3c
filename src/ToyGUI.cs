using UnityEngine;
using System.Collections;

/// <summary>
/// The toys gallery opened from the pause menu: one toy in each of the first four levels of every
/// world, shown found or not as the current profile holds them and browsed one at a time. Closing
/// it fades back and tells the pause menu with OnToysHided.
/// </summary>
[AddComponentMenu("Scripts/GUI/ToyGUI")]
public class ToyGUI : GUIScreen
{
    public float m_Speed = 1000.0f;
    /// <summary>
    /// Spacing between toys, as in the items gallery.
    /// </summary>
    private static float TOY_OFFSET = 480.0f;
    /// <summary>
    /// The last level of a world holds no toy.
    /// </summary>
    private static int TOYS_PER_WORLD = 4;

    /// <summary>
    /// Children of Cont_Toys, named "Toy_W{world}_L{level}" in browse order, each with an
    /// "unlocked" and a "locked" picture.
    /// </summary>
    private Transform[] m_Toys = new Transform[Profile.TOY_COUNT];
    private Transform m_ContToys;
    private GameObject m_ToyName;
    private GameObject m_Infos;
    private GameObject m_Count;
    private Vector3 m_BasePosition;
    private Vector3 m_TargetPosition;

    private int m_Offset;

    public override void Awake()
    {
        m_ContToys = transform.FindChild("Cont_Toys");
        for (int i = 0; i < m_Toys.Length; i++)
        {
            m_Toys[i] = m_ContToys.FindChild("Toy_W" + GetWorld(i) + "_L" + GetLevel(i));
        }

        m_ToyName = transform.FindChild("Cont_Name").gameObject;
        m_Infos = transform.FindChild("Cont_Infos").gameObject;
        m_Count = transform.FindChild("Cont_Count").gameObject;

        m_BasePosition = m_ContToys.localPosition;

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

        DisplayToys();

        m_ContToys.localPosition = m_BasePosition;
        m_TargetPosition = Vector3.zero;
        m_Offset = 0;
        SetCurrentToyName();
    }

    public override void Update()
    {
        if (m_TargetPosition != Vector3.zero)
        {
            float x = m_ContToys.localPosition.x;
            float sign = Mathf.Sign(m_TargetPosition.x - x);

            x += sign * Time.deltaTime * m_Speed;

            if ((sign < 0 && x < m_TargetPosition.x) || (sign > 0 && x > m_TargetPosition.x))
            {
                SetCurrentToyName();
                x = m_TargetPosition.x;
                m_TargetPosition = Vector3.zero;
            }

            Vector3 tmpPos = m_ContToys.localPosition;
            tmpPos.x = x;
            m_ContToys.localPosition = tmpPos;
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
                ChangeToy(-1);
                break;
            case "Cont_ArrowR":
                ChangeToy(1);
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
            OnButton("Cont_Back");
            return true;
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

    private int GetWorld(int index)
    {
        return index / TOYS_PER_WORLD + 1;
    }

    private int GetLevel(int index)
    {
        return index % TOYS_PER_WORLD + 1;
    }

    private bool IsFound(int index)
    {
        return StaticSave.GetCurrentProfile().IsToyFound(GetWorld(index), GetLevel(index));
    }

    private void DisplayToys()
    {
        for (int i = 0; i < m_Toys.Length; i++)
        {
            bool found = IsFound(i);
            m_Toys[i].FindChild("unlocked").gameObject.SetActive(found);
            m_Toys[i].FindChild("locked").gameObject.SetActive(!found);
        }

        SetText(m_Count, StaticSave.GetCurrentProfile().GetNbToysFound() + "/" + Profile.TOY_COUNT);
    }

    /// <summary>
    /// A found toy is named with its number; the level it lies in is told either way.
    /// </summary>
    private void SetCurrentToyName()
    {
        if (IsFound(m_Offset))
        {
            SetText(m_ToyName, m_TextManager.GetMenusText("Toy") + " " + (m_Offset + 1));
        }
        else
        {
            SetText(m_ToyName, "???");
        }
        SetText(m_Infos, m_TextManager.GetMenusText("World") + " " + GetWorld(m_Offset) + " - " + m_TextManager.GetMenusText("Level") + " " + GetLevel(m_Offset));
    }

    private void SetText(GameObject cont, string text)
    {
        tk2dTextMesh[] texts = cont.GetComponentsInChildren<tk2dTextMesh>();
        foreach (tk2dTextMesh t in texts)
        {
            t.text = text;
            t.Commit();
        }
    }

    private void ChangeToy(int offset)
    {
        int newIndex = m_Offset + offset;

        if (newIndex < 0 || newIndex >= m_Toys.Length)
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR);
            return;
        }
        else
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ARROW);
        }

        m_Offset = newIndex;

        m_TargetPosition = m_ContToys.position;
        m_TargetPosition.x = m_BasePosition.x - m_Offset * TOY_OFFSET;

        SetText(m_ToyName, string.Empty);
        SetText(m_Infos, string.Empty);
    }

    private void GoBack()
    {
        m_IsActive = false;
        m_Fading = true;

        Hashtable notifData = new Hashtable();
        notifData.Add("screenID", GUIManager.GUIType.FadeGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notifData);
    }

    /// <summary>
    /// Acts only on the fade this screen asked for, then tells the pause menu it has closed.
    /// </summary>
    void OnFadeOutStart()
    {
        if (!m_Fading)
        {
            return;
        }

        m_Fading = false;

        NotificationCenter.DefaultCenter.PostNotification(this, "OnToysHided");
        Hide();
    }
}
