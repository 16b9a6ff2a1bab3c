// Stand-in for the platform's achievement (trophy) service: records the ids it is told to unlock and logs
// them; nothing leaves the machine and nothing is kept after the program ends.
using System.Collections.Generic;
using UnityEngine;

public static class AchievementService
{
	static readonly List<string> s_Unlocked = new List<string>();

	public static bool IsUnlocked(string achievementId)
	{
		return s_Unlocked.Contains(achievementId);
	}

	public static void Unlock(string achievementId)
	{
		if (!s_Unlocked.Contains(achievementId))
			s_Unlocked.Add(achievementId);
		Debug.Log("[AchievementService] Unlocked " + achievementId);
	}
}
