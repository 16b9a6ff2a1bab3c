using UnityEngine;
using System.Collections;

/// <summary>
/// Sends the game's events to the platform's events service. Every event carries the player
/// session id: SendPlayerSessionStart starts a new one, and checkGuid makes one for events sent
/// before any session start. Game events of one title derive from this class.
/// </summary>
public class MPGameEventsSender
{
	private static System.Guid s_PlayerSessionId = System.Guid.Empty;

	public static void SendPlayerSessionStart(string multiplayerCorrelationId, int gameplayModeId, int difficultyLevelId)
	{
		UnityEngine.Debug.Log("[MPGameEventsSender] Player Session Start event");
		s_PlayerSessionId = System.Guid.NewGuid();

		Hashtable fields = new Hashtable();
		fields.Add("MultiplayerCorrelationId", multiplayerCorrelationId);
		fields.Add("GameplayModeId", gameplayModeId);
		fields.Add("DifficultyLevelId", difficultyLevelId);
		SendEvent("PlayerSessionStart", fields);
	}

	/// <summary>
	/// progress is the profile's completion in percent.
	/// </summary>
	public static void SendGameProgress(float progress)
	{
		UnityEngine.Debug.Log("[MPGameEventsSender] Game Progress event : " + progress);
		checkGuid();

		Hashtable fields = new Hashtable();
		fields.Add("CompletionPercent", progress);
		SendEvent("GameProgress", fields);
	}

	protected static void checkGuid()
	{
		if (s_PlayerSessionId == System.Guid.Empty)
		{
			s_PlayerSessionId = System.Guid.NewGuid();
			UnityEngine.Debug.Log("[MPGameEventsSender] New player session id");
		}
	}

	/// <summary>
	/// Sends one event with its fields and the player session id.
	/// </summary>
	protected static void SendEvent(string eventName, Hashtable fields)
	{
		fields.Add("PlayerSessionId", s_PlayerSessionId.ToString());
		GameEventsService.Send(eventName, fields);
	}
}
