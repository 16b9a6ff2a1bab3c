using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Camera/CameraZoneGroup")]
public class CameraZoneGroup : MonoBehaviour, IStateObject
{
	//the list of unlocked, locked and overriding zones to populate from the editor
	public CameraZone[] m_Zones;

	public DynamicSave m_DynamicSave;

	class State
	{
		public List<bool> m_UnlockedZones;
	}
	private State m_InitialState;
	private State m_PreviousState;

	// Use this for initialization
	void Start()
	{
		if (m_Zones == null || m_Zones.Length == 0)
		{
			m_Zones = GetComponentsInChildren<CameraZone>();
		}
		if (m_DynamicSave == null)
		{
			// Falls back to the first DynamicSave found in the scene; SaveInitialState then needs
			// it to be non-null.
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}
		// The initial unlock flags are captured at Start, so unlocks made before this run become
		// the reset baseline.
		SaveInitialState();
	}

	// Update is called once per frame
	void Update()
	{
	}

	// p1 shares pFrom's X value and shares pTo's Y value
	// p2 shares pFrom's Y value and shares pTo's X value
	// p3 shares pFrom's X value and shares pTo's Y value
	// p4 shares pFrom's Y value and shares pTo's X value
	public Vector2 GetCollisionResponse(Vector2 p1From, Vector2 p1To, Vector2 p2From, Vector2 p2To, Vector2 p3From, Vector2 p3To, Vector2 p4From, Vector2 p4To)
	{
		Vector2 retVect = Vector2.zero;
		Dictionary<CameraSegment, Vector2> responseList = new Dictionary<CameraSegment, Vector2>();
		// if the player is heading NE
		if (p1To.y > p1From.y)
		{
			if (p1To.x > p1From.x)
			{
				// Each diagonal first tests one leading corner path. The two side paths are tried
				// only if that gave no response.
				GetCollisionResponse(p3From, p3To, ref responseList);
				// if there isn't any collision on his way North, try NE
				if (responseList.Keys.Count == 0)
				{
					GetCollisionResponse(p2From, p2To, ref responseList);
					GetCollisionResponse(p4From, p4To, ref responseList);
				}
			}
			// elseif player is heading NW
			else if (p1To.x < p1From.x)
			{
				GetCollisionResponse(p2From, p2To, ref responseList);
				// if there isn't any collision on his way North, try NW
				if (responseList.Keys.Count == 0)
				{
					GetCollisionResponse(p1From, p1To, ref responseList);
					GetCollisionResponse(p3From, p3To, ref responseList);
				}
			}
			// else the player is heading North
			else
			{
				GetCollisionResponse(p2From, p2To, ref responseList);
				GetCollisionResponse(p3From, p3To, ref responseList);
			}
		}
		// elseif player is going South
		else if (p1To.y < p1From.y)
		{
			// if the player is moving South East
			if (p1To.x > p1From.x)
			{
				GetCollisionResponse(p4From, p4To, ref responseList);
				// if there isn't any collisions on his way East, try SE
				if (responseList.Keys.Count == 0)
				{
					GetCollisionResponse(p1From, p1To, ref responseList);
					GetCollisionResponse(p3From, p3To, ref responseList);
				}
			}
			// elseif player is heading SW
			else if (p1To.x < p1From.x)
			{
				GetCollisionResponse(p1From, p1To, ref responseList);
				// if no collisions on his way East, try SW
				if (responseList.Keys.Count == 0)
				{
					GetCollisionResponse(p2From, p2To, ref responseList);
					GetCollisionResponse(p4From, p4To, ref responseList);
				}
			}
			// else player is heading South
			else
			{
				GetCollisionResponse(p1From, p1To, ref responseList);
				GetCollisionResponse(p4From, p4To, ref responseList);
			}
		}
		// elseif player is only heading East
		else if (p1To.x > p1From.x)
		{
			GetCollisionResponse(p4From, p4To, ref responseList);
			GetCollisionResponse(p3From, p3To, ref responseList);
		}
		// elseif player is only heading West
		else if (p1To.x < p1From.x)
		{
			GetCollisionResponse(p1From, p1To, ref responseList);
			GetCollisionResponse(p2From, p2To, ref responseList);
		}

		//Final adaptations to correction array
		foreach (CameraSegment seg in responseList.Keys)
		{
			// Per axis, the correction with the largest magnitude across all hit segments is
			// taken, so x and y can come from different segments.
			if (Mathf.Abs(responseList[seg].x) > Mathf.Abs((retVect).x))
				retVect.x = responseList[seg].x;
			if (Mathf.Abs(responseList[seg].y) > Mathf.Abs((retVect).y))
				retVect.y = responseList[seg].y;
		}

		return retVect;
	}

	// Return the total response the player will make to get from pFrom to pTo
	private void GetCollisionResponse(Vector2 pFrom, Vector2 pTo, ref Dictionary<CameraSegment, Vector2> responseList)
	{
		foreach (CameraZone zone in m_Zones)
		{
			// Check for segment collision only if it is unlocked
			if (!zone.m_Unlocked)
				continue;

			zone.GetCollisionResponse(pFrom, pTo, ref responseList);
		}
	}

	// Gets the response vector for one zone among the array given. Returns the most repeated response
	// vector in the array. Null if no element in the array passed has any response in it.
	private Vector2 GetResultingResponse(Dictionary<CameraSegment, List<Vector2>>[] responseListArray, int index)
	{
		Vector2 toRet = Vector2.zero;
		Dictionary<CameraSegment, List<Vector2>> zoneResponse = responseListArray[index];

		// if one segment collided with the zone given as parameter
		if (zoneResponse.Keys.Count > 1)
		{
			List<CameraSegment> toRetSegments = new List<CameraSegment>(zoneResponse.Keys);
			CameraSegment toRetSegment = toRetSegments[0];
			int toRetInstCount = GetInstanceCount(responseListArray, toRetSegment);
			for (int i = 1; i < toRetSegments.Count; ++i)
			{
				int tmpCount = GetInstanceCount(responseListArray, toRetSegments[i]);
				if (tmpCount > toRetInstCount)
				{
					toRetSegment = toRetSegments[i];
					toRetInstCount = tmpCount;
				}
			}

			toRet = zoneResponse[toRetSegment][0];
			for (int i = 1; i < zoneResponse[toRetSegment].Count; ++i)
			{
				if (zoneResponse[toRetSegment][i].sqrMagnitude < toRet.sqrMagnitude)
					toRet = zoneResponse[toRetSegment][i];
			}
		}
		else if (zoneResponse.Keys.Count == 1)
		{
			List<CameraSegment> list = new List<CameraSegment>(zoneResponse.Keys);
			CameraSegment toRetSegment = list[0];
			toRet = zoneResponse[toRetSegment][0];
			for (int i = 1; i < zoneResponse[toRetSegment].Count; ++i)
			{
				if (zoneResponse[toRetSegment][i].sqrMagnitude < toRet.sqrMagnitude)
					toRet = zoneResponse[toRetSegment][i];
			}
		}
		return (toRet);
	}

	// Returns the number of occurences of a particular segment in the last
	// four response lists calculated (ie. for each player correctedXPos, CorrectedYPos)
	private int GetInstanceCount(Dictionary<CameraSegment, List<Vector2>>[] responseListArray, CameraSegment seg)
	{
		int ret = 0;

		// Assumes responseListArray has at least four entries; fewer throws.
		for (int i = 0; i < 4; ++i)
		{
			if (responseListArray[i].ContainsKey(seg))
				ret++;
		}
		return (ret);
	}

	// In case the point is not insde the closed area, find the minimal repositionning
	// vector for a player so its in the closed area, given a list of CameraSegments
	public Vector2 GetCorrectionVector(Vector3 point)
	{
		Vector2 corr = Vector2.zero;
		foreach (CameraZone zone in m_Zones)
		{
			// Only modify correction vector if it is unlocked
			if (!zone.m_Unlocked)
				continue;
			corr = zone.GetCorrectionVector(point);

			// if the corr parameter had to be modified, return it
			if (corr.sqrMagnitude != 0)
				return (corr);
		}
		return (corr);
	}

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
		m_InitialState = new State();
		m_InitialState.m_UnlockedZones = new List<bool>();
		foreach (CameraZone zone in m_Zones)
		{
			m_InitialState.m_UnlockedZones.Add(zone.m_Unlocked);
		}
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		if (m_PreviousState == null)
			m_PreviousState = new State();

		// A new list is built on every save, so earlier snapshots are not mutated.
		m_PreviousState.m_UnlockedZones = new List<bool>();
		foreach (CameraZone zone in m_Zones)
		{
			m_PreviousState.m_UnlockedZones.Add(zone.m_Unlocked);
		}
	}

	public void ResetToInitialState()
	{
		int i = 0;

		foreach (CameraZone zone in m_Zones)
		{
			// Flags are restored by index, so m_Zones must keep the same order and length it had
			// when the state was saved.
			zone.m_Unlocked = m_InitialState.m_UnlockedZones[i++];
			zone.ResetMasks();
		}
		// Hiding runs in a second pass, after every zone's flag is restored, because HideSegments
		// reads the neighbour's flag.
		foreach (CameraZone zone in m_Zones)
		{
			zone.HideSegments();
		}
	}

	public void ResetToPreviousState()
	{
		int i = 0;

		foreach (CameraZone zone in m_Zones)
		{
			// This needs a prior SaveState; with m_PreviousState null it throws. Segment renderers
			// are not refreshed here.
			zone.m_Unlocked = m_PreviousState.m_UnlockedZones[i++];
		}
	}
}
