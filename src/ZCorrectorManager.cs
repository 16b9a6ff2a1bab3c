using System.Collections.Generic;
using UnityEngine;

public class ZCorrectorManager : MonoBehaviour
{
	private Dictionary<Floor, List<ZCorrector>> m_Correctors = new Dictionary<Floor, List<ZCorrector>>();

	/// <summary>
	/// Correctors are gathered once per floor at start, so correctors added later are not seen.
	/// </summary>
	private void Start()
	{
		Floor[] componentsInChildren = base.gameObject.GetComponentsInChildren<Floor>();
		foreach (Floor floor in componentsInChildren)
		{
			this.m_Correctors.Add(floor, new List<ZCorrector>(floor.gameObject.GetComponentsInChildren<ZCorrector>()));
		}
	}

	/// <summary>
	/// Only ever lowers z, to the smallest corrected z among the correctors that contain the
	/// object. An object on a floor with no entry is left alone. Nothing here raises z back again.
	/// </summary>
	public void ComputeZCorrection(MovingObject obj)
	{
		Floor currentFloor = obj.m_CurrentFloor;
		if (!this.m_Correctors.ContainsKey(currentFloor))
		{
			return;
		}
		float num = obj.transform.position.z;
		foreach (ZCorrector zCorrector in this.m_Correctors[currentFloor])
		{
			if (zCorrector.IsInside(obj))
			{
				num = Mathf.Min(num, zCorrector.GetCorrectedZ());
			}
		}
		if (num < obj.transform.position.z)
		{
			obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, num);
		}
	}

	/// <summary>
	/// Same rule as for moving objects, using the helicopter's floor and width extent.
	/// </summary>
	public void ComputeHelicopterZCorrection(Helicopter obj)
	{
		Floor floor = obj.GetFloor();
		if (!this.m_Correctors.ContainsKey(floor))
		{
			return;
		}
		float num = obj.transform.position.z;
		foreach (ZCorrector zCorrector in this.m_Correctors[floor])
		{
			if (zCorrector.IsHelicopterInside(obj))
			{
				num = Mathf.Min(num, zCorrector.GetCorrectedZ());
			}
		}
		if (num < obj.transform.position.z)
		{
			obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, num);
		}
	}
}
