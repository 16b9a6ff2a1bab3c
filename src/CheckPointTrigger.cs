/*
 * Records the live camera position when a checkpoint is reached and broadcasts it, together with a
 * fixed player respawn position, as an OnCheckPoint notification. The first activation also
 * unlocks the linked camera zone and announces it.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Trigger/CheckPointTrigger")]
public class CheckPointTrigger : TriggerBase
{
    public GameObject m_LastGoodCameraPosition;
    public Vector3 m_PlayerPosition = Vector3.zero;
    public Vector3 m_CameraPosition = Vector3.zero;
    public CameraZone m_CameraZone;

    public override void Activate()
    {
        if (m_PlayerIn)
        {
            return;
        }

        // GameObject.Find matches by name, so an object named tk2dCamera must exist in the scene;
        // otherwise the next line dereferences null.
        m_LastGoodCameraPosition = GameObject.Find("tk2dCamera");
        m_CameraPosition = m_LastGoodCameraPosition.transform.position;

        Debug.Log("LAST GOOD CAM POSITION = " + m_CameraPosition);

        base.Activate();

		// m_IsActivated is set only at the end of Activate, so the zone unlock runs on the first
		// activation while OnCheckPoint is posted on every one.
		if (!m_IsActivated)
        {
            if (m_CameraZone != null)
            {
                m_CameraZone.m_Unlocked = true;
                NotificationCenter.DefaultCenter.PostNotification(this, "OnCameraZoneUnlocked");
            }
        }


        Hashtable ht = new Hashtable();
        ht.Add("playerPosition", m_PlayerPosition);
        ht.Add("cameraPosition", m_CameraPosition);

        NotificationCenter.DefaultCenter.PostNotification(this, "OnCheckPoint", ht);

		m_IsActivated = true;
    }
}
