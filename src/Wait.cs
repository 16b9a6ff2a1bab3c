/*
 * Sends a "Wait" request with m_Duration and m_FinishedEvent to m_Target when the sequencer fires
 * this event. If m_RequiredEvents is non-empty, sending waits until each listed name has arrived
 * through "OnCutsceneEvent" notifications. Subscribing and unsubscribing are only flagged by
 * FireEvent and OnCutsceneEvent and carried out in Update.
 */
using UnityEngine;
using System.Collections;

[USequencerEvent("Cydevel/Wait")]
public class Wait : USEventBase
{			
	protected Hashtable m_Data = new Hashtable();
	
	public string m_FinishedEvent;
	public CutsceneEventHandler m_Target;
	public float m_Duration;
	
	public System.Collections.Generic.List<string> m_RequiredEvents = new System.Collections.Generic.List<string>();
	
	private int m_EventCount;
	private System.Collections.Generic.List<string> m_PendingEvents;
	private bool m_NeedToAddObserver;
	private bool m_NeedToRemoveObserver;
	
	void Update ()
	{
		// Notifications posted before this Update runs are not seen, since the observer is only
		// added here.
		if( m_NeedToAddObserver == true )
		{
			NotificationCenter.DefaultCenter.AddObserver(this, "OnCutsceneEvent");
			m_NeedToAddObserver = false;
		}
		
		if( m_NeedToRemoveObserver == true )
		{
			// This removal is requested from inside OnCutsceneEvent and is carried out here on a
			// later Update.
			NotificationCenter.DefaultCenter.RemoveObserver(this, "OnCutsceneEvent");
			m_NeedToRemoveObserver = false;
		}
	}
	
	public override void FireEvent ()
	{
		if(m_Target == null)
		{
			Debug.LogWarning("No target set for event");
			return;
		}
		
		// Counters reset on each firing; the pending list is a copy, so m_RequiredEvents stays
		// intact for the count check and later firings.
		m_EventCount = 0;
		m_PendingEvents = new System.Collections.Generic.List<string>(m_RequiredEvents);
		if( m_RequiredEvents.Count > 0 )
		{
			m_NeedToAddObserver = true;
		}
		else
		{
			ActualFireEvent();
		}
	}
	
	public override void ProcessEvent (float deltaTime){}
	
	protected void ActualFireEvent()
	{
		// Hashtable.Add throws on a duplicate key, so the reused table is cleared before each
		// send.
		m_Data.Clear();
		m_Data.Add("event", "Wait");
		m_Data.Add("duration", m_Duration);
		m_Data.Add("onFinished", m_FinishedEvent);
		m_Target.ProcessEvent(m_Data);	
	}
	
	void OnCutsceneEvent(NotificationCenter.Notification notif)
	{
		string evt = (string)notif.data["event"];
		// Each listed name counts once for each time it is listed; a repeat or any other name counts
		// nothing and fires nothing, so the step fires once, when the last missing name arrives.
		if( !m_PendingEvents.Remove(evt) )
		{
			return;
		}
		m_EventCount++;
		
		// Compared with the full list length, for example ["A","A","B"] needs three matching
		// notifications.
		if( m_EventCount == m_RequiredEvents.Count )
		{
			m_NeedToRemoveObserver = true;
			ActualFireEvent();
		}
	}
}
