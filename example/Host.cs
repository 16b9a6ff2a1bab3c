// The host's input and view: what the player's commands do to the engine's input, and what a player sees.
using System.Text;
using UnityEngine;

public static class Host
{
	public static void Frames(int count)
	{
		for (int i = 0; i < count && !Engine.quitRequested; i++)
			Engine.Step();
	}

	public static void Wait(float seconds)
	{
		Frames(Mathf.CeilToInt(seconds / Engine.frameTime - 0.001f));
	}

	// A key held for one frame, then released.
	public static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		Frames(1);
		Input.SetKey(key, false);
		Frames(1);
	}

	// A key held down for that long, then released.
	public static void Hold(KeyCode key, float seconds)
	{
		Input.SetKey(key, true);
		Wait(seconds);
		Input.SetKey(key, false);
		Frames(1);
	}

	// The mouse pressed and released over the collider of the object at that path, seen through the camera
	// that draws the object's layer.
	public static bool Click(string path)
	{
		GameObject go = GameObject.Find(path);
		Collider collider = go != null ? go.GetComponent<Collider>() : null;
		Camera camera = collider != null ? CameraFor(go) : null;
		if (camera == null)
			return false;
		Input.mousePosition = camera.WorldToScreenPoint(collider.bounds.center);
		Press(KeyCode.Mouse0);
		return true;
	}

	static Camera CameraFor(GameObject go)
	{
		foreach (Camera camera in (Camera[])Object.FindObjectsOfType(typeof(Camera)))
			if (camera.enabled && (camera.cullingMask & (1 << go.layer)) != 0)
				return camera;
		return Camera.main;
	}

	// The scene, then each screen shown with the pictures ([name]) and the texts on it.
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("[scene " + Application.loadedLevelName + "]");
		GameObject player = GameObject.Find("Perso");
		if (player != null)
			sb.AppendLine("Perso at " + player.transform.position.x.ToString("0") + ", " + player.transform.position.y.ToString("0"));
		GUIScreen[] screens = (GUIScreen[])Object.FindObjectsOfType(typeof(GUIScreen));
		System.Array.Sort(screens, (a, b) => a.m_Type.CompareTo(b.m_Type));
		foreach (GUIScreen screen in screens)
		{
			sb.AppendLine(screen.m_Type + " (" + screen.name + ")");
			Shown(screen.transform, sb);
		}
		AchievementPopup popup = (AchievementPopup)Object.FindObjectOfType(typeof(AchievementPopup));
		if (popup != null && popup.popupRoot.activeInHierarchy)
		{
			sb.AppendLine("AchievementPopup");
			Shown(popup.popupRoot.transform, sb);
		}
		return sb.ToString();
	}

	static void Shown(Transform t, StringBuilder sb)
	{
		foreach (Transform child in t)
		{
			Renderer renderer = child.GetComponent<Renderer>();
			if (!child.gameObject.activeSelf || (renderer != null && !renderer.enabled))
				continue;
			tk2dTextMesh text = child.GetComponent<tk2dTextMesh>();
			if (text != null && text.committedText != "")
				sb.AppendLine("  " + child.name + ": " + text.committedText);
			else if (child.GetComponent<tk2dBaseSprite>() != null)
				sb.AppendLine("  [" + child.name + "]");
			Shown(child, sb);
		}
	}
}
