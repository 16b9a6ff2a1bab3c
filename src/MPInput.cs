/*
 * Base input node: by default never used or starting, and GetInputValue turns IsUsed into 1 or 0
 * for subclasses.
 */
using UnityEngine;
using MPInputData;

public class MPInput : MonoBehaviour 
{	
	//----------------------------
	// INPUT OBJECTS
	//----------------------------
	public virtual bool IsUsed(int player)
	{
		return false;
	}
	
	public virtual bool IsStarting(int player)
	{
		return false;
	}
	
	public virtual float GetInputValue(int player)
	{
		return IsUsed(player)?1f:0f;
	}
	
}
