// Stand-in for the engine's Application: the loaded scene, scene loading through the host's scenes
// (Engine.AddScene), the system language and quitting.
namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }
		/// <summary>
		/// In this stub it is a writable field fixed at English, unlike Unity, where it is a
		/// read-only property giving the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static void LoadLevel(string name)
		{
			int index = Engine.SceneIndex(name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.LoadLevel(index);
		}

		public static void LoadLevel(int index)
		{
			Engine.LoadLevel(index);
		}

		public static void Quit()
		{
			if (Engine.quitRequested)
				return;
			Engine.SendToAll("OnApplicationQuit", null);
			Engine.quitRequested = true;
		}
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}
}
