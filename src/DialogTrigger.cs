/*
 * Requests a dialog by id once when activated, and unpauses the game when a dialog with that same
 * id reports that it has finished.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Trigger/DialogTrigger")]
public class DialogTrigger : TriggerBase
{	
	public int m_DialogID = 1;
	
	// Use this for initialization
	public override  void Start ()
	{
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDialogFinished");
		base.Start();
	}
	
	public override void Activate()
	{
		if(m_IsActivated)
		{
			return;
		}
		m_IsActivated = true;
		
        Hashtable ht = new Hashtable();
        ht.Add("dialogID", m_DialogID);

        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateDialog", ht);
	}

    void OnDialogFinished(NotificationCenter.Notification notif)
    {
        // The cast needs data["dialogID"] to be a boxed int; every DialogTrigger receives each
        // finish notice, so only the one whose id matches posts the unpause.
        int dialogID = (int)notif.data["dialogID"];
        if (m_DialogID == dialogID)
        {
            NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
        }
    }
}
