// Stand-in for the engine's legacy Animation (Animation, AnimationState, AnimationClip, PlayMode): named clips
// with a length and events, run on the frame loop; the clips are plain data (Resources/AnimationClips.txt)
// with no curves, so nothing moves: time runs, events fire and clips played once stop at their end.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4,
	}

	public class AnimationClip : Object
	{
		internal class Event
		{
			public float time;
			public string function;
			public string parameter;
		}

		static Dictionary<string, AnimationClip> s_Clips;

		internal float m_Length;
		internal bool m_Loop;
		internal readonly List<Event> m_Events = new List<Event>();

		public float length { get { return m_Length; } }

		// The host's way to a clip: the clip of that name in Resources/AnimationClips.txt, or null (logged).
		public static AnimationClip Named(string name)
		{
			if (s_Clips == null)
				s_Clips = Load();
			AnimationClip clip;
			if (!s_Clips.TryGetValue(name, out clip))
			{
				Debug.LogError("Animation clip '" + name + "' is not in AnimationClips.");
				return null;
			}
			return clip;
		}

		// One clip a line: <clipName> <length> <once|loop> [<time>:<function>[:<parameter>] ...] (see the file).
		static Dictionary<string, AnimationClip> Load()
		{
			Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
			TextAsset data = Resources.Load("AnimationClips") as TextAsset;
			if (data == null)
			{
				Debug.LogError("Resources/AnimationClips could not be found.");
				return clips;
			}
			foreach (string raw in data.text.Split('\n'))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				string[] parts = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				AnimationClip clip = new AnimationClip();
				clip.name = parts[0];
				bool ok = parts.Length >= 3 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out clip.m_Length)
					&& (parts[2] == "once" || parts[2] == "loop") && clip.m_Length >= 0.0f;
				if (ok)
				{
					clip.m_Loop = parts[2] == "loop";
					ok = !clip.m_Loop || clip.m_Length > 0.0f;
				}
				for (int i = 3; ok && i < parts.Length; i++)
				{
					string[] fields = parts[i].Split(new char[] { ':' }, 3);
					Event e = new Event();
					ok = fields.Length >= 2 && fields[1].Length > 0
						&& float.TryParse(fields[0], NumberStyles.Float, CultureInfo.InvariantCulture, out e.time)
						&& e.time >= 0.0f && e.time <= clip.m_Length;
					if (!ok)
						break;
					e.function = fields[1];
					e.parameter = fields.Length == 3 ? fields[2] : null;
					// Kept in time order; events of one time fire in the order the line gives them.
					int at = clip.m_Events.Count;
					while (at > 0 && clip.m_Events[at - 1].time > e.time)
						at--;
					clip.m_Events.Insert(at, e);
				}
				if (!ok)
				{
					Debug.LogError("AnimationClips: bad line '" + line + "'.");
					continue;
				}
				clips[clip.name] = clip;
			}
			return clips;
		}
	}

	// A clip as one Animation plays it: its own time and speed; enabled means playing.
	public class AnimationState
	{
		internal AnimationClip m_Clip;
		readonly string m_Name;

		internal AnimationState(string name, AnimationClip clip)
		{
			m_Name = name;
			m_Clip = clip;
			speed = 1.0f;
		}

		public string name { get { return m_Name; } }
		public AnimationClip clip { get { return m_Clip; } }
		public float length { get { return m_Clip.m_Length; } }
		public float time { get; set; }
		public float speed { get; set; }
		public bool enabled { get; set; }

		public float normalizedTime
		{
			get { return length > 0.0f ? time / length : 0.0f; }
			set { time = value * length; }
		}

		internal AnimationState Copy()
		{
			AnimationState copy = new AnimationState(m_Name, m_Clip);
			copy.time = time;
			copy.speed = speed;
			copy.enabled = enabled;
			return copy;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		// The states, with the component they belong to: Instantiate copies fields as they are, so a clone
		// finds the original's list and makes its own.
		class StateList : List<AnimationState>
		{
			public Animation owner;
		}

		StateList m_States;
		AnimationClip m_Clip;
		bool m_WasLive;
		int m_LiveFrame;
		int m_LastUpdateFrame;

		// Plays clip when the component is enabled on an active object.
		public bool playAutomatically = true;

		public AnimationClip clip
		{
			get { CheckEnabled(); return m_Clip; }
			set { CheckEnabled(); m_Clip = value; }
		}

		public AnimationState this[string name]
		{
			get
			{
				CheckEnabled();
				foreach (AnimationState state in m_States)
					if (state.name == name)
						return state;
				return null;
			}
		}

		// Adds clip under newName (replacing a state of that name); the first clip added becomes clip.
		public void AddClip(AnimationClip clip, string newName)
		{
			OwnStates();
			AnimationState state = new AnimationState(newName, clip);
			int index = 0;
			while (index < m_States.Count && m_States[index].name != newName)
				index++;
			if (index < m_States.Count)
				m_States[index] = state;
			else
				m_States.Add(state);
			if (m_Clip == null)
				m_Clip = clip;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState state = this[name];
			return state != null ? state.m_Clip : null;
		}

		public bool Play()
		{
			CheckEnabled();
			if (m_Clip == null)
				return false;
			foreach (AnimationState state in m_States)
				if (state.m_Clip == m_Clip)
					return Play(state.name, PlayMode.StopSameLayer);
			return Play(m_Clip.name, PlayMode.StopSameLayer);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		// Every state is on one layer, so both modes stop all the others. A stopped clip starts from 0, a
		// playing one goes on from where it is.
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState played = this[animation];
			if (played == null)
			{
				Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState state in m_States)
				if (state != played)
				{
					state.enabled = false;
					state.time = 0.0f;
				}
			if (!played.enabled)
				played.time = 0.0f;
			played.enabled = true;
			return true;
		}

		public void Stop()
		{
			CheckEnabled();
			foreach (AnimationState state in m_States)
			{
				state.enabled = false;
				state.time = 0.0f;
			}
		}

		public void Rewind()
		{
			CheckEnabled();
			foreach (AnimationState state in m_States)
				state.time = 0.0f;
		}

		// Applies the states' current time without advancing and fires no event. The clips hold no curves
		// (the art is missing), so there is no pose to write: nothing the scripts read changes.
		public void Sample()
		{
			CheckEnabled();
		}

		public IEnumerator GetEnumerator()
		{
			CheckEnabled();
			return m_States.ToArray().GetEnumerator();
		}

		// Each frame: every playing state moves on by deltaTime * speed and fires the events it passes.
		internal override void EngineUpdate()
		{
			CheckEnabled();
			if (!m_WasLive)
				return;
			m_LastUpdateFrame = Time.frameCount;
			foreach (AnimationState state in m_States.ToArray())
			{
				if (!IsLive())
					return;
				if (state.enabled)
					Advance(state, Time.deltaTime * state.speed);
			}
		}

		// The state's time and playing flag are set before its events fire, so a handler that plays, stops
		// or rewinds keeps what it set. The game never plays a clip backwards: a speed of 0 or less holds.
		void Advance(AnimationState state, float delta)
		{
			if (delta <= 0.0f)
				return;
			AnimationClip clip = state.m_Clip;
			float from = state.time;
			float to = from + delta;
			if (!clip.m_Loop)
			{
				bool ended = to >= clip.m_Length;
				if (ended)
				{
					to = clip.m_Length;
					state.enabled = false;
				}
				state.time = to;
				FireEvents(clip, from, to, ended);
				return;
			}
			int loops = 0;
			while (to >= clip.m_Length)
			{
				to -= clip.m_Length;
				loops++;
			}
			state.time = to;
			for (int i = 0; i < loops; i++)
				FireEvents(clip, i == 0 ? from : 0.0f, clip.m_Length, true);
			FireEvents(clip, loops == 0 ? from : 0.0f, to, false);
		}

		// Fires the events with from <= time < to (time <= to when to is the clip's end).
		void FireEvents(AnimationClip clip, float from, float to, bool toEnd)
		{
			foreach (AnimationClip.Event e in clip.m_Events)
				if (e.time >= from && (e.time < to || (toEnd && e.time <= to)))
					gameObject.SendMessage(e.function, e.parameter, SendMessageOptions.DontRequireReceiver);
		}

		bool IsLive()
		{
			return m_Awoken && !m_Destroyed && enabled && gameObject.activeInHierarchy;
		}

		// The engine tells only scripts of their enabling, so the component notices it when it is next
		// touched or updated: live now, and not live before or not updated in a frame since (an object
		// hidden and shown again before the frame's animation step counts as never hidden). Then it plays
		// clip if playAutomatically.
		void CheckEnabled()
		{
			OwnStates();
			bool live = IsLive();
			bool wasLive = m_WasLive && Math.Max(m_LastUpdateFrame, m_LiveFrame) >= Time.frameCount - 1;
			m_WasLive = live;
			if (!live || wasLive)
				return;
			m_LiveFrame = Time.frameCount;
			if (playAutomatically && m_Clip != null)
				Play();
		}

		void OwnStates()
		{
			if (m_States != null && ReferenceEquals(m_States.owner, this))
				return;
			StateList own = new StateList();
			own.owner = this;
			if (m_States != null)
			{
				foreach (AnimationState state in m_States)
					own.Add(state.Copy());
				m_WasLive = false;
			}
			m_States = own;
		}
	}
}
