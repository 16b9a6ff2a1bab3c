/*
 * Groups ZCorrectors by the Floor they sit under, and lowers the z of a moving object or
 * helicopter that is inside any corrector on its floor.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZCorrectorManager : MonoBehaviour
{
	private Dictionary<Floor, List<ZCorrector>> m_Correctors = new Dictionary<Floor, List<ZCorrector>>();

	private void Start()
	{
		Floor[] floors = base.gameObject.GetComponentsInChildren<Floor>();
		foreach (Floor floor in floors)
		{
			this.m_Correctors.Add(floor, new List<ZCorrector>(floor.gameObject.GetComponentsInChildren<ZCorrector>()));
		}
	}

	public void ComputeZCorrection(MovingObject movingObject)
	{
		// Objects on a floor not found at Start are left untouched.
		Floor currentFloor = movingObject.m_CurrentFloor;
		if (!this.m_Correctors.ContainsKey(currentFloor))
		{
			return;
		}
		float correctedZ = movingObject.transform.position.z;
		// Takes the lowest corrected z among the correctors that contain the object and only ever
		// lowers z: from z 5, correctors at 3 and 4 give 2.99.
		foreach (ZCorrector zCorrector in this.m_Correctors[currentFloor])
		{
			if (zCorrector.IsInside(movingObject))
			{
				correctedZ = Mathf.Min(correctedZ, zCorrector.GetCorrectedZ());
			}
		}
		if (correctedZ < movingObject.transform.position.z)
		{
			movingObject.transform.position = new Vector3(movingObject.transform.position.x, movingObject.transform.position.y, correctedZ);
		}
	}

	public void ComputeHelicopterZCorrection(Helicopter helicopter)
	{
		// Same as ComputeZCorrection, but with the helicopter's own floor and its own width for
		// the inside test.
		Floor floor = helicopter.GetFloor();
		if (!this.m_Correctors.ContainsKey(floor))
		{
			return;
		}
		float correctedZ = helicopter.transform.position.z;
		foreach (ZCorrector zCorrector in this.m_Correctors[floor])
		{
			if (zCorrector.IsHelicopterInside(helicopter))
			{
				correctedZ = Mathf.Min(correctedZ, zCorrector.GetCorrectedZ());
			}
		}
		if (correctedZ < helicopter.transform.position.z)
		{
			helicopter.transform.position = new Vector3(helicopter.transform.position.x, helicopter.transform.position.y, correctedZ);
		}
	}
}
