/*
 * Sequencer step that tells m_Target to lock the camera onto m_CameraTarget. It sends at once when
 * m_RequiredEvents is empty, or else after each listed name has come in through an
 * "OnCutsceneEvent" notification. FireEvent resets the counter and the pending copy, Update does
 * the deferred observer add and removal, and OnCutsceneEvent triggers the send.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[USequencerEventAttribute("Noego/LockCamera")]
public class LockCamera : USEventBase 
{
	public List<string> m_RequiredEvents = new List<string>();
	
	public CutsceneEventHandler m_Target;
	public Transform m_CameraTarget;
	
	protected Hashtable m_Data = new Hashtable();
	private int m_EventCount = 0;
	private List<string> m_PendingEvents;
	
	private bool m_NeedToAddObserver = false;
	private bool m_NeedToRemoveObserver = false;
	
	private void Update()
	{
		if(m_NeedToAddObserver)
		{
			NotificationCenter.DefaultCenter.AddObserver(this, "OnCutsceneEvent");
			m_NeedToAddObserver = false;
		}
		
		if(m_NeedToRemoveObserver)
		{
			NotificationCenter.DefaultCenter.RemoveObserver(this, "OnCutsceneEvent");
			m_NeedToRemoveObserver = false;
		}
	}
	
	public override void FireEvent() 
	{
		if(m_Target == null)
		{
			Debug.LogWarning("No target set for event");
			return;
		}
		
		m_EventCount = 0;
		m_PendingEvents = new List<string>(m_RequiredEvents);
		if(m_RequiredEvents.Count > 0)
			m_NeedToAddObserver = true;
		else
			ActualFireEvent();
	}

	public override void ProcessEvent(float deltaTime)
	{
	}
	
	protected void ActualFireEvent()
	{
		m_Data.Clear();
		
		m_Data.Add("event", "LockCamera");
		// No "onFinished" key is sent, and a null m_CameraTarget is passed through unchanged.
		m_Data.Add("target", m_CameraTarget);
		
		m_Target.ProcessEvent(m_Data);
	}
	
	private void OnCutsceneEvent(NotificationCenter.Notification notif)
	{
		string evt = (string) notif.data["event"];
		// Each listed name counts once for each time it is listed; a repeat or any other name counts
		// nothing and fires nothing, so the step fires once, when the last missing name arrives.
		if(!m_PendingEvents.Remove(evt))
			return;
		m_EventCount ++;
		
		// With a list of ["A", "A", "B"], three matching arrivals are needed: the order A, B, A
		// sends on the third.
		if(m_EventCount == m_RequiredEvents.Count)
		{
			m_NeedToRemoveObserver = true;
			ActualFireEvent();
		}
	}
}
