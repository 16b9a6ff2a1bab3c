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
		// Repeats of a listed name each count, so the total can be reached early.
		if(m_RequiredEvents.Contains(evt))
			m_EventCount ++;
		
		// Later notifications before Update removes the observer show the credits again.
		if(m_EventCount == m_RequiredEvents.Count)
		{
			m_NeedToRemoveObserver = true;
			ActualFireEvent();
		}
	}
}
