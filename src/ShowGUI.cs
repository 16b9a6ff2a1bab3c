/*
 * Sequencer step that asks m_Target to show the GUI selected by m_GUI. It sends immediately when
 * m_RequiredEvents is empty, and otherwise once every listed name has come in as an
 * "OnCutsceneEvent" notification. Update performs the observer add and removal that FireEvent and
 * OnCutsceneEvent request through the two flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[USequencerEventAttribute("Noego/ShowGUI")]
public class ShowGUI : USEventBase 
{
	public List<string> m_RequiredEvents = new List<string>();
	
	public CutsceneEventHandler m_Target;
	public GUIManager.GUIType m_GUI;
	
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
		
		m_Data.Add("event", "ShowGUI");
		// The enum is boxed as itself, and the handler unboxes it as int and converts it back to
		// GUIType; that requires GUIType's underlying type to be int.
		m_Data.Add("GUI", m_GUI);
		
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
