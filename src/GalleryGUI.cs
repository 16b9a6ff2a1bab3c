using UnityEngine;
using System.Collections;

/// <summary>
/// A gallery opened from the pause menu: one picture for each of the first four levels of every
/// world, shown found or not as the current profile holds them and browsed one at a time. Closing
/// it fades back and tells the pause menu.
/// </summary>
public abstract class GalleryGUI : GUIScreen
{
    public float m_Speed = 1000.0f;
    /// <summary>
    /// Spacing between pictures, as in the items gallery.
    /// </summary>
    private static float PICTURE_OFFSET = 480.0f;
    /// <summary>
    /// The last level of a world holds none.
    /// </summary>
    private static int PER_WORLD = 4;

    /// <summary>
    /// Children of the container, named "{kind}_W{world}_L{level}" in browse order, each with an
    /// "unlocked" and a "locked" picture.
    /// </summary>
    private Transform[] m_Pictures;
    private Transform m_ContPictures;
    private GameObject m_Name;
    private GameObject m_Infos;
    private GameObject m_Count;
    private Vector3 m_BasePosition;
    private Vector3 m_TargetPosition;

    private int m_Offset;
    private string m_Kind;
    private int m_Total;
    private string m_HidedNotification;

    /// <summary>
    /// kind: the pictures' name and menu text ("Toy"), their container being "Cont_" + kind + "s";
    /// total: how many; hidedNotification: told to the pause menu once closed.
    /// </summary>
    protected GalleryGUI(string kind, int total, string hidedNotification)
    {
        m_Kind = kind;
        m_Total = total;
        m_HidedNotification = hidedNotification;
    }

    protected abstract bool IsFound(int world, int level);

    protected abstract int GetFoundCount();

    public override void Awake()
    {
        m_ContPictures = transform.FindChild("Cont_" + m_Kind + "s");
        m_Pictures = new Transform[m_Total];
        for (int i = 0; i < m_Pictures.Length; i++)
        {
            m_Pictures[i] = m_ContPictures.FindChild(m_Kind + "_W" + GetWorld(i) + "_L" + GetLevel(i));
        }

        m_Name = transform.FindChild("Cont_Name").gameObject;
        m_Infos = transform.FindChild("Cont_Infos").gameObject;
        m_Count = transform.FindChild("Cont_Count").gameObject;

        m_BasePosition = m_ContPictures.localPosition;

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

        DisplayPictures();

        m_ContPictures.localPosition = m_BasePosition;
        m_TargetPosition = Vector3.zero;
        m_Offset = 0;
        SetCurrentName();
    }

    public override void Update()
    {
        if (m_TargetPosition != Vector3.zero)
        {
            float x = m_ContPictures.localPosition.x;
            float sign = Mathf.Sign(m_TargetPosition.x - x);

            x += sign * Time.deltaTime * m_Speed;

            if ((sign < 0 && x < m_TargetPosition.x) || (sign > 0 && x > m_TargetPosition.x))
            {
                SetCurrentName();
                x = m_TargetPosition.x;
                m_TargetPosition = Vector3.zero;
            }

            Vector3 tmpPos = m_ContPictures.localPosition;
            tmpPos.x = x;
            m_ContPictures.localPosition = tmpPos;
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
                ChangePicture(-1);
                break;
            case "Cont_ArrowR":
                ChangePicture(1);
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
        return index / PER_WORLD + 1;
    }

    private int GetLevel(int index)
    {
        return index % PER_WORLD + 1;
    }

    private bool IsFound(int index)
    {
        return IsFound(GetWorld(index), GetLevel(index));
    }

    private void DisplayPictures()
    {
        for (int i = 0; i < m_Pictures.Length; i++)
        {
            bool found = IsFound(i);
            m_Pictures[i].FindChild("unlocked").gameObject.SetActive(found);
            m_Pictures[i].FindChild("locked").gameObject.SetActive(!found);
        }

        SetText(m_Count, GetFoundCount() + "/" + m_Total);
    }

    /// <summary>
    /// A found one is named with its number; the level it lies in is told either way.
    /// </summary>
    private void SetCurrentName()
    {
        if (IsFound(m_Offset))
        {
            SetText(m_Name, m_TextManager.GetMenusText(m_Kind) + " " + (m_Offset + 1));
        }
        else
        {
            SetText(m_Name, "???");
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

    private void ChangePicture(int offset)
    {
        int newIndex = m_Offset + offset;

        if (newIndex < 0 || newIndex >= m_Pictures.Length)
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR);
            return;
        }
        else
        {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ARROW);
        }

        m_Offset = newIndex;

        m_TargetPosition = m_ContPictures.position;
        m_TargetPosition.x = m_BasePosition.x - m_Offset * PICTURE_OFFSET;

        SetText(m_Name, string.Empty);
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

        NotificationCenter.DefaultCenter.PostNotification(this, m_HidedNotification);
        Hide();
    }
}
