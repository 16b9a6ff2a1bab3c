// Stand-in for the uSequencer cutscene plug-in: a sequence runs its own clock on the engine's frame loop, fires
// each event below it when the clock reaches the event's FireTime, lets the event process its time while within
// its Duration, and stops at the end of the sequence's Duration.
using System;
using System.Collections.Generic;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class)]
public class USequencerEventAttribute : Attribute
{
	public string EventPath;

	public USequencerEventAttribute(string eventPath)
	{
		EventPath = eventPath;
	}
}

public abstract class USEventBase : MonoBehaviour
{
	// Seconds into the sequence.
	public float FireTime;
	public float Duration;

	public abstract void FireEvent();

	public abstract void ProcessEvent(float runningTime);
}

public class USSequencer : MonoBehaviour
{
	// Seconds the sequence runs.
	public float Duration = 10.0f;

	bool m_Playing;
	float m_RunningTime;
	readonly List<USEventBase> m_FiredEvents = new List<USEventBase>();

	// Events before that time count as already fired.
	public void SetPlaybackTime(float time)
	{
		m_RunningTime = time;
		m_FiredEvents.Clear();
		foreach (USEventBase evt in GetComponentsInChildren<USEventBase>())
			if (evt.FireTime < time)
				m_FiredEvents.Add(evt);
	}

	public void Play()
	{
		m_Playing = true;
	}

	void Update()
	{
		if (!m_Playing)
			return;

		m_RunningTime += Time.deltaTime;
		foreach (USEventBase evt in GetComponentsInChildren<USEventBase>())
		{
			if (m_RunningTime < evt.FireTime)
				continue;
			if (!m_FiredEvents.Contains(evt))
			{
				m_FiredEvents.Add(evt);
				evt.FireEvent();
			}
			if (m_RunningTime <= evt.FireTime + evt.Duration)
				evt.ProcessEvent(m_RunningTime - evt.FireTime);
		}

		if (m_RunningTime >= Duration)
			m_Playing = false;
	}
}

namespace uSequencerLibrary
{
	// Makes the namespace exist: the game names it in a using directive and uses nothing from it.
	internal static class Library
	{
	}
}
