using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Camera/CameraZone")]
public class CameraZone : MonoBehaviour
{
	// an array of vectors that represent the points list in order to link them with lines
	// all the points in the list must be in order (clockwise or anticlockwise direction)
	// all the points must be coplanar
	public List<Vector2> m_PointList;

	// is it an unlocked closed shape that can be entered with the camera going
	// no further than its boundaries, or is it infinite and will be overriden by another?
	// when true means it means camera can go infinitely horizontaly and vertically
	public bool m_Unlocked;

	//points already inside, for loading state
	public List<Vector2> m_InsidePointList;

	public bool m_FreePlacement;

	//the segments forming the boundary of the zone
	public CameraSegment[] m_Segments;

	// Use this for initialization
	void Start()
	{
		if (m_Segments == null || m_Segments.Length == 0)
		{
			// Segments come from child objects only when none were assigned in the inspector.
			m_Segments = GetComponentsInChildren<CameraSegment>();
		}
		NotificationCenter.DefaultCenter.AddObserver(this, "OnCameraZoneUnlocked");
		ResetMasks();
	}

	// Update is called once per frame
	void Update()
	{
	}

	// Used by CameraFollow to test one area. Returns true if the area colliding has
	/// at least one CameraSegment colliding with the area. Returns false if not
	/// enough info to tell if so.
	public bool CollideWith(Vector3 min, Vector3 max)
	{
		// An empty segment array never collides.
		foreach (CameraSegment seg in m_Segments)
		{
			if (seg.CollideWith(min, max))
				return true;
		}

		return false;
	}

	public bool IsInside(Vector2 point)
	{
		// if the ray casted, which starts at the point and covers 100 000 units on its right
		// intersects the polygon an even number of times, the point is outside, else it's inside
		Vector2 ray_end = point + Vector2.right * 100000;
		// A ray through a vertex can hit both adjacent segments, which changes the parity.
		return (CountSegmentCollision(point, ray_end) % 2) == 1;
	}

	public void ResetMasks()
	{
		foreach (CameraSegment seg in m_Segments)
		{
			// This only turns renderers on, and only for unlocked zones; it never turns any off.
			if (m_Unlocked)
				seg.GetComponent<Renderer>().enabled = true;
		}
	}

	public void HideSegments()
	{
		if (!m_Unlocked)
			return;
		foreach (CameraSegment seg in m_Segments)
		{
			if (seg.m_OuterZone != null)
			{
				if (seg.m_OuterZone.m_Unlocked)
					seg.GetComponent<Renderer>().enabled = false;
			}
		}
	}

	public void GetCollisionResponse(Vector2 pFrom, Vector2 pTo, ref Dictionary<CameraSegment, Vector2> responseList)
	{
		Vector2 response;
		foreach (CameraSegment seg in m_Segments)
		{
			// Segments facing an unlocked neighbour are open and give no response.
			if ((seg.m_OuterZone == null) || !seg.m_OuterZone.m_Unlocked)
			{
				response = seg.GetCollisionResponse(pFrom, pTo);
				if (response != Vector2.zero)
				{
					if (!responseList.ContainsKey(seg))
						responseList.Add(seg, response);
					else
					{
						Vector2 prevResp = responseList[seg];
						// A repeated segment keeps the larger absolute value per axis, with its
						// sign. Example: (0.5,-2) then (-1,1) gives (-1,-2).
						if (Mathf.Abs(response.x) > Mathf.Abs((prevResp).x))
							prevResp.x = response.x;
						if (Mathf.Abs(response.y) > Mathf.Abs((prevResp).y))
							prevResp.y = response.y;
						responseList[seg] = prevResp;
					}
				}
			}
		}
	}

	public Vector2 GetCorrectionVector(Vector3 point)
	{
		Vector2 corr = Vector2.zero;
		foreach (CameraSegment seg in m_Segments)
		{
			if ((seg.m_OuterZone == null) || !seg.m_OuterZone.m_Unlocked)
			{
				corr = seg.GetCorrectionVector(point);
				// The first non-zero correction wins. Later segments are not checked even if their
				// push is shorter.
				if (corr.sqrMagnitude != 0)
					return (corr);
			}
		}
		return (corr);
	}

	// Counts how many segments a given line intersects
	private int CountSegmentCollision(Vector2 start, Vector2 end)
	{
		int count = 0;
		foreach (CameraSegment seg in m_Segments)
		{
			// Every edge counts here, open ones facing an unlocked neighbour included.
			if (seg.SegmentCollision(start, end))
				count++;
		}

		return (count);
	}

	// ------------------- Notification Receivers -----------------------
	private void OnCameraZoneUnlocked()
	{
		HideSegments();
	}

	public static GameObject Create()
	{
		GameObject cameraZone = new GameObject();
		cameraZone.AddComponent<CameraZone>();
		cameraZone.AddComponent<MeshFilter>();
		cameraZone.AddComponent<MeshRenderer>();
		return (cameraZone);
	}
}
