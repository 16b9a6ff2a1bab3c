/*
 * Same hover and roll-out logic as GUISpecialButton, with inspector-assigned m_On and m_Off
 * objects as the highlight states and no way to switch the button off.
 */
using UnityEngine;

public class GUIUnlockButton : GUIButton {

    public GameObject m_On;
    public GameObject m_Off;
	// Update is called once per frame
	public override void Update ()
	{
		// OnRollOver must renew the flag between Updates, or the hover ends.
		if(!m_IsRollOver && m_State == ButtonState.BUTTON_ROLL_OVER)
		{
			m_State = ButtonState.BUTTON_ROLL_OUT;

            m_On.SetActive(false);
            m_Off.SetActive(true);
		}
		
		m_IsRollOver = false;
	}


	public override void OnRollOver()
	{
		if(m_State == ButtonState.BUTTON_NEUTRAL)
		{
			m_State = ButtonState.BUTTON_ROLL_OVER;

            m_On.SetActive(true);
            m_Off.SetActive(false);

			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE);
		}
		else if(m_State == ButtonState.BUTTON_ROLL_OUT)
		{
			m_State = ButtonState.BUTTON_ROLL_OVER;

            m_On.SetActive(true);
            m_Off.SetActive(false);

			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE);
		}

		if(m_State == ButtonState.BUTTON_ROLL_OVER)
			m_IsRollOver = true;
	}
}
