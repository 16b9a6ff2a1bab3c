/*
 * Loads the named scene once splashDuration seconds, three by default, have passed after start.
 */
using UnityEngine;

public class SplashImage : MonoBehaviour
{
	public string sceneToLoad = string.Empty;
	public float splashDuration = 3f;
	
	void Start ()
	{
		Invoke ("loadNextScene", splashDuration);
	}
	
	private void loadNextScene()
	{
		Application.LoadLevel(sceneToLoad);
	}
}
