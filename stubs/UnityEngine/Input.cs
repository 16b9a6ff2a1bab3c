// Stand-in for the engine's Input: keys, mouse buttons, the mouse position and axes, as the host sets them
// between frames, and touches (none on this machine). A key is "down" or "up" only in the frame in which it
// changed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Now = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Before = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Touch[] s_Touches = new Touch[0];

		public static Vector3 mousePosition;

		// Host: holds or releases a key or a mouse button (KeyCode.Mouse0..) from the next frame on.
		public static void SetKey(KeyCode key, bool held)
		{
			if (held)
				s_Held.Add(key);
			else
				s_Held.Remove(key);
		}

		// Host: sets an axis by name.
		public static void SetAxis(string axisName, float value)
		{
			s_Axes[axisName] = value;
		}

		internal static void Reset()
		{
			s_Held.Clear();
			s_Now = new HashSet<KeyCode>();
			s_Before = new HashSet<KeyCode>();
			s_Axes.Clear();
			mousePosition = Vector3.zero;
		}

		internal static void BeginFrame()
		{
			s_Before = s_Now;
			s_Now = new HashSet<KeyCode>(s_Held);
		}

		public static bool GetKey(KeyCode key) { return s_Now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Now.Contains(key) && !s_Before.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_Now.Contains(key) && s_Before.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static float GetAxis(string axisName)
		{
			float value;
			return s_Axes.TryGetValue(axisName, out value) ? value : 0.0f;
		}

		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }

		public static string[] GetJoystickNames() { return new string[0]; }

		// The engine's key names: "a", "1", "up", "return", "left shift", "joystick 1 button 0", ...
		static KeyCode KeyFromName(string name)
		{
			string n = name.ToLowerInvariant();
			switch (n)
			{
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				case "enter": return KeyCode.KeypadEnter;
			}
			if (n.Length == 1 && char.IsDigit(n[0]))
				return KeyCode.Alpha0 + (n[0] - '0');
			if (n.StartsWith("joystick button "))
				return KeyCode.JoystickButton0 + int.Parse(n.Substring(16));
			if (n.StartsWith("joystick ") && n.Contains(" button "))
			{
				string[] parts = n.Split(' ');
				return KeyCode.Joystick1Button0 + (int.Parse(parts[1]) - 1) * 20 + int.Parse(parts[3]);
			}
			string compact = n.Replace(" ", "");
			foreach (KeyCode k in Enum.GetValues(typeof(KeyCode)))
				if (k.ToString().ToLowerInvariant() == compact)
					return k;
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}
	}
}
