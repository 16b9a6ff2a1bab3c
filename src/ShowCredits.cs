using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows the credits through GameManager after the required events. It sends no completion
/// notification.
/// </summary>
[USequencerEventAttribute("Noego/ShowCredits")]
public class ShowCredits : USEventBase 
{
	public List<string> m_RequiredEvents = new List<string>();
	
	public CutsceneEventHandler m_Target;
	
	protected Hashtable m_Data = new Hashtable();
	private int m_EventCount = 0;
	private List<string> m_PendingEvents;
	
	private bool m_NeedToAddObserver = false;
	private bool m_NeedToRemoveObserver = false;
	
	/// <summary>
	/// Add and remove are applied in Update so the observer list never changes during a dispatch.
	/// </summary>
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
		
		// The count resets for replay. An empty list shows the credits at once.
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
		
		m_Data.Add("event", "ShowCredits");
		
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
