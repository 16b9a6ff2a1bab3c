// Stand-in for the platform's achievement (trophy) service: records the ids it is told to unlock and logs
// them. As a console keeps a user's trophies, the record lasts from one run to the next: a file in the folder
// where the engine keeps the user's settings (PlayerPrefs.folder). Nothing leaves the machine.
using System.IO;
using UnityEngine;

public static class AchievementService
{
	static string FilePath
	{
		get { return Path.Combine(PlayerPrefs.folder, "trophies.txt"); }
	}

	public static bool IsUnlocked(string achievementId)
	{
		return File.Exists(FilePath) && System.Array.IndexOf(File.ReadAllLines(FilePath), achievementId) >= 0;
	}

	public static void Unlock(string achievementId)
	{
		if (!IsUnlocked(achievementId))
		{
			Directory.CreateDirectory(PlayerPrefs.folder);
			File.AppendAllText(FilePath, achievementId + "\n");
		}
		Debug.Log("[AchievementService] Unlocked " + achievementId);
	}
}
