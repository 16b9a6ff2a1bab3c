/*
 * Runs a six-digit code entry screen. Each of the six slots shows one digit in one or more text
 * meshes, which Awake looks up. Arrow buttons or directional input step the selected digit with
 * wraparound between 0 and 9, and validating joins the six digits into a string posted as
 * "OnBankValidate". Reset, and restores through DynamicSave, only raise m_NeedReset. The next Show
 * then zeroes every digit. m_CurrentNumberIndex is the cursor shared by button clicks and key
 * input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Scripts/GUI/BankGUI")]
public class BankGUI : GUIScreen, IStateObject
{
	/// <summary>
	/// One container per digit slot; array index i holds the slot whose name ends in i+1.
	/// </summary>
	private Transform[] m_Values = new Transform[6];
	
	private bool m_NeedReset = false;
	/// <summary>
	/// Selected slot, kept between 0 and 5 by the wraparound in OnInputKey and by the 1..6 button
	/// suffixes.
	/// </summary>
	private int m_CurrentNumberIndex = 0;
	
	#region output management
	private static Dictionary<string,int> gi;
	#endregion
	
		
	// Method to do early initialization
	public override void Awake()
	{
		// Fixed child paths: slot Bloc(i+1)/Cont_Number_(i+1) goes to index i.
		m_Values[0] = transform.Find("Cont_Blocs/Bloc1/Cont_Number_1");
		m_Values[1] = transform.Find("Cont_Blocs/Bloc2/Cont_Number_2");	
		m_Values[2] = transform.Find("Cont_Blocs/Bloc3/Cont_Number_3");	
		m_Values[3] = transform.Find("Cont_Blocs/Bloc4/Cont_Number_4");	
		m_Values[4] = transform.Find("Cont_Blocs/Bloc5/Cont_Number_5");	
		m_Values[5] = transform.Find("Cont_Blocs/Bloc6/Cont_Number_6");	
						
		base.Awake();
	}
	
	// Method to initialize after all awakes have been called
	public void Start()
	{

	}

	/// <summary>
	/// Clearing is deferred: the flag makes the next Show zero the digits, and registering with
	/// DynamicSave lets its restores raise the same flag.
	/// </summary>
	public override void Reset()
    {
		base.Reset();
		m_NeedReset = true;
		SaveInitialState();
	}
	

    public override void Show()
    {
		base.Show();
		
		// Without a pending reset the last entered digits stay on screen when the screen is
		// reopened; the cursor is put back on the first slot either way.
		if(m_NeedReset == true)
		{
			for(int i = 0 ; i < 6 ; i++)
			{
				SetValue(i, 0);
			}
		}
		
		m_NeedReset = false;
		m_CurrentNumberIndex = 0;
    }
	
	public override void OnButton(string item)
	{
		// While inactive, clicks are ignored entirely, including back and validate.
		if(m_IsActive == false)
			return;
		
		Hashtable op = new Hashtable();
		switch(item)
		{
		case "Cont_Back":
			op.Add("screenID", GUIManager.GUIType.BankGUI);
        	NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", op);
			NotificationCenter.DefaultCenter.PostNotification(this,"OnUnPauseGame");	

			SoundHelper.PlayFXSound(this,SoundType.FXSoundType.FX_GUI_CLOSE);	// deport close sound from GUIElement as there is too large differences between the different scenarios
			
		break;
		
		case "Cont_Valider":	
			string code = ConstructCode();
			op.Add("code", code);			
			NotificationCenter.DefaultCenter.PostNotification(this, "OnBankValidate", op);		
		break;
		}
		
		// The slot comes from the last character of the button name, for example "Cont_Arrow_Up3"
		// gives "3" and index 2, and the cursor also moves to that slot.
		if(item.Contains("Cont_Arrow_Down"))
		{
			string index = item.Substring(item.Length - 1);
			m_CurrentNumberIndex = (int.Parse(index) - 1);
			DecrementValue(m_CurrentNumberIndex);

			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_BANK_ARROW);
		}
		else if(item.Contains("Cont_Arrow_Up"))
		{
			string index  = item.Substring(item.Length - 1);
			m_CurrentNumberIndex = (int.Parse(index)- 1);
			IncrementValue(m_CurrentNumberIndex);

			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_BANK_ARROW);
		}
	}
		
	public override bool OnInputKey()
	{
		if(m_IsActive == false)
			return false;
		
		// Only cancel returns true; validate and navigation return false.
		if(MPInputManager.IsStarting("Validate", 1))
		{
			this.OnButton("Cont_Valider");
			return false;
		}
		
		if(MPInputManager.IsStarting("Cancel", 1))
		{
			OnButton("Cont_Back");
			return true;
		}
				
		// Left from 0 wraps to 5 and Right from 5 gives (5+1)%6 = 0; Up/Down then apply to the
		// moved index if pressed in the same frame.
		int index = m_CurrentNumberIndex;
		if(MPInputManager.IsStarting("Left", 1))
		{
			index = index - 1;
			if(index < 0)
			{
				index = 5;
			}
			
		}
		if(MPInputManager.IsStarting("Right", 1))
		{
			index = (index+1)%6;
		}
		
		if(MPInputManager.IsStarting("Up", 1))
		{
			IncrementValue(index);
		}
		if(MPInputManager.IsStarting("Down", 1))
		{
			DecrementValue(index);		
		}
		
		m_CurrentNumberIndex = index;
		
		
		
		return false;
	}
		
	private void SetValue(int index, int v)
	{
		// Every mesh under the slot gets the same text, and Commit applies the change.
		tk2dTextMesh[] meshes = m_Values[index].gameObject.GetComponentsInChildren<tk2dTextMesh>();
		
		foreach(tk2dTextMesh mesh in meshes)	
		{
			mesh.text = v.ToString();
			mesh.Commit();
		}
	}
	
	private string GetValue(int index)
	{
		// Reads only the first mesh found, which works because every write keeps all meshes of a
		// slot equal.
		return m_Values[index].gameObject.GetComponentInChildren<tk2dTextMesh>().text;			
	}
	
	private void DecrementValue(int index)
	{
		tk2dTextMesh[] meshes = m_Values[index].gameObject.GetComponentsInChildren<tk2dTextMesh>();
		
		foreach(tk2dTextMesh mesh in meshes)		
		{
			// Each mesh is parsed and stepped on its own; 0 becomes -1 and wraps to 9.
			int nv = int.Parse(mesh.text);
			nv = nv - 1;
			if(nv < 0)
			{
				nv = 9;
			}	
			mesh.text = nv.ToString();
			mesh.Commit();
		}
	}
	
	private void IncrementValue(int index)
	{
		tk2dTextMesh[] meshes = m_Values[index].gameObject.GetComponentsInChildren<tk2dTextMesh>();
		
		foreach(tk2dTextMesh mesh in meshes)		
		{
			// 9 becomes 10 and wraps to 0.
			int nv = int.Parse(mesh.text);
			nv = nv + 1;
			if(nv > 9)
			{
				nv = 0;
			}
			
			mesh.text = nv.ToString(); 
			mesh.Commit();
		}
	}
	
	/// <summary>
	/// Digits in slot order, for example slots 1,0,0,4,2,7 give "100427".
	/// </summary>
	private string ConstructCode()
	{	
		string code = string.Empty;	
		for(int i = 0 ; i < 6 ; i++)
		{
			code = code + GetValue(i);
		}
		return code;
	}
	
	#region IStateObject
	public void SaveInitialState()
	{
		// With no DynamicSave in the scene, nothing is registered.
		DynamicSave ds = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		if(ds != null)
		{
			ds.AddStateObject(this);
		}
	}
	
	/// <summary>
	/// No state is stored, so both restores below just request zeroing.
	/// </summary>
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
	}
	
	public void ResetToInitialState()
	{
		m_NeedReset = true;
	}
	
	public void ResetToPreviousState()
	{
		m_NeedReset = true;
	}
	#endregion
}
