using System.IO;
using UnityEngine;

// Starts the program as the host does, on a fresh engine and an empty save folder.
public static class TestGame
{
	static bool s_Registered;

	public static void Boot()
	{
		Engine.Reset();
		string folder = Path.Combine(Path.GetTempPath(), "game-tests-prefs");
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
		PlayerPrefs.folder = folder;
		if (!s_Registered)
			Scenes.Register();
		s_Registered = true;
		Application.LoadLevel(0);
	}
}
