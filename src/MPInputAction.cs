/*
 * Groups child MPInput objects into a named tree so a slash-separated key such as "Menu/Confirm"
 * is resolved one part at a time. BuildInputDictionnary must run before any keyed query: it maps
 * each active child's object name to the child, recurses into child actions and resets the key
 * cache. A keyed query splits the key and drops a leading part equal to this action's own name. It
 * then answers for the whole action, asks one named input, or hands the rest of the key to a named
 * child action. The unkeyed overrides combine all children: true if any is used or starting, and
 * the largest value.
 */
using UnityEngine;
using System.Collections.Generic;
using MPInputData;

public class MPInputAction : MPInput
{
	private static char[] INPUT_ACTION_SEP = new char[]{'/'};
	public List<MPInput> inputs;
	/// <summary>
	/// Keyed by GameObject name; two active children with the same name leave only the later one.
	/// </summary>
	private Dictionary<string, MPInput> mSemanticInputs;
	private Dictionary<string, MPInputAction> mSemanticActions;
	/// <summary>
	/// Cache of split keys, filled by processKey and replaced on each BuildInputDictionnary.
	/// </summary>
	private Dictionary<string, string[]> mProcessedStrings;

	public void BuildInputDictionnary()
	{
		mSemanticInputs = new Dictionary<string, MPInput>();
		mSemanticActions = new Dictionary<string, MPInputAction>();
		mProcessedStrings = new Dictionary<string, string[]>();
		if(inputs!= null && inputs.Count > 0)
		{
			for(int i=0; i<inputs.Count; i++)
			{
				// Inactive children stay out of the maps, so keys naming them log an error, yet
				// they still count in the unkeyed overrides, which walk the whole inputs list.
				if (inputs[i].gameObject.activeInHierarchy)
				{
					mSemanticInputs[inputs[i].name] = inputs[i];
					MPInputAction action = inputs[i] as MPInputAction;
					if (action != null)
					{
						mSemanticActions[inputs[i].name] = action;
						action.BuildInputDictionnary();
					}
				}
			}
		}
	}

	
	//----------------------------
	// PUBLIC UTILITIES METHODS
	//----------------------------
	public bool IsUsed(string actionKey, int player)
	{
		// Trace for an action named Root and key "Root/Menu/Confirm": processKey gives [Menu,
		// Confirm], so child action Menu receives "Confirm"; the key "Root" alone gives an empty
		// array and the whole action answers.
		string[] semanticStream = processKey(actionKey);
		if (semanticStream.Length == 0)
			return IsUsed(player);

		if (semanticStream.Length == 1)
			return checkIsUsed(semanticStream[0], player);
		
		string nextAction = semanticStream[0];		
		return propagateIsUsed(nextAction, rebuildKey(semanticStream), player);
	}
	
	public bool IsStarting(string actionKey, int player)
	{
		string[] semanticStream = processKey(actionKey);
		if (semanticStream.Length == 0)
			return IsStarting(player);
		
		if (semanticStream.Length == 1)
			return checkIsStarting(semanticStream[0], player);
		
		string nextAction = semanticStream[0];		
		return propagateIsStarting(nextAction, rebuildKey(semanticStream), player);
	}
	
	public float GetInputValue(string actionKey, int player)
	{
		string[] semanticStream = processKey(actionKey);
		if (semanticStream.Length == 0)
			return GetInputValue(player);
		
		if (semanticStream.Length == 1)
			return checkGetInputValue(semanticStream[0], player);
		
		string nextAction = semanticStream[0];		
		return propagateGetInputValue(nextAction, rebuildKey(semanticStream), player);
	}
	
	
	//----------------------------
	// MPINPUT OVERRIDES
	//----------------------------
	public override bool IsUsed(int player)
	{
		// Walks inputs rather than the built map and stops at the first child that is used.
		for (int i = 0; i < inputs.Count; i++)
		{
			if (inputs[i].IsUsed(player))
			{
				return true;
			}
		}
		return false;
	}
	
	public override bool IsStarting(int player)
	{
		for (int i = 0; i < inputs.Count; i++)
		{
			if (inputs[i].IsStarting(player))
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Keeps the largest child value starting from 0, so negative child values never win and an
	/// empty list gives 0.
	/// </summary>
	public override float GetInputValue(int player)
	{
		float value = 0f;
		for (int i = 0; i < inputs.Count; i++)
		{
			float v = inputs[i].GetInputValue(player);
			if (v > value)
				value = v;
		}		
		return value;
	}
	
	private bool checkIsUsed(string actionKey, int player)
	{		
		// A missing name logs an error and answers false or 0 instead of throwing; the propagate
		// methods do the same for child actions.
		if (mSemanticInputs.ContainsKey(actionKey))
			return mSemanticInputs[actionKey].IsUsed(player);
		Debug.LogError("Input : " + actionKey + " does not exist at " + name);
		return false;
	}
	
	private bool checkIsStarting(string actionKey, int player)
	{		
		if (mSemanticInputs.ContainsKey(actionKey))
			return mSemanticInputs[actionKey].IsStarting(player);
		Debug.LogError("Input : " + actionKey + " does not exist at " + name);
		return false;
	}
	
	private float checkGetInputValue(string actionKey, int player)
	{		
		if (mSemanticInputs.ContainsKey(actionKey))
			return mSemanticInputs[actionKey].GetInputValue(player);
		Debug.LogError("Input : " + actionKey + " does not exist at " + name);
		return 0;
	}
	
	private bool propagateIsUsed(string nextAction, string actionKey, int player)
	{
		if (mSemanticActions.ContainsKey(nextAction))
			return mSemanticActions[nextAction].IsUsed(actionKey, player);
		Debug.LogError("Action : " + nextAction + " does not exist at " + name);
		return false;
	}
	
	private bool propagateIsStarting(string nextAction, string actionKey, int player)
	{
		if (mSemanticActions.ContainsKey(nextAction))
			return mSemanticActions[nextAction].IsStarting(actionKey, player);
		Debug.LogError("Action : " + nextAction + " does not exist at " + name);
		return false;
	}
	
	private float propagateGetInputValue(string nextAction, string actionKey, int player)
	{
		if (mSemanticActions.ContainsKey(nextAction))
			return mSemanticActions[nextAction].GetInputValue(actionKey, player);
		Debug.LogError("Action : " + nextAction + " does not exist at " + name);
		return 0;
	}
	
	/// <summary>
	/// Results are cached per key string, so each distinct key is split once per dictionary build.
	/// A key whose first part is not this action's name is kept whole and read relative to this
	/// action.
	/// </summary>
	private string[] processKey(string actionKey)
	{
		if (!mProcessedStrings.ContainsKey(actionKey))
		{
			string[] semanticChain;
			string[] wholeSemanticChain = actionKey.Split(INPUT_ACTION_SEP);
			// Sized one shorter than the split and used only when the first part is this action's
			// name.
			string[] processed = new string[wholeSemanticChain.Length - 1];
			if (wholeSemanticChain[0] == name)
			{
				for(int i = 1; i <  wholeSemanticChain.Length; i++)
					processed[i - 1] = wholeSemanticChain[i];
				semanticChain = processed;
			}
			else
			{
				semanticChain = wholeSemanticChain;
			}				
			mProcessedStrings[actionKey] = semanticChain;
			return semanticChain;
		}
		return mProcessedStrings[actionKey];
	}
	
	/// <summary>
	/// Skips parts[0] and joins the rest with "/": [Menu, Confirm, Hold] gives "Confirm/Hold".
	/// </summary>
	private string rebuildKey(string[] parts)
	{
		string key = string.Empty;
		for (int i = 1; i < parts.Length; i++)
			key += parts[i] + ((i != parts.Length - 1)?"/":string.Empty);
		return key;
	}
	
}
