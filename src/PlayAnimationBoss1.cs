/*
 * Sequencer step that asks m_Target to play the Boss1 animation named in m_AnimName, with
 * m_FinishedEvent as the follow-up name. It sends at once when m_RequiredEvents is empty, and
 * otherwise after each listed name has arrived as an "OnCutsceneEvent" notification. Update
 * applies the deferred observer add and removal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[USequencerEventAttribute("Noego/PlayAnimationBoss1")]
public class PlayAnimationBoss1 : USEventBase 
{
	public List<string> m_RequiredEvents = new List<string>();
	public string m_FinishedEvent;
	
	public CutsceneEventHandler m_Target;
	public string m_AnimName;
	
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
		
		m_Data.Add("event", "PlayAnimationBoss1");
		// The name goes through unchecked; the handler passes it straight to
		// Boss1.CutscenePlayAnimation.
		m_Data.Add("animName", m_AnimName);
		m_Data.Add("onFinished", m_FinishedEvent);
		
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
		
		if(m_EventCount == m_RequiredEvents.Count)
		{
			m_NeedToRemoveObserver = true;
			ActualFireEvent();
		}
	}
}
