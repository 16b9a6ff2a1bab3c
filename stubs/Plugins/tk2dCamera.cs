// Stand-in for 2D Toolkit's tk2dCamera: one world unit is one screen pixel at zoom 1; a zoom shows a part of
// the screen's resolution, and UpdateCameraMatrix gives the engine's Camera on the same object the
// orthographic size that results.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public float zoomScale = 1.0f;

	// The native resolution (the screen's) divided by the zoom: the world size the camera shows.
	public Vector2 ScaledResolution
	{
		get { return new Vector2(Screen.width / zoomScale, Screen.height / zoomScale); }
	}

	public void UpdateCameraMatrix()
	{
		Camera camera = GetComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = ScaledResolution.y * 0.5f;
		camera.m_OffCentre = ScaledResolution * 0.5f;
	}
}
