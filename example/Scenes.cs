// The host's scenes: the engine's scene files are not part of the project, so each scene the program loads
// is built here in code, with only the objects, components, names and fields that the scripts look up.
using UnityEngine;

public static class Scenes
{
	public static void Register()
	{
		Engine.AddScene("SplashScreen", delegate { });
	}
}
