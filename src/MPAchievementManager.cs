using UnityEngine;

/// <summary>
/// Achievements (trophies). Unlock hands the id to the platform's achievement service and raises
/// achievementUnlockedEvent, which shows the popup. An id already unlocked is not unlocked again
/// and raises nothing.
/// </summary>
public static class MPAchievementManager
{
	public static event System.Action<string> achievementUnlockedEvent;

	public static void Unlock(string achievementId)
	{
		if (AchievementService.IsUnlocked(achievementId))
			return;

		AchievementService.Unlock(achievementId);
		if (achievementUnlockedEvent != null)
			achievementUnlockedEvent(achievementId);
	}
}
