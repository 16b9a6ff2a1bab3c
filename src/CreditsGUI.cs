/*
 * Scrolls the credits text upward from its starting position at m_Speed units per second. When the
 * scroll reaches m_Length, or on any button or cancel input, the screen sets m_Fading, goes
 * inactive and asks for the FadeGUI screen. On the later "OnFadeOutStart", only if this screen
 * started the fade, it sets the menu state to MainMenu, requests the "Menus" scene and hides
 * itself.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/CreditsGUI")]
public class CreditsGUI : GUIScreen
{
	private Transform m_Text;
	private Vector3 m_BasePosition;
	
	/// <summary>
	/// With the defaults, 1000 / 100 gives ten seconds of scrolling before the fade is requested.
	/// </summary>
	public float m_Speed = 100.0f;
	public float m_Length = 1000.0f;
	
	private float m_Displacement;

	public override void Awake ()
	{
		base.Awake ();
		m_Text = transform.Find("Cont_Txt");
		m_BasePosition = m_Text.localPosition;
	}

	public override void Reset ()
	{
		base.Reset ();

		NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
	}

    public override void Show()
    {
		base.Show();

		m_Text.localPosition = m_BasePosition;
		
		m_Displacement = 0;
    }
	
	public override void Update()
	{
		if(m_IsActive == false)
		{
			return;
		}
		
		m_Displacement += m_Speed*Time.deltaTime;
		
		if(m_Displacement >= m_Length)
		{
			// Going inactive stops Update and input here, so the fade request is posted once.
			m_Fading = true;
			m_IsActive = false;
			
			Hashtable op = new Hashtable();

			//send the fading message to the main menu
			op.Add("screenID",GUIManager.GUIType.FadeGUI);
			NotificationCenter.DefaultCenter.PostNotification(this,"OnDisplayScreen",op);
										
		}
		else
		{
			Vector3 position = m_Text.localPosition;
			// Position is recomputed from the base each frame rather than added to the current
			// one, so Show can restart it exactly.
			position.y = m_BasePosition.y + m_Displacement;
			m_Text.localPosition = position;
		}	
	}
	
    public override void OnButton(string item)
    {
		// Any item name ends the credits; the argument is not read.
		m_Fading = true;
		m_IsActive = false;
		
		Hashtable op = new Hashtable();

		//send the fading message to the main menu
		op.Add("screenID",GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this,"OnDisplayScreen",op);
        
        SoundHelper.PlayFXSound(this,SoundType.FXSoundType.FX_GUI_CLOSE);	// deport close sound from GUIElement as there is too large differences between the different scenarios
    }

    public override bool OnInputKey()
    {
		if(m_IsActive == false)
			return false;
		
		if(MPInputManager.IsStarting("Cancel", 1))
		{
			OnButton("Back");
			return true;
		}
		
		return false;
    }


	private void OnFadeOutStart()
    {
        // Fades begun by other screens are ignored, and clearing the flag makes this run only once
        // per fade.
        if (!m_Fading)
            return;

        m_Fading = false;

        Hashtable op = new Hashtable();
        op.Add("state", MenuScheduler.MenuState.MainMenu);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", op);

        // The same table is reused, so "OnLoadScene" receives both "state" and "scene".
        op.Add("scene","Menus");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene",op);

        Hide();
    }
}
