using UnityEngine;
using System.Collections;

/// <summary>
/// The yes/no question box. The screen that opens it names the methods to call back on its
/// object for each choice and for going back.
/// </summary>
[AddComponentMenu("Scripts/GUI/PopUpGUI")]
public class PopUpGUI : GUIScreen
{
	private GameObject m_Caller;
	private string m_Choice1CB;
	private string m_Choice2CB;
	private string m_BackCB;

	/// <summary>
	/// 0 is the first choice, 1 the second; the keys move between them.
	/// </summary>
	private int m_CurrentChoice;

	private tk2dTextMesh m_BodyText;
	private tk2dTextMesh m_Choice1Text;
	private tk2dTextMesh m_Choice2Text;

	public override void Awake()
	{
		// Needs children "Text_Body", "Bt_Choice1/Text" and "Bt_Choice2/Text".
		m_BodyText = transform.Find("Text_Body").GetComponent<tk2dTextMesh>();
		m_Choice1Text = transform.Find("Bt_Choice1/Text").GetComponent<tk2dTextMesh>();
		m_Choice2Text = transform.Find("Bt_Choice2/Text").GetComponent<tk2dTextMesh>();

		base.Awake();
	}

	public void SetParameters(GameObject caller, string bodyText, string choice1Text, string choice2Text, string choice1CB, string choice2CB, string backCB)
	{
		m_Caller = caller;
		m_Choice1CB = choice1CB;
		m_Choice2CB = choice2CB;
		m_BackCB = backCB;
		m_CurrentChoice = 0;

		m_BodyText.text = bodyText;
		m_BodyText.Commit();
		m_Choice1Text.text = choice1Text;
		m_Choice1Text.Commit();
		m_Choice2Text.text = choice2Text;
		m_Choice2Text.Commit();
	}

	public override void OnButton(string item)
	{
		if (!m_IsActive)
		{
			return;
		}

		if (item == "Bt_Choice1")
		{
			Answer(m_Choice1CB);
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO, false);
		}
		else if (item == "Bt_Choice2")
		{
			Answer(m_Choice2CB);
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);
		}
	}

	public override bool OnInputKey()
	{
		if (!m_IsActive)
		{
			return false;
		}

		if (MPInputManager.IsStarting("Left", 1) || MPInputManager.IsStarting("Right", 1))
		{
			m_CurrentChoice = MPInputManager.IsStarting("Left", 1) ? 0 : 1;
			m_Buttons[m_CurrentChoice == 0 ? "Bt_Choice1" : "Bt_Choice2"].OnRollOver();
			return true;
		}
		else if (MPInputManager.IsStarting("Validate", 1))
		{
			OnButton(m_CurrentChoice == 0 ? "Bt_Choice1" : "Bt_Choice2");
			return true;
		}
		else if (MPInputManager.IsStarting("Cancel", 1))
		{
			Answer(m_BackCB);
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);
			return true;
		}

		// The question keeps the keys while it is open.
		return true;
	}

	/// <summary>
	/// Closes the question, then calls the answer's method on the caller.
	/// </summary>
	private void Answer(string callback)
	{
		Hide();
		m_Caller.SendMessage(callback, SendMessageOptions.DontRequireReceiver);
	}
}
