/*
 * Shows a look icon on the object while the trigger is active and hides it when deactivated;
 * DisplayDialog requests the dialog by id, and a matching OnDialogFinished notice unpauses the
 * game.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Trigger/DialogTrigger")]
public class MonologTrigger : TriggerBase
{	
	public Vector2 m_RelativeIconPosition;

	public IconLoader m_IconLoader;
	private IconAction m_ActionIcon;
    public int m_DialogID = 1;

	// Use this for initialization
	public override  void Start ()
	{
		if(m_IconLoader == null)
		{
			// Falls back to the first IconLoader in the scene; Start must run before Activate or
			// DeActivate, since both use the icon created here.
			m_IconLoader = (IconLoader)FindObjectOfType(typeof(IconLoader));
		}
		m_ActionIcon = m_IconLoader.InstantiateIcon("Pop_Look").GetComponent<IconAction>();
		m_ActionIcon.Initialize(gameObject, m_RelativeIconPosition);
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnDialogFinished");
	}
	
	public override void Activate()
	{
		if(m_IsActivated)
		{
			return;
		}
		m_IsActivated = true;
		
		m_ActionIcon.Activate();
	}
	
	public override void DeActivate()
	{
		// The guards make repeated Activate or DeActivate calls no-ops, so the icon is toggled
		// only on real state changes.
		if(!m_IsActivated)
		{
			return;
		}
		m_IsActivated = false;
		
		m_ActionIcon.DeActivate();
	}
	
	public void DisplayDialog()
	{
		Hashtable ht = new Hashtable();
        ht.Add("dialogID", m_DialogID);

        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateDialog", ht);
	}

    void OnDialogFinished(NotificationCenter.Notification notif)
    {
        int dialogID = (int)notif.data["dialogID"];
        if (m_DialogID == dialogID)
        {
            NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
        }
    }
}
