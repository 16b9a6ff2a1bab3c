/*
 * Tracks a button's mouse state and shows it by holding an animation clip on a fixed frame.
 * OnRollOver must be called on every frame the pointer is over the button, because Update clears
 * the flag it sets; an Update with no OnRollOver since the previous one moves the state to
 * roll-out. The hover sound plays when hover begins, except for the first hover after a click.
 */
using UnityEngine;

public class GUIButton : MonoBehaviour {
	public enum ButtonState
	{
	    BUTTON_NEUTRAL,
	    BUTTON_CLIC_DOWN,
		BUTTON_CLIC_UP,	
		BUTTON_ROLL_OVER,
		BUTTON_ROLL_OUT
	};
	
	protected ButtonState m_State;
	protected bool m_IsRollOver;
	protected bool m_CanPlayRollOverSound = true;
	
	public virtual void Awake() {
	}
	
	public virtual void Update() {
		// Roll-out holds OnMouseOver at time 0 and allows the hover sound again.
		if(!m_IsRollOver && m_State == ButtonState.BUTTON_ROLL_OVER) {
			m_State = ButtonState.BUTTON_ROLL_OUT;
			SetAnimationAtTime("OnMouseOver", 0.0f);
			
			m_CanPlayRollOverSound = true;
		}
		m_IsRollOver = false;
	}
	/// <summary>
	/// A press is accepted from neutral or hover; a release only counts after a press and returns
	/// the button to neutral.
	/// </summary>
	public virtual void OnClicDown() {
		if(m_State == ButtonState.BUTTON_NEUTRAL || m_State == ButtonState.BUTTON_ROLL_OVER) {
			m_State = ButtonState.BUTTON_CLIC_DOWN;
			SetAnimationAtTime("OnMouseDown", 0.05f);
		}
	}
	public virtual void OnClicUp() {
		if(m_State == ButtonState.BUTTON_CLIC_DOWN) {
			m_State = ButtonState.BUTTON_NEUTRAL;
			SetAnimationAtTime("OnMouseDown", 0.0f);
			m_CanPlayRollOverSound = false; // On n'autorise pas le son lorsqu'on clic sur le bouton
		}
	}
	public virtual void OnRollOver() {
		// From neutral the sound depends on m_CanPlayRollOverSound, which a click clears; coming
		// back from roll-out, the sound always plays.
		if(m_State == ButtonState.BUTTON_NEUTRAL) {
			m_State = ButtonState.BUTTON_ROLL_OVER;
			SetAnimationAtTime("OnMouseOver", 0.05f);
			if(m_CanPlayRollOverSound) {
				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE); 
			}
		}else if(m_State == ButtonState.BUTTON_ROLL_OUT) {
			m_State = ButtonState.BUTTON_ROLL_OVER;
			SetAnimationAtTime("OnMouseOver", 0.05f);
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE); 
		}
		if(m_State == ButtonState.BUTTON_ROLL_OVER) {
			m_IsRollOver = true;
		}
	}
	
	public ButtonState GetState() {
		return m_State;
	}
	
	private void PauseAnimation() {
		foreach (AnimationState state in GetComponent<Animation>())
		{
		    // To stop an animation, set the speed to zero.
		    state.speed = 0;
		}
	}
	
	private void ResumeAnimation() {
		foreach (AnimationState state in GetComponent<Animation>())
		{
		    state.speed = 1;
		}
	}
	
	/// <summary>
	/// Plays the clip and stops all others, then sets every state to the given time at speed 0, so
	/// for example OnMouseDown at 0.05 holds that frame until the next state change.
	/// </summary>
	private void SetAnimationAtTime(string anim, float time) {
		GetComponent<Animation>().Play(anim, PlayMode.StopAll);
		foreach (AnimationState state in GetComponent<Animation>())
		{
		    state.time = time;
			state.speed = 0;
		}
	}
}
