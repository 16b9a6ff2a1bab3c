/*
 * Kills helicopters of one color whose ground-level movement during a frame crosses the segment
 * from m_Start to m_End. Helicopters join and leave the checked list through the OnAddHelicopter
 * and OnRemoveHelicopter notifications. A killed helicopter later calls Drop with its position.
 * Drop shows m_Drop there and broadcasts OnHelicoDrop, which hides the drop object of every other
 * shield. Resets clear the list and hide the drop. Start needs a DynamicSave in the scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForceShield : MonoBehaviour, IStateObject {

    public Vector2 m_Start;
    public Vector2 m_End;
    public HelicopterGenerator.HelicopterColor m_Color;
    public InteractiveObject m_Drop;

    private List<Helicopter> m_Helicopters = new List<Helicopter>();
    private DynamicSave m_DynamicSave;

    void Awake() {
        NotificationCenter.DefaultCenter.AddObserver(this, "OnAddHelicopter");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnRemoveHelicopter");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnHelicoDrop");
    }

    // Use this for initialization
    void Start () {
        m_Drop.gameObject.SetActive(false);
        m_DynamicSave = FindObjectOfType(typeof(DynamicSave)) as DynamicSave;
        SaveInitialState();
    }
	
	// Update is called once per frame
	void Update () {
        foreach(var helicopter in m_Helicopters) {
            if(helicopter.IsKilled() || helicopter.m_Color != m_Color) {
                continue;
            }
            Vector3 prevPos = helicopter.GetPreviousPosition();
            Vector3 currPos = helicopter.transform.position;
            // Subtracting m_Height turns the raised sprite position into the ground position the
            // segment is laid out in.
            prevPos.y -=  helicopter.m_Height;
            currPos.y -=  helicopter.m_Height;
            // Kill does not change m_Helicopters, so this foreach is not disturbed; removal
            // arrives later by notification.
            if(IsCrossedBy(prevPos, currPos)) {
                helicopter.Kill(this);
            }
        }
	}

    public void Drop(Vector3 pos) {
        m_Drop.gameObject.SetActive(true);
        m_Drop.MoveTo(pos);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnHelicoDrop");
    }

    /// <summary>
    /// Runs two orientation tests, one for the movement's endpoints against the shield line and one
    /// for the shield's endpoints against the movement line. Example: a shield from (0,0) to (10,0)
    /// and a move from (5,-1) to (5,1) give d1=-10 and d2=10, then 10 and -10, so the move crosses.
    /// A zero result, such as an endpoint lying on the line, also counts.
    /// </summary>
    private bool IsCrossedBy(Vector2 origin, Vector2 end) {
        float d1 = (m_End.x - m_Start.x) * (origin.y - m_End.y) - (m_End.y - m_Start.y) * (origin.x - m_End.x);
        float d2 = (m_End.x - m_Start.x) * (end.y - m_End.y) - (m_End.y - m_Start.y) * (end.x - m_End.x);
        if ((d1 <= 0 && d2 >= 0) || (d1 >= 0 && d2 <= 0)) {
            d1 = (end.x - origin.x) * (m_Start.y - end.y) - (end.y - origin.y) * (m_Start.x - end.x);
            d2 = (end.x - origin.x) * (m_End.y - end.y) - (end.y - origin.y) * (m_End.x - end.x);
            return (d1 <= 0 && d2 >= 0) || (d1 >= 0 && d2 <= 0);
        }
        return false;
    }

    void OnAddHelicopter(NotificationCenter.Notification notif) {
        Helicopter helico = (Helicopter)notif.data["helicopter"];
        m_Helicopters.Add(helico);
    }

    void OnRemoveHelicopter(NotificationCenter.Notification notif) {
        Helicopter helico = (Helicopter)notif.data["helicopter"];
        m_Helicopters.Remove(helico);
    }

    void OnHelicoDrop(NotificationCenter.Notification notif) {
        // Drop posts to every shield, including the sender, so the sender is skipped to keep its
        // own drop visible.
        if(notif.sender != this) {
            m_Drop.gameObject.SetActive(false);
        }
    }

    #region IStateObject implementation

    public void SaveInitialState() {
        m_DynamicSave.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos) {
    }

    public void ResetToInitialState() {
        m_Helicopters.Clear();
        m_Drop.gameObject.SetActive(false);
    }

    public void ResetToPreviousState() {
        m_Helicopters.Clear();
        m_Drop.gameObject.SetActive(false);
    }

    #endregion
}
