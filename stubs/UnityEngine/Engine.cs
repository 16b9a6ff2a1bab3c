// Stand-in for the engine's player loop: the class the host calls to load scenes and run frames. It keeps
// every object, calls the engine's messages by name (Awake, OnEnable, Start, Update, LateUpdate, ...),
// runs coroutines and Invoke, destroys at the end of the frame and loads scenes the host builds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
		}

		class PendingDestroy
		{
			public Object target;
			public float time;
		}

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Invocation> s_Invokes = new List<Invocation>();
		static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
		static readonly List<KeyValuePair<string, Action>> s_Scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static List<Component> s_Building;
		static bool s_InFrame;
		static int s_PendingLevel = -1;

		// The fixed step the host runs frames at, in seconds.
		public static float frameTime = 1.0f / 60.0f;

		// Set by Application.Quit: the host ends its loop.
		public static bool quitRequested { get; internal set; }

		// The host names a scene and gives the code that builds its objects; the order gives the build index.
		public static void AddScene(string name, Action build)
		{
			s_Scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static int SceneIndex(string name)
		{
			return s_Scenes.FindIndex(s => s.Key == name);
		}

		internal static void LoadLevel(int index)
		{
			if (index < 0 || index >= s_Scenes.Count)
			{
				Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (s_InFrame)
				s_PendingLevel = index;
			else
				DoLoadLevel(index);
		}

		static void DoLoadLevel(int index)
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (go.transform.parent == null && !go.m_DontDestroyOnLoad && !go.m_Destroyed)
					DestroyNow(go);
			Application.loadedLevel = index;
			Application.loadedLevelName = s_Scenes[index].Key;
			Build(s_Scenes[index].Value);
			foreach (GameObject go in s_Objects.ToArray())
				if (go.activeInHierarchy)
					SendToObject(go, "OnLevelWasLoaded", index);
		}

		// A fresh start for the host: every object goes, those kept through loads too, with what was scheduled.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (go.transform.parent == null && !go.m_Destroyed)
					DestroyNow(go);
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_Destroys.Clear();
			s_PendingLevel = -1;
			quitRequested = false;
			Input.Reset();
			Time.Reset();
		}

		// Builds objects as a scene does: their fields are set before any Awake runs.
		public static void Build(Action build)
		{
			List<Component> outer = s_Building;
			s_Building = new List<Component>();
			List<Component> added = s_Building;
			try
			{
				build();
			}
			finally
			{
				s_Building = outer;
			}
			foreach (Component c in added)
				if (!c.m_Awoken && !c.m_Destroyed && c.gameObject.activeInHierarchy)
					Wake(c);
		}

		// One frame of the engine: time, input, Start, Update, Invoke, coroutines, LateUpdate, destroys, loads.
		public static void Step()
		{
			Time.Advance(frameTime);
			Input.BeginFrame();
			s_InFrame = true;
			try
			{
				List<Behaviour> active = ActiveBehaviours();
				RunStarts(active);
				// FixedUpdate runs exactly once per Step, just before Update, unlike Unity, which
				// calls it on its own fixed timestep zero or more times per frame.
				Broadcast(active, "FixedUpdate");
				Broadcast(active, "Update");
				RunInvokes();
				// A coroutine started during Update has already run to its first yield, and a null
				// yield is resumed by this pass in the same frame, whereas Unity resumes it only
				// after the next frame's Update.
				RunCoroutines(false);
				active = ActiveBehaviours();
				foreach (Behaviour b in active)
					if (b.enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
						b.EngineUpdate();
				Broadcast(active, "LateUpdate");
				RunCoroutines(true);
				RunDestroys();
			}
			finally
			{
				s_InFrame = false;
			}
			if (s_PendingLevel >= 0)
			{
				int level = s_PendingLevel;
				s_PendingLevel = -1;
				DoLoadLevel(level);
			}
		}

		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
		}

		internal static List<GameObject> AllObjects()
		{
			return new List<GameObject>(s_Objects);
		}

		internal static IEnumerable<Component> ActiveComponents(Type type)
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components.ToArray())
						if (type.IsInstanceOfType(c) && !c.m_Destroyed)
							yield return c;
		}

		// The enabled behaviours of the active objects, walking the hierarchy from its roots.
		static List<Behaviour> ActiveBehaviours()
		{
			List<Behaviour> list = new List<Behaviour>();
			foreach (GameObject go in s_Objects.ToArray())
				if (go.transform.m_Parent == null)
					CollectActive(go, list);
			return list;
		}

		static void CollectActive(GameObject go, List<Behaviour> list)
		{
			if (!go.m_ActiveSelf || go.m_Destroyed)
				return;
			foreach (Component c in go.m_Components)
			{
				Behaviour b = c as Behaviour;
				if (b != null && b.enabled && c.m_Awoken && !c.m_Destroyed)
					list.Add(b);
			}
			foreach (Transform child in go.transform.m_Children)
				CollectActive(child.gameObject, list);
		}

		internal static void ComponentAdded(Component c)
		{
			if (s_Building != null)
				s_Building.Add(c);
			else if (c.gameObject.activeInHierarchy)
				Wake(c);
		}

		static void Wake(Component c)
		{
			c.m_Awoken = true;
			Message(c, "Awake");
			Behaviour b = c as Behaviour;
			if (b != null && b.enabled && !c.m_Destroyed && c.gameObject.activeInHierarchy)
				Message(c, "OnEnable");
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			foreach (Component c in go.GetComponentsInChildren<Component>(true))
			{
				if (!c.gameObject.m_ActiveSelf || c.m_Destroyed || (nowActive && !c.gameObject.activeInHierarchy))
					continue;
				if (nowActive && s_Building != null && !c.m_Awoken)
					continue;
				if (nowActive && !c.m_Awoken)
					Wake(c);
				else if (c is Behaviour && ((Behaviour)c).enabled && c.m_Awoken)
				{
					Message(c, nowActive ? "OnEnable" : "OnDisable");
					if (!nowActive && c is MonoBehaviour)
						StopCoroutines((MonoBehaviour)c, null, null);
				}
			}
		}

		static void RunStarts(List<Behaviour> active)
		{
			foreach (Behaviour b in active)
			{
				MonoBehaviour m = b as MonoBehaviour;
				if (m != null && !m.m_Started && m.enabled && m.gameObject.activeInHierarchy && !m.m_Destroyed)
				{
					m.m_Started = true;
					Message(m, "Start");
				}
			}
		}

		static void Broadcast(List<Behaviour> active, string message)
		{
			foreach (Behaviour b in active)
				if (b is MonoBehaviour && ((MonoBehaviour)b).m_Started && b.enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
					Message(b, message);
		}

		// Sends an engine message to every script of every active object (OnApplicationQuit, OnApplicationPause).
		internal static void SendToAll(string message, object value)
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (go.activeInHierarchy)
					SendToObject(go, message, value);
		}

		// The program suspended (true) or resumed (false) by its platform: every script hears OnApplicationPause.
		public static void ApplicationPause(bool paused)
		{
			SendToAll("OnApplicationPause", paused);
		}

		static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> methods;
			if (!s_Methods.TryGetValue(type, out methods))
				s_Methods[type] = methods = new Dictionary<string, MethodInfo>();
			MethodInfo found;
			if (methods.TryGetValue(name, out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1)
					{
						found = m;
						break;
					}
			methods[name] = found;
			return found;
		}

		// Calls the method by name on one script; true when the script has such a method.
		internal static bool Message(Component c, string name, object value = null)
		{
			if (!(c is MonoBehaviour))
				return false;
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null)
				return false;
			Invoke(c, m, value);
			return true;
		}

		internal static object CallMethod(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null)
			{
				Debug.LogError("Method " + name + " not found on " + c.GetType().Name);
				return null;
			}
			return Invoke(c, m, value);
		}

		static object Invoke(Component c, MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type p = ps[0].ParameterType;
				if (value != null && !p.IsInstanceOfType(value))
				{
					try
					{
						value = Convert.ChangeType(value, p);
					}
					catch (Exception)
					{
						Debug.LogError("Failed to call function " + m.Name + " of class " + c.GetType().Name + ": the parameter does not match.");
						return null;
					}
				}
				else if (value == null && p.IsValueType)
					value = Activator.CreateInstance(p);
				args = new object[] { value };
			}
			try
			{
				return m.Invoke(c, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static bool SendToObject(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
				if (!c.m_Destroyed)
					received |= Message(c, name, value);
			return received;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			co.m_MethodName = methodName;
			co.m_Stack.Push(routine);
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				co.m_Done = true;
				return co;
			}
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			co.m_Waiting = null;
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					co.m_Stack.Clear();
					co.m_Stack.Push(top);
				}
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0)
						co.m_Done = true;
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					co.m_Stack.Push((IEnumerator)current);
					continue;
				}
				co.m_Waiting = current;
				if (current is WaitForSeconds)
					co.m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done || co.m_Owner.m_Destroyed)
				{
					co.m_Done = true;
					s_Coroutines.Remove(co);
					continue;
				}
				object w = co.m_Waiting;
				bool ready;
				if (w is WaitForEndOfFrame)
					ready = endOfFrame;
				else if (endOfFrame)
					ready = false;
				else if (w is WaitForSeconds)
					ready = Time.time >= co.m_ResumeTime;
				else if (w is Coroutine)
					ready = ((Coroutine)w).m_Done;
				else
					ready = true;
				if (ready)
					Advance(co);
				if (co.m_Done)
					s_Coroutines.Remove(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Owner != owner)
					continue;
				if (methodName != null && co.m_MethodName != methodName)
					continue;
				if (routine != null && co.m_Routine != routine)
					continue;
				co.m_Done = true;
				s_Coroutines.Remove(co);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			Invocation inv = new Invocation();
			inv.owner = owner;
			inv.method = method;
			inv.time = Time.time + time;
			s_Invokes.Add(inv);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Invokes.Exists(i => i.owner == (object)owner && (method == null || i.method == method));
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in s_Invokes.ToArray())
			{
				if (inv.owner.m_Destroyed)
				{
					s_Invokes.Remove(inv);
					continue;
				}
				if (Time.time < inv.time || !s_Invokes.Contains(inv))
					continue;
				s_Invokes.Remove(inv);
				CallMethod(inv.owner, inv.method, null);
			}
		}

		internal static void Destroy(Object obj, float t)
		{
			if (obj == null)
				return;
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			PendingDestroy d = new PendingDestroy();
			d.target = obj;
			d.time = Time.time + t;
			s_Destroys.Add(d);
			// With t at or below zero and no Step running, the target, along with every other
			// destroy already due, is destroyed at once. Unity never destroys immediately: it
			// always waits until after the current frame's updates.
			if (!s_InFrame && t <= 0.0f)
				RunDestroys();
		}

		static void RunDestroys()
		{
			foreach (PendingDestroy d in s_Destroys.ToArray())
				if (Time.time >= d.time)
				{
					s_Destroys.Remove(d);
					DestroyNow(d.target);
				}
		}

		static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.m_Children.ToArray())
					DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToArray())
					if (!(c is Transform))
						DestroyNow(c);
				// Taken out of the lists, then marked destroyed.
				if (go.transform.m_Parent != null)
					go.transform.m_Parent.m_Children.Remove(go.transform);
				s_Objects.Remove(go);
				go.m_Destroyed = true;
				go.transform.m_Destroyed = true;
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				Behaviour b = comp as Behaviour;
				if (b != null && b.enabled && comp.m_Awoken && comp.gameObject.activeInHierarchy)
					Message(comp, "OnDisable");
				if (comp.m_Awoken)
					Message(comp, "OnDestroy");
				comp.gameObject.m_Components.Remove(comp);
				comp.m_Destroyed = true;
				if (comp is MonoBehaviour)
				{
					StopCoroutines((MonoBehaviour)comp, null, null);
					CancelInvoke((MonoBehaviour)comp, null);
				}
				return;
			}
			obj.m_Destroyed = true;
		}

		internal static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject;
			if (source == null)
				source = ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> added = new List<Component>();
			List<Component> outer = s_Building;
			s_Building = added;
			GameObject clone;
			try
			{
				clone = CloneTree(source, null, map);
				clone.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform))
						CopyFields(pair.Key, pair.Value, map);
			}
			finally
			{
				s_Building = outer;
			}
			foreach (Component c in added)
				if (!c.m_Destroyed && c.gameObject.activeInHierarchy)
					Wake(c);
			return original is GameObject ? (Object)clone : map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.layer = source.layer;
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null)
			{
				go.transform.m_Parent = parent;
				parent.m_Children.Add(go.transform);
			}
			// Only the local position, scale and rotation are copied, so a clone of a child object
			// takes the child's local values even though it has no parent. Unity's Instantiate
			// keeps the original's world position and rotation.
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localScale = source.transform.localScale;
			go.transform.localRotation = source.transform.localRotation;
			foreach (Component c in source.m_Components)
				if (!(c is Transform) && !c.m_Destroyed)
				{
					Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
					copy.m_GameObject = go;
					go.m_Components.Add(copy);
					if (c is Behaviour)
						((Behaviour)copy).enabled = ((Behaviour)c).enabled;
					s_Building.Add(copy);
					map[c] = copy;
				}
			foreach (Transform child in source.transform.m_Children)
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			Object mapped;
			if (!ReferenceEquals(o, null) && map.TryGetValue(o, out mapped))
				return mapped;
			Array array = value as Array;
			if (array != null && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}
	}
}
