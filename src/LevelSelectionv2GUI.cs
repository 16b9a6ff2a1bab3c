/*
 * Runs a level-selection screen in which a marker (m_ContGary) slides between five level slots of
 * the current world and shows their lock state, the toy and secret status of the selected level,
 * and the world's completion percentage. SetParameters stores a pending world and level. Show then
 * either snaps the marker there or plays an end-of-level animation whose "EndLevel" event later
 * copies the pending values into the current ones. Update slides the marker toward
 * m_TargetPosition, where Vector3.zero means no target. Leaving the screen goes through a fade:
 * buttons set m_Fading and m_LaunchLevel, and OnFadeOutStart, registered in Reset, picks the scene
 * or screen to show next.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/GUI/LevelSelectionv2GUI")]
public class LevelSelectionv2GUI : GUIScreen
{
	// Variables
#region Variables

	private int m_CurrentWorld = 0;
	/// <summary>
	/// Zero-based index into m_Levels; the loaded scene name and the profile queries add one to it.
	/// </summary>
	private	int m_CurrentLevel = 0;
	/// <summary>
	/// Pending world and level set by SetParameters, copied into the current ones by Show (no
	/// progress animation) or by the "EndLevel" animation event.
	/// </summary>
	private	int m_NextWorld = 0;
	private	int m_NextLevel = 0;
	private	bool m_IsInMenuScene = false;
	/// <summary>
	/// Set by SetParameters; while true, Show plays the end-level sequence, and it is cleared once
	/// the marker snaps or starts moving afterwards.
	/// </summary>
	private	bool m_ProgressAnim = false;
	private	bool m_LaunchLevel = false;
	/// <summary>
	/// While true, MoveToLevel ignores clicks; it is set when a newly unlocked level is being
	/// revealed and cleared when the marker reaches its target or the screen is shown.
	/// </summary>
	private	bool m_AutoMovement = false;
	/// <summary>
	/// Horizontal marker speed in world units per second, used by Update.
	/// </summary>
	public float m_GarySpeed = 300.0f;

	private	Transform m_ContGary = null;
	private Transform m_ContToy = null;
	private Transform m_ContSecret = null;
	private Transform m_ContTxt = null;
	private GameObject m_ToyOn = null;
	private GameObject m_ToyOff = null;
	private GameObject m_SecretOn = null;
	private GameObject m_SecretOff = null;
	private	GameObject m_ContEndLevel = null;
	private	GameObject m_Arrows = null;
	private	GameObject m_Bar3 = null;
	private	GameObject m_Bar4 = null;
	private	tk2dTextMesh m_ContWorldTxt = null;
	private tk2dTextMesh m_ContWorldTxtShadow = null;
	private	tk2dTextMesh m_WorldPercentage = null;
	private	tk2dAnimatedSprite m_GaryEndLevel = null;
	private	Animation m_FinishLevelAnim = null;
	private Animation m_BGColorAnim = null;
	private	Animation m_ContLvlAnim = null;
	/// <summary>
	/// Vector3.zero means the marker is idle; any other value makes Update slide the marker along x
	/// toward it.
	/// </summary>
	private	Vector3 m_TargetPosition = Vector3.zero;
	private	Transform[] m_Levels = new Transform[5];
	/// <summary>
	/// Wrap limit for keyboard level navigation; every branch that assigns it sets it to 5.
	/// </summary>
	private	int m_LevelCount = 5;
	private	GUISpecialButton[] m_SpecialButtons;

#endregion

	// Functions
#region Functions

	public override void Awake ()
	{
		// LEVELS CONTAINERS
		for(int i = 0 ; i < 5 ; i++)
			m_Levels[i] = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Levels/Cont_Level"+(i+1));
		// CONT GARY
		m_ContGary = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Levels/Cont_Gary");
		// TOY CONTAINER
		m_ContToy = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Toy");
		// FindChild returns null for a missing path, so reading .gameObject here throws if the
		// hierarchy is renamed.
		m_ToyOn = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Toy/Toy_On").gameObject;
		m_ToyOff = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Toy/Toy_Off").gameObject;
		// SECRET CONTAINER
		m_ContSecret = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Secret");
		// TXT
		m_ContTxt = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Txt");
		m_SecretOn = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Secret/Secret_On").gameObject;
		m_SecretOff = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Infos/Cont_Secret/Secret_Off").gameObject;
		// END LEVEL CONTAINER
		m_ContEndLevel = transform.FindChild("Cont_Interface/Cont_EndLevel").gameObject;
		// ARROWS
		m_Arrows = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Arrows").gameObject;
		// BARS
		m_Bar3 = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Levels/Cont_Bars/Sprite3").gameObject;
		m_Bar4 = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Levels/Cont_Bars/Sprite4").gameObject;
		// WORLD TXT
		m_ContWorldTxt = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Txt/Txt_World").GetComponent<tk2dTextMesh>();
		m_ContWorldTxtShadow = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Txt/Txt_World_Shadow").GetComponent<tk2dTextMesh>();
		// WORLD PERCENTAGE
        m_WorldPercentage = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Txt/Total").GetComponent<tk2dTextMesh>();
		// FINISH LEVEL ANIM
		m_FinishLevelAnim = transform.FindChild("Cont_Interface").GetComponent<Animation>();
		m_BGColorAnim = transform.FindChild("Cont_BG/BG_Color").GetComponent<Animation>();
		m_ContLvlAnim = transform.FindChild("Cont_Interface/Cont_SelectLevel/Cont_Levels").GetComponent<Animation>();
		m_GaryEndLevel = transform.FindChild("Cont_Interface/Cont_EndLevel/Gary").GetComponent<tk2dAnimatedSprite>();
		// GET SPECIAL BUTTONS
		m_SpecialButtons = GetComponentsInChildren<GUISpecialButton>();
		// DEFAULT VALUES
		m_LevelCount = 5;

		// CALL SCREEN SUPER CLASS
		base.Awake();
	}

	public void Start()
	{

	}

	public override void Reset()
	{
		base.Reset();
		
		// Trial mode hides the world arrows; otherwise the arrows, the fourth and fifth level
		// slots and bars 3 and 4 are switched on.
		if(TrialInfo.Trial && TrialInfo.Trial.IsTrial())
		{
			m_Arrows.SetActive(false);
			m_LevelCount = 5;
		}
		else
		{
			m_Arrows.SetActive(true);
			m_Levels[3].gameObject.SetActive(true);
			m_Levels[4].gameObject.SetActive(true);
			m_Bar3.SetActive(true);
			m_Bar4.SetActive(true);
			m_LevelCount = 5;
		}

		// Makes the fade screen's "OnFadeOutStart" notification reach this screen, which is how
		// every exit path continues.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
	}
	
	public override void Update()
	{
		// MOVE GARY TOWARD TARGET ONCE IT'S SET
		if(m_TargetPosition != Vector3.zero)
		{
			// Only x changes, at constant speed: with m_GarySpeed 300 and deltaTime 0.02 each
			// frame moves 6 units, so going from x 100 to 190 takes 15 frames.
			float xpos = m_ContGary.position.x;
			float sign = Mathf.Sign(m_TargetPosition.x - xpos);
			
			xpos += (sign * Time.deltaTime * m_GarySpeed);
			
			// CLAMP
			if((sign < 0 && xpos < m_TargetPosition.x) || (sign > 0 && xpos > m_TargetPosition.x))
			{
				xpos = m_TargetPosition.x;
				m_TargetPosition = Vector3.zero;
				m_AutoMovement = false;
			}
			
			Vector3 pos = m_ContGary.position;
			pos.x = xpos;
			m_ContGary.position = pos;

			// Runs on the first frame the marker moves while the progress flag is still set,
			// giving the buttons back as the reveal movement starts.
			if(m_ProgressAnim)
			{
				for(int i = 0 ; i < m_SpecialButtons.Length ; i++)
				{
					m_SpecialButtons[i].Activate();
				}
				m_ProgressAnim = false;
			}
		}
	}
	
	public override void Show()
	{
		base.Show();
		
		if(TrialInfo.Trial.IsTrial())
		{
			m_Arrows.SetActive(false);
			m_LevelCount = 5;
		}
		else
		{
			m_Arrows.SetActive(true);
			m_Levels[3].gameObject.SetActive(true);
			m_Levels[4].gameObject.SetActive(true);
			m_Bar3.SetActive(true);
			m_Bar4.SetActive(true);
			m_LevelCount = 5;
		}
		// Drops any target left from a previous visit so the marker does not slide on its own.
		m_TargetPosition = Vector3.zero;
		m_AutoMovement = false;
		
		// IF WE NEED TO DISPLAY PROGRESSION ANIMATION
		if(m_ProgressAnim)
		{
			// Current world and level keep their old values here; the "EndLevel" event later moves
			// them to the pending ones.
			m_ContEndLevel.SetActive(true);
			m_FinishLevelAnim.Play();
			m_GaryEndLevel.Play();
			
			for(int i = 0 ; i < m_SpecialButtons.Length ; i++)
			{
				m_SpecialButtons[i].DeActivate();
			}

			SoundHelper.PlayJingle(this, SoundType.FXSoundType.FX_GUI_CONGRATULATIONS);
		}
		// NO PROGRESSION ANIMATION, JUST DISPLAY THE RIGHT LEVEL / WORLD TO GARY
		else
		{
			// Without a progress animation the pending level is applied at once.
			m_ContEndLevel.SetActive(false);
			SetGaryOnLevel(m_NextLevel);
			m_CurrentWorld = m_NextWorld;
			m_CurrentLevel = m_NextLevel;
			
			for(int i = 0 ; i < m_SpecialButtons.Length ; i++)
			{
				m_SpecialButtons[i].Activate();
			}
		}
		
		// DISPLAY CURRENT WORLD & ITS INFORMATIONS
		DisplayWorld(m_CurrentWorld);
		ComputeLevelLocking();
		UpdateInfos();
	}
	
	public override void Hide()
	{
		base.Hide();
	}
	
	
	public override void OnInteractiveItem(string item)
	{
		// QUIT IF NOT ACTIVE
		if(!m_IsActive)
			return;
		
		// Slot names map to zero-based level indices.
		switch(item)
		{
		case "Cont_Level1":
			MoveToLevel(0);
			break;
		case "Cont_Level2":
			MoveToLevel(1);
			break;
		case "Cont_Level3":
			MoveToLevel(2);
			break;
		case "Cont_Level4":
			MoveToLevel(3);
			break;
		case "Cont_Level5":
			MoveToLevel(4);
			break;
		}
	}
	
	public override void OnButton(string item)
	{
		// QUIT IF NOT ACTIVE
		if(!m_IsActive)
			return;

		// One table per call; each case adds only the keys its notification needs.
		Hashtable table = new Hashtable();

		switch(item)
		{
		// PLAY BUTTON
		case "Cont_GO":
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO);
			// m_LaunchLevel tells OnFadeOutStart to load the level scene; m_IsActive false blocks
			// input while fading.
			m_LaunchLevel = true;
			m_IsActive = false;
        	m_Fading = true;
        	table.Add("screenID", GUIManager.GUIType.FadeGUI);
        	NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", table);
			break;
		// BACK BUTTON
		case "Cont_Back":
		case "Cont_BackPc":
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE);
			
			// SPECIAL CASE WHERE WE ARE IN THE MENU SCENE
			if(m_IsInMenuScene)
			{
				m_LaunchLevel = false;
				m_IsActive = false;
                m_Fading = true;
                table.Add("screenID", GUIManager.GUIType.FadeGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", table);
			}
			// NORMAL CASE WHERE WE ASK CONFIRMATION TO GO BACK TO MAIN MENU
			else
			{
				// The popup receives this object and the names of the callback methods below;
				// input stays off until one of them runs.
				table.Add("caller", this.gameObject);
				table.Add("bodyText", m_TextManager.GetMenusText("BackToMainMenu"));
				table.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
				table.Add("choice2Text", m_TextManager.GetMenusText("No"));
				table.Add("choice1CB", "OnGoBackToMainMenu");
				table.Add("choice2CB", "OnStayInThisMenu");
				table.Add("backCB", "OnStayInThisMenu");
				
				NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", table);
				m_IsActive = false;
			}
			break;
		// LEFT ARROW
		case "ArrowL":
			ChangeWorld(-1);
			break;
		// RIGHT ARROW
		case "ArrowR":
			ChangeWorld(1);
			break;
		}
	}
	
	/// <summary>
	/// Returns true for world changes and Cancel, false for Validate and level stepping.
	/// </summary>
	public override bool OnInputKey()
	{
		// QUIT IF NOT ACTIVE
		if(!m_IsActive)
			return false;

		if(MPInputManager.IsStarting("WorldLeft"))
		{
			OnButton("ArrowL");
			return true;
		}

		if(MPInputManager.IsStarting("WorldRight"))
		{
			OnButton("ArrowR");
			return true;
		}

		if(MPInputManager.IsStarting("Validate"))
		{
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO);

			Hashtable table = new Hashtable();
			m_LaunchLevel = true;
			m_IsActive = false;
			m_Fading = true;
			table.Add("screenID", GUIManager.GUIType.FadeGUI);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", table);
			return false;
		}

		if(MPInputManager.IsStarting("Cancel"))
		{
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE);

			Hashtable table = new Hashtable();
			// SPECIAL CASE WHERE WE ARE IN THE MENU SCENE
			if(m_IsInMenuScene)
			{
				m_LaunchLevel = false;
				m_IsActive = false;
				m_Fading = true;
				table.Add("screenID", GUIManager.GUIType.FadeGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", table);
			}
			// NORMAL CASE WHERE WE ASK CONFIRMATION TO GO BACK TO MAIN MENU
			else
			{
				table.Add("caller", this.gameObject);
				table.Add("bodyText", m_TextManager.GetMenusText("BackToMainMenu"));
				table.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
				table.Add("choice2Text", m_TextManager.GetMenusText("No"));
				table.Add("choice1CB", "OnGoBackToMainMenu");
				table.Add("choice2CB", "OnStayInThisMenu");
				table.Add("backCB", "OnStayInThisMenu");

				NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", table);
				m_IsActive = false;
			}
			return true;
		}

		// MOVE FORWARD
		if(MPInputManager.IsStarting("Right"))
		{
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE);
			
			// Stepping right wraps to level 0 at the end or when the next level is locked: from
			// level 2 with level 3 locked, the target is 0.
			int target = m_CurrentLevel + 1;
			if(target == m_LevelCount)
				target = 0;
			else if(!StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, target))
				target = 0;
			
			m_CurrentLevel = target;
			MoveGaryTowardLevel(m_CurrentLevel);
		}
		// MOVE BACKWARD
		if(MPInputManager.IsStarting("Left"))
		{
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE);
			
			// Stepping left from level 0 wraps to the highest unlocked level: with levels 0 to 2
			// unlocked it tries 4, then 3, and stops at 2.
			int target = m_CurrentLevel - 1;
			if(target < 0)
			{
				target = m_LevelCount - 1;
				while(!StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, target))
					target--;
			}
			
			// The current level changes at once, before the marker arrives, so Validate during the
			// slide launches the new level.
			m_CurrentLevel = target;
			MoveGaryTowardLevel(m_CurrentLevel);
		}
		return false;
	}

	public override void OnAnimationEvent(string eventName)
	{
		switch(eventName)
		{
		// END LEVEL ANIMATION
		case "EndLevel":
			// SPECIAL CASE WHERE WE FINISHED AN OLD LEVEL
			if(m_NextWorld == m_CurrentWorld && m_NextLevel != m_CurrentLevel)
			{
				SetGaryOnLevel(m_CurrentLevel);
				m_AutoMovement = true;
				UnlockLevel(m_NextLevel);
			}
			// FINISHED A NEW LEVEL
			else
			{
				// A different world, or the same level, just snaps the marker to the pending
				// level.
				SetGaryOnLevel(m_NextLevel);
				if(m_ProgressAnim)
				{
					for(int i = 0 ; i < m_SpecialButtons.Length ; i++)
					{
						m_SpecialButtons[i].Activate();
					}
					m_ProgressAnim = false;
				}
			}
			
			m_ContEndLevel.SetActive(false);
			// Committed before "LevelUnlocked" fires, so that event moves the marker to the newly
			// reached level.
			m_CurrentWorld = m_NextWorld;
			m_CurrentLevel = m_NextLevel;
			DisplayWorld(m_CurrentWorld);
			ComputeLevelLocking();
			UpdateInfos();
			break;
		case "LevelUnlocked":
			MoveGaryTowardLevel(m_CurrentLevel);
			break;
		}
	}
	
	public void SetParameters(int world, int level, bool isInMenuScene, bool progressAnim)
	{
		m_NextWorld = world;
		m_NextLevel = level;
		m_IsInMenuScene = isInMenuScene;
		m_ProgressAnim = progressAnim;

		// In trial mode, a level past the trial's world (all of world 0 finished gives world 1,
		// level 0) is turned into world 0's last level.
		if(TrialInfo.Trial.IsTrial() && m_NextWorld > 0)
		{
			m_NextWorld = 0;
			m_NextLevel = m_LevelCount - 1;
		}
	}

	// MOVE GARY DIRECTLY TO THE ASKED POSITION
	private void SetGaryOnLevel(int level)
	{
		// The marker sits 70 units below the slot and keeps its own depth; MoveGaryTowardLevel
		// uses the same offset so both agree.
		Vector3 pos = m_Levels[level].position;
		pos.z = m_ContGary.position.z;
		pos.y -= 70.0f;
		m_ContGary.position = pos;
	}
	
	// CAPTURE LEVEL POSITION AND SET TARGET FOR GARY
	private void MoveGaryTowardLevel(int level)
	{
		// SET TARGET POSITION
		m_TargetPosition = m_Levels[level].position;
		// Callers set m_CurrentLevel themselves; this method changes only the target.
		m_TargetPosition.z = m_ContGary.position.z;
		m_TargetPosition.y -= 70.0f;
		
		UpdateInfos();
	}
	
	// SET TEXT WITH CURRENT WORLD INFORMATIONS
	private void DisplayWorld(int world)
	{
		// Worlds are shown one-based, so world index 0 reads as "World 1".
		SetWorldText(m_TextManager.GetMenusText("World") + " " + (world+1));
		SetPercentage();
		m_BGColorAnim.Play();
	    // Play, set time, Sample, Stop freezes the background on one color per world: world 2
	    // samples at 0.4 seconds.
	    foreach(AnimationState state in m_BGColorAnim)
			state.time = 0.2f * world;
	    m_BGColorAnim.Sample();
		m_BGColorAnim.Stop();

		PS4ControllerColor.SetWorldColor(world);
	}
	
	// DISPLAY LEVELS THAT ARE CURRENTLY LOCKED
	private void ComputeLevelLocking()
	{
		// DISPLAY LOCKED / UNLOCKED LEVELS OF THE CURRENT WORLD
        for(int i = 0 ; i < 5 ; i++)
        {
			// Renderers are re-enabled each time; which base is visible is then chosen by
			// SetActive from the profile.
			GameObject baseOff = m_Levels[i].Find("Base_Off").gameObject;
			GameObject baseOn = m_Levels[i].Find("Base_On").gameObject;

			baseOff.GetComponent<Renderer>().enabled = true;
			baseOn.GetComponent<Renderer>().enabled = true;

            // DISPLAY UNLOCKED LEVEL
            if(StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, i))
            {
				baseOff.SetActive(false);
				baseOn.SetActive(true);
            }
            // DISPLAY LOCKED LEVELS
            else
            {
				baseOff.SetActive(true);
				baseOn.SetActive(false);
            }
        }
	}

	// INFO TOY & SECRET OF THE CURRENT LEVEL
	private void UpdateInfos()
	{
		// The fifth slot (index 4) hides the toy, secret and text panels.
		if(m_CurrentLevel == 4)
		{
			m_ContToy.gameObject.SetActive(false);
			m_ContSecret.gameObject.SetActive(false);
			m_ContTxt.gameObject.SetActive(false);
		}
		else
		{
			m_ContToy.gameObject.SetActive(true);
			m_ContSecret.gameObject.SetActive(true);
			m_ContTxt.gameObject.SetActive(true);
		}

		// Profile queries are one-based: world index 0, level index 2 asks for (1, 3).
		if(StaticSave.GetCurrentProfile().IsToyFound(m_CurrentWorld + 1, m_CurrentLevel + 1))
		{
			m_ToyOn.SetActive(true);
			m_ToyOff.SetActive(false);
		}
		else
		{
			m_ToyOn.SetActive(false);
			m_ToyOff.SetActive(true);
		}

		if(StaticSave.GetCurrentProfile().IsBankOpened(m_CurrentWorld + 1, m_CurrentLevel + 1))
		{
			m_SecretOn.SetActive(true);
			m_SecretOff.SetActive(false);
		}
		else
		{
			m_SecretOn.SetActive(false);
			m_SecretOff.SetActive(true);
		}
	}
	
	// CHANGE CURRENT WORLD
	private void ChangeWorld(int worldChange)
	{
		// APPLY CHANGE
		int target = m_CurrentWorld + worldChange;
		// Worlds wrap both ways: going left from 0 reaches WORLD_COUNT - 1, and going right past
		// the last returns to 0.
		if(target < 0)
			target = (int)Profile.WORLD_COUNT - 1;
		else if(target == (int)Profile.WORLD_COUNT)
			target = 0;
		
		// IF WORLD IS NOT UNLOCKED, DISPLAY ERROR AND EXIT (IN TRIAL MODE ONLY THE FIRST WORLD IS)
		if(!StaticSave.GetCurrentProfile().IsLevelUnlocked(target, 0) || (TrialInfo.Trial.IsTrial() && target != 0))
		{
			// A world counts as locked when its first level is locked, and in trial mode any world
			// but 0 is refused.
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR);
			return;
		}
		
		// ELSE CHANGE WORLD AND DISPLAY CORRECT INFORMATIONS
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ARROW);
		
		// Changing world always starts at level 0, snaps the marker there and cancels any slide.
		m_CurrentWorld = target;
		m_CurrentLevel = 0;
		
		SetGaryOnLevel(0);
		DisplayWorld(m_CurrentWorld);
		ComputeLevelLocking();
		UpdateInfos();
		
		m_ContLvlAnim.Play();
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHANGE_WORLD);
		m_TargetPosition = Vector3.zero;
	}

	// SET WORLD TXT WITH THE ASKED TEXT
    private void SetWorldText(string text)
    {
        // The shadow text gets the same string; Commit makes tk2d rebuild each mesh.
        m_ContWorldTxt.text = text;
        m_ContWorldTxt.Commit();
		m_ContWorldTxtShadow.text = text;
		m_ContWorldTxtShadow.Commit();
    }

	private void SetPercentage()
	{
		int percentage = StaticSave.GetCurrentProfile().GetWorldPercentage(m_CurrentWorld);
        // "00" pads to two digits: 7 becomes "07%" and 100 stays "100%".
        m_WorldPercentage.text = percentage.ToString("00") + "%";
        m_WorldPercentage.Commit();
	}

	private void MoveToLevel(int level)
	{
		// Clicks are ignored while auto movement runs or on the current level, and a locked level
		// plays the error sound even during auto movement.
		if(!m_AutoMovement && m_CurrentLevel != level && StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, level))
		{
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE);
			// MoveGaryTowardLevel refreshes the panels before m_CurrentLevel changes, so
			// UpdateInfos runs again afterwards for the new level.
			MoveGaryTowardLevel(level);
			m_CurrentLevel = level;
			UpdateInfos();
		}
		else if(!StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, level))
		{
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR);
		}
	}

	// UNLOCK & ANIM TARGET LEVEL
	private void UnlockLevel(int level)
	{
		// Only Base_On is switched on here; the slot's own animation then plays over it.
		GameObject baseOn = m_Levels[level].Find("Base_On").gameObject;
		baseOn.SetActive(true);
		m_Levels[level].GetComponent<Animation>().Play();
		SoundHelper.PlayFXSoundByPassJingle(this, SoundType.FXSoundType.FX_GUI_LEVEL_UNLOCKED);
	}

	// GO BACK TO MAIN MENU GUI CALLBACKS
	private void OnGoBackToMainMenu()
	{
		// Stays inactive, as on the Back fade paths, so no input is accepted while the fade runs.
		m_IsActive = false;
		m_Fading = true;
		m_LaunchLevel = false;

		Hashtable table = new Hashtable();
		table.Add("state", MenuScheduler.MenuState.MainMenu);
		// The same table is reused, so the second notification carries both "state" and
		// "screenID".
		NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", table);

		table.Add("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", table);
	}

	private void OnStayInThisMenu()
	{
		// Gives input back after the popup closes with "No" or back.
		m_IsActive = true;
	}

	private void OnFadeOutStart()
	{
		// m_Fading restricts this to fades this screen started, and clearing it makes the action
		// run once.
		if(m_Fading)
		{
			m_Fading = false;
			Hide();
			Hashtable table = new Hashtable();
			
			// LOAD NEW LEVEL
			if(m_LaunchLevel)
			{
				// Indices become one-based in the scene name: world 0, level 2 loads
				// "ExWorld1_Lvl3".
				table.Add("scene", "ExWorld"+(m_CurrentWorld+1)+"_Lvl"+(m_CurrentLevel+1));
				NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", table);
			}
			// GO TO PREVIOUS MENU SCENE
			else if(m_IsInMenuScene)
			{
				table.Add("screenID", GUIManager.GUIType.MainMenuGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", table);
			}
			// BACK TO MAIN MENU
			else
			{
				table.Add("scene", "Menus");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", table);
			}
		}
	}

#endregion
}
