/*
 * Button whose highlight swaps between the child objects Bt_On and Bt_Off and which can be
 * switched off. DeActivate hides its sprite and texts and makes every handler return early, while
 * Activate restores them in the neutral state. Both also set MPInputManager.InputsEnabled, a
 * static switch, so this button's state changes input beyond itself. OnRollOver sets m_IsRollOver
 * each time it is hovered, and Update turns a hover that was not renewed into ROLL_OUT.
 */
using UnityEngine;

public class GUISpecialButton : GUIButton
{
	private bool m_IsActivated;

	private GameObject m_ButtonOn;
	private GameObject m_ButtonOff;
	private GameObject m_Sprite;

	private tk2dTextMesh[] m_TextMeshes;

	// Use this for initialization
	public override void Awake () 
	{
		// Each of the three named children must exist, or the lookup throws on a null reference.
		m_ButtonOn = transform.FindChild("Bt_On").gameObject;
		m_ButtonOff = transform.FindChild("Bt_Off").gameObject;
		m_Sprite = transform.FindChild("Sprite").gameObject;

		m_TextMeshes = GetComponentsInChildren<tk2dTextMesh>();

		m_IsActivated = true;
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		if(!m_IsActivated)
		{
			return;
		}

		// If OnRollOver did not run since the last Update, the pointer has left. For example, a
		// button hovered in one frame and not in the next moves from ROLL_OVER to ROLL_OUT on the
		// second Update and shows Bt_Off. Clearing the flag every frame is what makes this
		// detection work.
		if(!m_IsRollOver && m_State == ButtonState.BUTTON_ROLL_OVER)
		{
			m_State = ButtonState.BUTTON_ROLL_OUT;

			m_ButtonOn.SetActive(false);
			m_ButtonOff.SetActive(true);
		}

		m_IsRollOver = false;
	}

	public void Activate()
	{
        MPInputManager.InputsEnabled = true;

		m_ButtonOn.SetActive(false);
		m_ButtonOff.SetActive(true);
		m_Sprite.SetActive(true);

		for(int i = 0; i < m_TextMeshes.Length; ++i)
		{
			m_TextMeshes[i].gameObject.SetActive(true);
		}

		m_State = ButtonState.BUTTON_NEUTRAL;
		m_IsRollOver = false;

		m_IsActivated = true;
	}

	public void DeActivate()
	{
        MPInputManager.InputsEnabled = false;

		m_ButtonOn.SetActive(false);
		m_ButtonOff.SetActive(true);
		m_Sprite.SetActive(false);		

		for(int i = 0; i < m_TextMeshes.Length; ++i)
		{
			m_TextMeshes[i].gameObject.SetActive(false);
		}

		m_IsActivated = false;
	}

	public override void OnClicDown()
	{
		if(!m_IsActivated)
		{
			return;
		}

		// A press arriving while in ROLL_OUT is ignored.
		if(m_State == ButtonState.BUTTON_NEUTRAL || m_State == ButtonState.BUTTON_ROLL_OVER)
		{
			m_State = ButtonState.BUTTON_CLIC_DOWN;

			m_ButtonOn.SetActive(false);
			m_ButtonOff.SetActive(true);
		}		
	}

	public override void OnClicUp()
	{
		if(!m_IsActivated)
		{
			return;
		}
		
		if(m_State == ButtonState.BUTTON_CLIC_DOWN)
		{
			// Released highlighted as hovered: Update clears it once the pointer is no longer over.
			m_State = ButtonState.BUTTON_ROLL_OVER;
			m_IsRollOver = true;

			m_ButtonOn.SetActive(true);
			m_ButtonOff.SetActive(false);
		}
	}

	public override void OnRollOver()
	{
		if(!m_IsActivated)
		{
			return;
		}
		
		// The choice sound plays only on entering the hover, from NEUTRAL or ROLL_OUT, not on
		// every frame spent over the button; a pressed button keeps its state here.
		if(m_State == ButtonState.BUTTON_NEUTRAL)
		{
			m_State = ButtonState.BUTTON_ROLL_OVER;

			m_ButtonOn.SetActive(true);
			m_ButtonOff.SetActive(false);

            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE);
		}
		else if(m_State == ButtonState.BUTTON_ROLL_OUT)
		{
			m_State = ButtonState.BUTTON_ROLL_OVER;

			m_ButtonOn.SetActive(true);
			m_ButtonOff.SetActive(false);

            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE);
		}

		if(m_State == ButtonState.BUTTON_ROLL_OVER)
			m_IsRollOver = true;
	}

}
