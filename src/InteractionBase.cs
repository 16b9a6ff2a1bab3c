/*
 * Base for interactive objects. Its virtual members do nothing, return zero or return false, and
 * subclasses override what they need. Start subscribes to the OnEnableInteractions and
 * OnDisableInteractions notifications, which toggle m_IsEnabled. IsActivable reports that flag.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/InteractionBase")]
public class InteractionBase : MonoBehaviour
{
    protected bool m_IsActive = false;
    /// <summary>
    /// When set, it keeps this interaction disabled until its push count reaches 2.
    /// </summary>
    public DistributorInteraction m_Distributor = null;

    protected bool m_IsEnabled = true;

    virtual public void Awake() { }
    virtual public void Start()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "OnEnableInteractions");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDisableInteractions");
    }
    virtual public void Update() { }

    virtual public void Activate(bool playerActivation, bool bladeActivation = false) { }
    virtual public void DeActivate(bool playerActivation) { }

    virtual public Vector2 GetActualInteractivePoint()
    {
        return Vector2.zero;
    }
    virtual public bool IsInteractiveWithPNJ()
    {
        return false;
    }

    virtual public void OnEnter(MovingObject obj) { }
    virtual public void OnExit(MovingObject obj) { }
    virtual public void OnStay(MovingObject obj) { }

    virtual public bool IsActivable()
    {
        return m_IsEnabled;
    }

    public Vector2 m_IconPosition = new Vector2(16, 32);

    public void ForceEnable(bool enabled)
    {
        m_IsEnabled = enabled;
    }

    protected void OnEnableInteractions()
    {
        // For example, a push count of 1 leaves m_IsEnabled unchanged, while 2 enables it.
        if (m_Distributor == null || m_Distributor.GetPushCount() >= 2)
        {
            // enable only if no distributor is set
            // distributor will enable it when needed
            m_IsEnabled = true;
        }
    }
    protected void OnDisableInteractions()
    {
        MovingObject player = GameObject.Find("Perso").GetComponent<MovingObject>();
        // OnExit runs while m_IsEnabled is still true, because subclass OnExit methods return
        // early once it is false.
        OnExit(player);
        m_IsEnabled = false;
    }
}
