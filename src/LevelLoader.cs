using UnityEngine;

/// <summary>
/// Loads the scene that an "OnLoadScene" notification names in its "scene" entry. It lives in the
/// first scene and survives every load.
/// </summary>
[AddComponentMenu("Scripts/Game/LevelLoader")]
public class LevelLoader : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLoadScene");
	}

	private void OnLoadScene(NotificationCenter.Notification notif)
	{
		Application.LoadLevel((string)notif.data["scene"]);
	}
}
