// Stand-in for the engine's Camera, as the 2D game uses it: orthographic and never turned, with the view
// centred on the camera's position (or off it, as a 2D camera's matrix sets) and orthographicSize world units from the centre to the top edge.
// Screen points are pixels from the bottom-left corner; viewport points go 0..1 across the screen.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5.0f;
		public int cullingMask = -1;

		// Where the view's centre sits from the camera's position; a 2D camera's matrix puts its
		// position at the screen's bottom-left corner.
		internal Vector2 m_OffCentre = Vector2.zero;

		// The first enabled camera on an active object tagged "MainCamera", or null.
		public static Camera main
		{
			get
			{
				foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
					if (c.enabled && c.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		// World units per screen pixel; the width follows from the screen's aspect.
		float UnitsPerPixel
		{
			get { return 2.0f * orthographicSize / Screen.height; }
		}

		// z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 eye = transform.position + (Vector3)m_OffCentre;
			float upp = UnitsPerPixel;
			return new Vector3(
				(position.x - eye.x) / upp + Screen.width * 0.5f,
				(position.y - eye.y) / upp + Screen.height * 0.5f,
				position.z - eye.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 screen = WorldToScreenPoint(position);
			return new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z);
		}

		// z is the distance in front of the camera.
		Vector3 ScreenToWorld(Vector3 position)
		{
			Vector3 eye = transform.position + (Vector3)m_OffCentre;
			float upp = UnitsPerPixel;
			return new Vector3(
				eye.x + (position.x - Screen.width * 0.5f) * upp,
				eye.y + (position.y - Screen.height * 0.5f) * upp,
				eye.z + position.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ScreenToWorld(new Vector3(position.x * Screen.width, position.y * Screen.height, position.z));
		}

		// A ray straight into the screen from the world point under the pixel, starting at the camera's z.
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorld(new Vector3(position.x, position.y, 0.0f)), Vector3.forward);
		}
	}
}
