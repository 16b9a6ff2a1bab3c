/*
 * Options screen with a music toggle, a sound-effects toggle and a master volume in five steps.
 * Awake caches child objects by fixed paths, and Show refreshes every widget from StaticSave and
 * puts keyboard focus on Music. Pointer clicks and keys both lead to ToggleMusic, ToggleFX and
 * ChangeVolume, which write to StaticSave, redraw their widget and post volume-change
 * notifications. Leaving goes through GoBack, which saves and asks for a fade. The screen hides
 * itself only later, in OnFadeOutStart, and then posts OnOptionsHided.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/OptionsGUI")]
public class OptionsGUI : GUIScreen
{
	/// <summary>
	/// MAX is the number of selectable groups (3) and is the modulus in OnChangeOptIdx, so it must
	/// stay last.
	/// </summary>
	private enum OptionIndex
	{
		MUSIC,
		SFX,
		VOLUME,
		
		MAX
	}
	
	/// <summary>
	/// Holds the containers Cont_01 to Cont_05; each has a lit child named by its digit and an
	/// unlit one with a "b" suffix.
	/// </summary>
	private Transform[] m_VolumeBars = new Transform[5];
	private GameObject m_MusicOn;
	private GameObject m_MusicOff;
	private GameObject m_MusicTxt;
	private GameObject m_FXOn;
	private GameObject m_FXOff;
	private GameObject m_FXTxt;
	private GameObject m_VolumeTxt;
	private GameObject m_ControlsMask;
	/// <summary>
	/// While true, clicks, buttons and roll-overs are ignored.
	/// </summary>
	private bool m_AffectKeyMode;
	private InputWrapper.KeyType m_AffectKeyType;
	private float m_AffectTimer;
	/// <summary>
	/// The focused group for keyboard input; ++ or -- can push it briefly to -1 or 3 until
	/// OnChangeOptIdx wraps it.
	/// </summary>
	private OptionIndex mBtnGrpIdx;
	
	#region Public methods

	// Use this for initialization
	public override void Awake()
	{
		m_MusicOn = transform.Find("Cont_Sound/Cont_Music/Bt_On").gameObject;
		m_MusicOff = transform.Find("Cont_Sound/Cont_Music/Bt_Off").gameObject;
		m_FXOn = transform.Find("Cont_Sound/Cont_FX/Bt_On").gameObject;
		m_FXOff = transform.Find("Cont_Sound/Cont_FX/Bt_Off").gameObject;
		m_FXTxt = transform.Find("Cont_Sound/Cont_FX/Txt").gameObject;
		m_MusicTxt = transform.Find("Cont_Sound/Cont_Music/Txt_Musique").gameObject;
		m_VolumeTxt = transform.Find("Cont_Sound/Cont_Volume/Txt_Volume").gameObject;
		for (int i=0; i<5; i++)
		{
			// "Cont_0" + (i+1) gives Cont_01 up to Cont_05.
			m_VolumeBars[i] = transform.Find("Cont_Sound/Cont_Volume/Cont_Volume/Cont_0" + (i+1));
		}
		m_ControlsMask = transform.Find("Filtre").gameObject;
		// The PC controls panel is always shown and the touch panel always hidden.
		transform.Find("Cont_Controls_PC").gameObject.SetActive(true);
		transform.Find("Cont_Controls_Tactil").gameObject.SetActive(false);
		
		base.Awake();
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	public override void Reset()
	{
		base.Reset();
		
		// Subscribes on each Reset so the fade started by GoBack can finish the hide.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
	}
	
	public override void Show()
	{
		base.Show();
		
		SetMusicValue();
		SetFXValue();
		SetVolumeValue();
		// Focus goes back to Music each time the screen is shown.
		mBtnGrpIdx = OptionIndex.MUSIC;
		OnChangeOptIdx();
	}
	
	public override void OnInteractiveItem(string item)
	{
		if (!m_IsActive || m_AffectKeyMode) return;
		
		base.OnInteractiveItem(item);
		
		switch (item)
		{
		case "Cont_FX":
			ToggleFX();
			break;
		case "Cont_Music":
			ToggleMusic();
			break;
		// Clicking the nth bar sets the volume to n times 0.2, so Cont_03 gives 0.6.
		case "Cont_01":
			ChangeVolume(0.2f);
			break;
		case "Cont_02":
			ChangeVolume(0.4f);
			break;
		case "Cont_03":
			ChangeVolume(0.6f);
			break;
		case "Cont_04":
			ChangeVolume(0.8f);
			break;
		case "Cont_05":
			ChangeVolume(1.0f);
			break;
		}
		// The choice sound plays for any item name, including names no case handles.
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE, false);
	}
	
	public override void OnButton(string item)
	{
		if (!m_IsActive || m_AffectKeyMode) return;
		
		// Every button except Cont_Back only plays this sound.
		SoundType.FXSoundType sound = SoundType.FXSoundType.FX_GUI_GO;
		switch (item)
		{
		case "Cont_Back":
			sound = SoundType.FXSoundType.FX_GUI_CLOSE;
			GoBack();
			break;
		}
		SoundHelper.PlayFXSound(this, sound, false);
	}
	
	public override void OnInteractiveItemRollOver(string item)
	{
		if (!m_IsActive || m_AffectKeyMode) return;
		
		base.OnInteractiveItemRollOver(item);
	}
	
	public override bool OnInputKey()
	{
		if (!m_IsActive) return false;
		
		// Cancel is checked first, so it takes priority over every other key in the same frame.
		if (MPInputManager.IsStarting("Cancel", 1))
		{
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);
			GoBack();
			return true;
		}
		else if (MPInputManager.IsStarting("Left", 1))
		{
            // Can reach -1 or MAX, and OnChangeOptIdx wraps it into range.
            mBtnGrpIdx-- ;
			OnChangeOptIdx();
			return true;
		}
		else if (MPInputManager.IsStarting("Right", 1))
		{
            mBtnGrpIdx++ ;
			OnChangeOptIdx();
			return true;
		}
		else if (mBtnGrpIdx == OptionIndex.VOLUME && MPInputManager.IsStarting("Down", 1))
		{
			// Turns the stored 0–1 volume into steps of 0.2, for example 0.4 gives 2, then 1, then
			// ChangeVolume(0.2); the result is clamped at 0 so silence stays silent.
			float vol = StaticSave.GetVolume() / 0.2f;
			vol-- ;
			if (vol < 0)
			{
				vol = 0f;
			}
            Debug.Log("Volume=" + vol + " (-)");
			ChangeVolume(vol / 5);
			return true;
		}
		else if (mBtnGrpIdx == OptionIndex.VOLUME && MPInputManager.IsStarting("Up", 1))
		{
			// Clamped at 5 steps, so the volume never goes above 1.0.
			float vol = StaticSave.GetVolume() / 0.2f;
			vol++ ;
			if (vol > 5f)
			{
				vol = 5f;
			}
            Debug.Log("Volume=" + vol + " (+)");
			ChangeVolume(vol / 5);
			return true;
		}
		else if (MPInputManager.IsStarting("Validate", 1))
		{
            switch (mBtnGrpIdx)
			{
			case OptionIndex.MUSIC:
				ToggleMusic();
				break;
			case OptionIndex.SFX:
				ToggleFX();
				break;
			case OptionIndex.VOLUME:
	            // Validate cycles the volume: 0.8 gives 4, then 5, which sets 1.0; from 1.0 the
	            // count reaches 6 and wraps to 0, which is silent.
	            float vol = StaticSave.GetVolume() / 0.2f;
	            vol++ ;
	            if (vol > 5f)
	            {
	                vol = 0f;
	            }
				Debug.Log("Volume=" + vol);
				ChangeVolume(vol / 5);
				break;

			}
			return true;
		}
		// Other keys, and Up or Down when focus is not on volume, are left for other handlers.
		return false;
	}
	
	#endregion
	
	#region Private methods

    public void OnChangeOptIdx()
	{
	    // Adds MAX before the modulus so -1 becomes (−1+3)%3 = 2 (VOLUME) and 3 becomes 0 (MUSIC).
	    mBtnGrpIdx = (OptionIndex) ( ((int)mBtnGrpIdx + (int) OptionIndex.MAX) % ((int) OptionIndex.MAX) );
		// All three highlight animations are stopped so only the focused group's one plays.
		m_FXTxt.GetComponent<Animation>().Stop();
		m_MusicTxt.GetComponent<Animation>().Stop();
		m_VolumeTxt.GetComponent<Animation>().Stop();

		switch (mBtnGrpIdx)
		{
		case OptionIndex.MUSIC:
			m_MusicTxt.GetComponent<Animation>().Play();
			break;
			
		case OptionIndex.SFX:
			m_FXTxt.GetComponent<Animation>().Play();
			break;
			
		case OptionIndex.VOLUME:
			m_VolumeTxt.GetComponent<Animation>().Play();
			break;
		}
	}
	
	public void GoBack()
	{
		// The guard makes a second back request during the fade do nothing.
		if (m_IsActive)
		{
			m_IsActive = false;
			m_Fading = true;
			// Settings are written before the fade starts.
			StaticSave.Save();
			PlayerPrefs.Save();
			
			Hashtable notificationData = new Hashtable();
			notificationData.Add("screenID", GUIManager.GUIType.FadeGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notificationData);
		}
	}
	
	private void OnFadeOutStart()
	{
		// Verify that a fading is planned
		if (!m_Fading) return;
		
		// Reset the fading flag
		m_Fading = false;
		
		// Posted before Hide so a waiting screen such as the pause menu can take input back.
		NotificationCenter.DefaultCenter.PostNotification(this, "OnOptionsHided");
		
		Hide();
	}
	
	private void SetMusicValue()
	{
		// Only 1 counts as on; any other stored value shows the off button.
		if (StaticSave.GetMusicOn() == 1)
		{
			m_MusicOn.SetActive(true);
			m_MusicOff.SetActive(false);
		}
		else
		{
			m_MusicOn.SetActive(false);
			m_MusicOff.SetActive(true);
		}
	}
	
	private void SetFXValue()
	{
		if (StaticSave.GetFXOn() == 1)
		{
			m_FXOn.SetActive(true);
			m_FXOff.SetActive(false);
		}
		else
		{
			m_FXOn.SetActive(false);
			m_FXOff.SetActive(true);
		}
	}
	
	private void SetVolumeValue()
	{
		// For example, a volume of 0.4 gives 2, which lights bars 0 and 1 (i < 2) and dims bars 2
		// to 4.
		float volumeSelection = StaticSave.GetVolume() / 0.2f;
		for (int i=0; i<5; i++)
		{
			GameObject activeBar = m_VolumeBars[i].Find(i+1+"").gameObject;
			GameObject inactiveBar = m_VolumeBars[i].Find((i+1)+"b").gameObject;
			if (i < volumeSelection)
			{
				activeBar.SetActive(true);
				inactiveBar.SetActive(false);
			}
			else
			{
				activeBar.SetActive(false);
				inactiveBar.SetActive(true);
			}
		}
	}
	
	void ToggleMusic()
	{
		// (x+1)%2 switches between 0 and 1.
		StaticSave.SetMusicOn((StaticSave.GetMusicOn() + 1) % 2);
		SetMusicValue();
		
		Hashtable notificationData = new Hashtable();
		// Posts the music volume StaticSave reports after the toggle, not the on/off flag.
		notificationData.Add("volume", StaticSave.GetMusicVolume());
		NotificationCenter.DefaultCenter.PostNotification(this, "OnChangeMusicVolume", notificationData);
	}
	
	void ToggleFX()
	{
		StaticSave.SetFXOn((StaticSave.GetFXOn() + 1) % 2);
		SetFXValue();
		
		Hashtable notificationData = new Hashtable();
		notificationData.Add("volume", StaticSave.GetFXVolume());
		NotificationCenter.DefaultCenter.PostNotification(this, "OnChangeFXVolume", notificationData);
	}
	
	void ChangeVolume(float volume)
	{
		StaticSave.SetVolume(volume);
		SetVolumeValue();
		
		Hashtable notificationData = new Hashtable();
		notificationData.Add("volume", StaticSave.GetMusicVolume());
		NotificationCenter.DefaultCenter.PostNotification(this, "OnChangeMusicVolume", notificationData);
		// The same table is reused with "volume" overwritten, so the second post carries the
		// sound-effects volume.
		notificationData["volume"] = StaticSave.GetFXVolume();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnChangeFXVolume", notificationData);
	}
	
	private void SetTextInCont(GameObject cont, string text)
	{
		// Writes the text into every tk2dTextMesh under cont and commits each mesh so the change
		// is shown.
		tk2dTextMesh[] textMeshes = cont.GetComponentsInChildren<tk2dTextMesh>();
		foreach (tk2dTextMesh textMesh in textMeshes)
		{
			textMesh.text = text;
			textMesh.Commit();
		}
	}
	#endregion
}
