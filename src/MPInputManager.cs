/*
 * Holds the scene's top-level input actions as a singleton and answers static queries by key and
 * player across them. The first instance to be enabled becomes sInstance and builds the action
 * dictionaries; any later one only logs an error. Queries skip inactive actions and return false
 * or 0 while inputs are disabled; player defaults to 1.
 */
using UnityEngine;
using System.Collections.Generic;
using MPInputData;

public class MPInputManager : MonoBehaviour 
{	
	//----------------------------
	// INPUT MANAGER
	//----------------------------
	public const int ALL_PLAYERS = 0;
	private const int DEFAULT_PLAYER = 1;
	
	public List<MPInputAction> inputs;
	private bool mInputsEnabled = true;
	
	private static MPInputManager sInstance = null;
	/// <summary>
	/// Every static member reads sInstance, so calling one before any manager has been enabled
	/// throws a NullReferenceException.
	/// </summary>
	public static bool InputsEnabled
	{
		set
		{
			sInstance.mInputsEnabled = value;
		}
		get
		{
			return sInstance.mInputsEnabled;
		}
	}
	
	private void OnEnable()
	{
		// CHECK SINGLETON INSTANCE
		if (sInstance == null)
		{
			Debug.Log("MPInputManager initialization");
			sInstance = this;
			// Only actions active at this moment get their dictionaries built.
			initDictionnaries();
		}
		else
		{
			Debug.LogError("An instance of this singleton already exists");
		}
	}
	
	private void initDictionnaries()
	{
		if(inputs!= null && inputs.Count > 0)
		{
			for(int i=0; i<inputs.Count; i++)
			{
				if (inputs[i].gameObject.activeInHierarchy)
				{
					inputs[i].BuildInputDictionnary();
				}
			}
		}
	}
	
	//----------------------------
	// PUBLIC STATIC METHODS
	//----------------------------
	public static bool IsUsed(string actionKey, int player = DEFAULT_PLAYER)
	{
		if (sInstance.mInputsEnabled)
		{
		for (int i = 0; i < sInstance.inputs.Count; ++i)
		{
			if (sInstance.inputs[i].gameObject.activeInHierarchy)
			{
				if (sInstance.inputs[i].IsUsed(actionKey, player))
					return true;
			}
		}
		}
		return false;
	}
	
	public static bool IsStarting(string actionKey, int player = DEFAULT_PLAYER)
	{
		if (sInstance.mInputsEnabled)
		{
		for (int i = 0; i < sInstance.inputs.Count; ++i)
		{
			if (sInstance.inputs[i].gameObject.activeInHierarchy)
			{
				if (sInstance.inputs[i].IsStarting(actionKey, player))
					return true;
			}
		}
		}
		return false;
	}
	
	//The highest value of all actions for all inputs with this particular action will be returned.
	//Processed action values are those configured in the unity inspector in Action -> Sensitivity
	public static float GetInputValue(string actionKey, int player = DEFAULT_PLAYER)
	{
		// Starting at 0 means negative action values never win and disabled inputs give 0.
		float value = 0;
		if (sInstance.mInputsEnabled)
		{
		for (int i = 0; i < sInstance.inputs.Count; i++)
		{
			if (sInstance.inputs[i].gameObject.activeInHierarchy)
			{
				float v = sInstance.inputs[i].GetInputValue(actionKey, player);
				if (v > value)
					value = v;
			}
		}
		}
		return value;
	}
}
