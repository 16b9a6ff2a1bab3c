using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[USequencerEvent("Cydevel/Boss2CheckScreen")]
public class Boss2CheckScreen : USEventBase
{
	public CutsceneEventHandler m_Target;

	public List<string> m_RequiredEvents = new List<string>();

	protected Hashtable m_Data = new Hashtable();

	private int m_EventCount;

	private List<string> m_PendingEvents;

	private bool m_NeedToAddObserver;

	private bool m_NeedToRemoveObserver;

	/// <summary>
	/// Observer changes wait for the next Update, so events posted before then are not counted.
	/// </summary>
	private void Update()
	{
		if (this.m_NeedToAddObserver)
		{
			NotificationCenter.DefaultCenter.AddObserver(this, "OnCutsceneEvent");
			this.m_NeedToAddObserver = false;
		}
		if (this.m_NeedToRemoveObserver)
		{
			NotificationCenter.DefaultCenter.RemoveObserver(this, "OnCutsceneEvent");
			this.m_NeedToRemoveObserver = false;
		}
	}

	public override void FireEvent()
	{
		if (this.m_Target == null)
		{
			Debug.LogWarning("No target set for event");
		}
		else
		{
			// The count starts over on each firing. With no required events, the target fires at
			// once.
			this.m_EventCount = 0;
			this.m_PendingEvents = new List<string>(this.m_RequiredEvents);
			if (this.m_RequiredEvents.Count > 0)
			{
				this.m_NeedToAddObserver = true;
			}
			else
			{
				this.ActualFireEvent();
			}
		}
	}

	public override void ProcessEvent(float deltaTime)
	{
	}

	protected void ActualFireEvent()
	{
		this.m_Data.Clear();
		this.m_Data.Add("event", "Boss2CheckScreen");
		this.m_Target.ProcessEvent(this.m_Data);
	}

	private void OnCutsceneEvent(NotificationCenter.Notification notif)
	{
		// The notification data must hold a string under "event". Each listed name counts once for
		// each time it is listed; a repeat or any other name counts nothing and fires nothing, so
		// the step fires once, when the last missing name arrives.
		string evt = (string)notif.data["event"];
		if (!this.m_PendingEvents.Remove(evt))
		{
			return;
		}
		this.m_EventCount++;
		if (this.m_EventCount == this.m_RequiredEvents.Count)
		{
			this.m_NeedToRemoveObserver = true;
			this.ActualFireEvent();
		}
	}
}
