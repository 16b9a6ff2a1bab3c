// Stand-in for the platform's game events service (telemetry and the user's status): logs each event it is
// sent and keeps it in the order sent (Sent); nothing leaves the machine.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class GameEventsService
{
	public class GameEvent
	{
		public string name;
		public Hashtable fields;
	}

	static readonly List<GameEvent> s_Sent = new List<GameEvent>();

	public static IList<GameEvent> Sent
	{
		get { return s_Sent.AsReadOnly(); }
	}

	public static void Send(string eventName, Hashtable fields)
	{
		GameEvent sent = new GameEvent();
		sent.name = eventName;
		sent.fields = fields;
		s_Sent.Add(sent);

		string text = "[GameEventsService] " + eventName;
		foreach (DictionaryEntry field in fields)
			text += " " + field.Key + "=" + field.Value;
		Debug.Log(text);
	}
}
