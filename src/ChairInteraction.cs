/*
 * Swaps a chair between its normal look and an alternate interactive form by toggling the two
 * renderers. Activate shows the form, DeActivate restores the chair, and both resets restore the
 * chair as well. It registers with DynamicSave in Start and stores no per-checkpoint data.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/ChairInteraction")] 
public class ChairInteraction : InteractionBase, IStateObject
{
	public GameObject m_InteractiveForm;
	public DynamicSave m_DynamicSave;
	
	public override void Awake()
	{
		if(m_InteractiveForm != null)
		{
			m_InteractiveForm.GetComponent<Renderer>().enabled = false;
		}
	}
	
	public override void Start()
	{
		if(m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}
		
		SaveInitialState();
		
		//To avoid on enter trigger, after state reset
		enabled = false;
	}
	
	// Update is called once per frame
	public override void Update () 
	{
	}
	
	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		// Unlike Awake and the resets, Activate and DeActivate expect m_InteractiveForm to be
		// assigned.
		m_InteractiveForm.GetComponent<Renderer>().enabled = true;
		gameObject.GetComponent<Renderer>().enabled = false;
	}
	
	public override void DeActivate(bool playerActivation)
	{
		m_InteractiveForm.GetComponent<Renderer>().enabled = false;
		gameObject.GetComponent<Renderer>().enabled = true;
	}
	
	public override Vector2 GetActualInteractivePoint()
	{
		// Returns the alternate form's interactive point if it has one, then this object's own,
		// and falls back to the transform position.
		InteractiveObject interactive = m_InteractiveForm != null ? m_InteractiveForm.GetComponent<InteractiveObject>() : null;
		if(interactive != null)
		{
			return interactive.GetInteractivePoint();
		}
		
		interactive = GetComponent<InteractiveObject>();
		if(interactive != null)
		{
			return interactive.GetInteractivePoint();
		}
		
		return transform.position;
	}
	
	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}
	
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
	}
	
	public void ResetToInitialState()
	{
		// Both resets put the chair back in its default look no matter what was showing before.
		gameObject.GetComponent<Renderer>().enabled = true;
		if(m_InteractiveForm != null)
		{
			m_InteractiveForm.GetComponent<Renderer>().enabled = false;
		}
		m_IsActive = false;
		
		OnEnableInteractions();
	}
	
	public void ResetToPreviousState()
	{
		gameObject.GetComponent<Renderer>().enabled = true;
		if(m_InteractiveForm != null)
		{
			m_InteractiveForm.GetComponent<Renderer>().enabled = false;
		}
		m_IsActive = false;
		
		OnEnableInteractions();
	}
}
