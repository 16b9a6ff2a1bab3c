using UnityEngine;
using System.Collections;

/// <summary>
/// The end of the trial, shown in the menu scene: it offers to buy the full game. The store's answer
/// is posted as OnFullGamePurchased or OnFullGameCanceled; a purchase made, or Back, fades to the
/// main menu.
/// </summary>
[AddComponentMenu("Scripts/GUI/UnlockGUI")]
public class UnlockGUI : GUIScreen
{
	public override void Reset()
	{
		base.Reset();

		NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
	}

	public override void OnButton(string item)
	{
		// QUIT IF NOT ACTIVE
		if(!m_IsActive)
			return;

		switch(item)
		{
		// BUY THE FULL GAME
		case "Bt_Unlock":
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO);
			// No input while the store handles the request.
			m_IsActive = false;
			StoreService.RequestPurchase(OnPurchaseDone);
			break;
		// BACK TO MAIN MENU
		case "Bt_Back":
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE);
			GoToMainMenu();
			break;
		}
	}

	public override bool OnInputKey()
	{
		// QUIT IF NOT ACTIVE
		if(!m_IsActive)
			return false;

		if(MPInputManager.IsStarting("Validate", 1))
		{
			OnButton("Bt_Unlock");
			return true;
		}

		if(MPInputManager.IsStarting("Cancel", 1))
		{
			OnButton("Bt_Back");
			return true;
		}

		return false;
	}

	// THE STORE'S ANSWER
	private void OnPurchaseDone(bool purchased)
	{
		if(purchased)
		{
			NotificationCenter.DefaultCenter.PostNotification(this, "OnFullGamePurchased");
			GoToMainMenu();
		}
		else
		{
			// The offer stays on screen.
			NotificationCenter.DefaultCenter.PostNotification(this, "OnFullGameCanceled");
			m_IsActive = true;
		}
	}

	private void GoToMainMenu()
	{
		m_IsActive = false;
		m_Fading = true;

		Hashtable table = new Hashtable();
		table.Add("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", table);
	}

	private void OnFadeOutStart()
	{
		// Only the fade this screen requested switches menus.
		if(!m_Fading)
			return;

		m_Fading = false;
		Hide();

		// The unlock screen is shown once: the next menu scene opens on the main menu.
		Hashtable table = new Hashtable();
		table.Add("state", MenuScheduler.MenuState.MainMenu);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", table);

		table.Add("screenID", GUIManager.GUIType.MainMenuGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", table);
	}
}
