// Replacement for the community NotificationCenter script the game uses as its event bus, written from its
// callers: observers register by notification name, a post reaches every observer still alive through
// SendMessage with the notification's name, so handlers with or without the Notification parameter run.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter
{
	public class Notification
	{
		public Component sender;
		public string name;
		public Hashtable data;

		public Notification(Component aSender, string aName, Hashtable aData)
		{
			sender = aSender;
			name = aName;
			data = aData;
		}
	}

	static NotificationCenter s_DefaultCenter;
	readonly Dictionary<string, List<Component>> m_Observers = new Dictionary<string, List<Component>>();

	public static NotificationCenter DefaultCenter
	{
		get
		{
			if (s_DefaultCenter == null)
				s_DefaultCenter = new NotificationCenter();
			return s_DefaultCenter;
		}
	}

	public void AddObserver(Component observer, string name)
	{
		List<Component> list;
		if (!m_Observers.TryGetValue(name, out list))
			m_Observers[name] = list = new List<Component>();
		if (!list.Contains(observer))
			list.Add(observer);
	}

	public void RemoveObserver(Component observer, string name)
	{
		List<Component> list;
		if (m_Observers.TryGetValue(name, out list))
			list.Remove(observer);
	}

	public void PostNotification(Component aSender, string aName)
	{
		PostNotification(aSender, aName, null);
	}

	public void PostNotification(Component aSender, string aName, Hashtable aData)
	{
		List<Component> list;
		if (!m_Observers.TryGetValue(aName, out list))
			return;
		Notification notification = new Notification(aSender, aName, aData);
		foreach (Component observer in list.ToArray())
		{
			if (observer == null)
				list.Remove(observer);
			else
				observer.SendMessage(aName, notification, SendMessageOptions.DontRequireReceiver);
		}
	}
}
