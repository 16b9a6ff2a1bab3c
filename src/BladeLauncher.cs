/*
 * Implements the blade inventory tool as a plain object. The first Activate(true) runs Initialize,
 * which caches the player named "Perso", its grid, every VisionCone transform, and the transforms
 * of every photocopier, electrical panel and computer terminal in the scene. GetBladeIcon and Fire
 * then compare flat (z = 0) squared distances from the player with the blade radius squared from
 * GameParameters. The icon turns off when a vision cone without a CyborgScientist is in range with
 * CheckOcclusion false. Fire kills live scientists under the same test and activates every
 * electrical object in range.
 */
using UnityEngine;
using System.Xml.Serialization;


public class BladeLauncher
{
	private bool m_IsActivated;
	/// <summary>
	/// Ensures the scene is scanned only once, so objects created afterwards are not in the cached
	/// arrays.
	/// </summary>
	private bool m_Initialized = false;
	/// <summary>
	/// Set true by Initialize; after that, only Enable changes it.
	/// </summary>
	private bool m_IsEnable;
	private Transform m_Player;
	private Transform [] m_VisionObjects;
	private Transform [] m_ElectricalObjects;
	private Grid m_Grid;
	
	public bool IsActivated()
	{
		return m_IsActivated;
	}
	
	public void Activate(bool activation)
	{
		if(activation && !m_Initialized)
		{
			Initialize();
		}
		
		m_IsActivated = activation;
	}
	
	public void Initialize()
	{
		m_Initialized = true;
		m_IsEnable = true;
		
		m_Player = GameObject.Find("Perso").transform;
		m_Grid = m_Player.GetComponent<MovingObject>().m_Grid;
		
		VisionCone [] visionObjects = (VisionCone[])Object.FindObjectsOfType(typeof(VisionCone));
		PhotocopierPNJInteraction [] photoCopier = (PhotocopierPNJInteraction[])Object.FindObjectsOfType(typeof(PhotocopierPNJInteraction));
		ElectricalPanelInteraction [] panels = (ElectricalPanelInteraction[])Object.FindObjectsOfType(typeof(ElectricalPanelInteraction));
		ComputerPNJInteraction [] terminals = (ComputerPNJInteraction[])Object.FindObjectsOfType(typeof(ComputerPNJInteraction));
		
		m_VisionObjects = new Transform[visionObjects.Length];
		int index = 0;
		foreach(VisionCone cone in visionObjects)
		{
			m_VisionObjects[index++] = cone.transform;
		}
		
		// Each array is sized from the search results, so the shared index stays in bounds; an
		// empty scene yields zero-length arrays and the loops do nothing.
		m_ElectricalObjects = new Transform[photoCopier.Length + panels.Length + terminals.Length ];
		index = 0;
		
		foreach(PhotocopierPNJInteraction machine in photoCopier)
		{
			m_ElectricalObjects[index++] = machine.transform;
		}
		
		foreach(ElectricalPanelInteraction machine in panels)
		{
			m_ElectricalObjects[index++] = machine.transform;
		}
		
		foreach(ComputerPNJInteraction machine in terminals)
		{
			m_ElectricalObjects[index++] = machine.transform;
		}
	}
	
	public string GetBladeIcon()
	{
		Vector3 playerPosition = m_Player.position;
		playerPosition.z = 0f;
		
		foreach(Transform cone in m_VisionObjects)
		{
			if(cone.GetComponent<CyborgScientist>())
			{
				continue;
			}
			
			Vector3 visionConePosition =  cone.position;
			visionConePosition.z = 0f;
			// The squared comparison avoids a square root. With a radius of 3, a cone at offset
			// (2, 2) gives 8 <= 9 and counts as in range.
			if((visionConePosition - playerPosition).sqrMagnitude <= (GameParameters.Params.m_CSBladeRadius * GameParameters.Params.m_CSBladeRadius) && !m_Grid.CheckOcclusion(playerPosition, visionConePosition))
			{
				return "Inv_Blade_Off";
			}
		}			
		
		return "Inv_Blade_On";
	}
	
	public void Fire()
	{
		Vector3 playerPosition = m_Player.position;
		playerPosition.z = 0f;
		
		foreach(Transform cone in m_VisionObjects)
		{
			CyborgScientist scientist = cone.GetComponent<CyborgScientist>();
			
			if(scientist == null || scientist.IsKilled())
			{
				continue;
			}
			
			Vector3 visionConePosition =  cone.position;
			visionConePosition.z = 0f;
			float squareDist = (visionConePosition - playerPosition).sqrMagnitude;
			if(squareDist <= (GameParameters.Params.m_CSBladeRadius * GameParameters.Params.m_CSBladeRadius) && !m_Grid.CheckOcclusion(playerPosition, visionConePosition))
			{
				scientist.Kill();
			}
		}
		
		foreach(Transform machine in m_ElectricalObjects)
		{
			// Electrical objects are measured from their renderer bounds center and skip the
			// occlusion test; each one must carry a Renderer and an InteractionBase because both
			// are dereferenced directly.
			Vector3 machinePosition =  machine.GetComponent<Renderer>().bounds.center;
			machinePosition.z = 0f;
			float squareDist = (machinePosition - playerPosition).sqrMagnitude;
			if(squareDist <= (GameParameters.Params.m_CSBladeRadius * GameParameters.Params.m_CSBladeRadius))
			{
				InteractionBase interact = machine.GetComponent<InteractionBase>();
				// The second argument flags this as a blade activation for the machine's own
				// Activate.
				interact.Activate(true, true);
			}
		}
		
		m_Player.GetComponent<MovingObject>().PlayBladeAnimation();
	}
	
	public void Enable(bool enable)
	{
		m_IsEnable = enable;
	}
	
	public bool IsEnable()
	{
		return m_IsEnable;
	}
}
