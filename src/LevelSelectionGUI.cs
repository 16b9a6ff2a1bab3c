/*
 * Drives a level-selection screen laid out as a building of 30 stacked stages: five levels plus
 * one world block for each of five worlds. Awake caches child transforms. Show arms a first-frame
 * setup in Update that applies the world and level given by SetParameters, after which input
 * arrives through OnInteractiveItem and OnInputKey. Selecting a level lifts its stage and
 * everything above it, and FlattenStages must undo that lift with the same m_CurrentWorld and
 * m_CurrentLevel before either of them changes. A world change scrolls the building and the
 * parallax backgrounds over several frames, and a later OnFadeOutStart either loads the level
 * scene or returns to the main menu.
 */
using System.Collections;

using UnityEngine;

#pragma warning disable 618

[AddComponentMenu("Scripts/GUI/LevelSelectionGUI")]
public class LevelSelectionGUI : GUIScreen
{
    #region Members
    /// <summary>
    /// Parent of every stage; Update and GoToCurrentWorld move it vertically so the current world's
    /// first stage ends at m_BaseHeight.
    /// </summary>
    private Transform m_Building;
    private Transform m_BackgroundCity;
    private Transform m_BackgroundSky;
    private Transform m_Cursor;
    /// <summary>
    /// Plays Nav_Stand on each selection, and Nav_Stand2 after the EndHandStand event.
    /// </summary>
    private Animation m_CursorAnim;
    /// <summary>
    /// On/off indicator pairs; after UpdateCursorState exactly one object of each pair is active.
    /// </summary>
    private GameObject m_ToyOn;
    private GameObject m_ToyOff;
    private GameObject m_SecretOn;
    private GameObject m_SecretOff;
    /// <summary>
    /// Hidden together with the cursor while the building scrolls.
    /// </summary>
    private GameObject m_Arrows;
    private float m_StageSize;        //Size of a stage (in meter) in the Hierarchy
    private float m_BaseHeight;       //The hierarchy height of the current world's first stage

    /// <summary>
    /// Scroll speed of the building in world units per second, scaled by Time.smoothDeltaTime.
    /// </summary>
    public float m_Speed = 1000f;
    /// <summary>
    /// Fractions of the building's movement given to the backgrounds; 0.8 moves the sky 80 units
    /// for every 100 units the building moves.
    /// </summary>
    public float m_ParallaxCity = 0.9f;
    public float m_ParallaxSky = 0.8f;

    /// <summary>
    /// Six anchors per world (Stair_01 to Stair_05, then the World block), ordered by
    /// OffsetFromWorld: indices 0-5 hold world index 2, 6-11 world 0, 12-17 world 1, 18-23 world 3
    /// and 24-29 world 4. The lift and flatten loops shift every higher index, so this is the order
    /// in which stages get pushed.
    /// </summary>
    private Transform[] m_Stages = new Transform[30];
    /// <summary>
    /// One clickable collider per level, re-parented to the current world's stages by
    /// SetCollidersForCurrentWorld.
    /// </summary>
    private Transform[] m_LevelColliders = new Transform[5];
    private Transform[] m_CursorSlots = new Transform[5];

    /// <summary>
    /// Zero-based world (0-4) and level (0-4); StageFromLevel depends on both.
    /// </summary>
    private int m_CurrentWorld;
    private int m_CurrentLevel;

    /// <summary>
    /// Signed height the building must travel for a world change, and how much of it has been
    /// applied so far; ChangeWorld resets both.
    /// </summary>
    private float m_TotalHeightChange;
    private float m_CurrentHeightChange;

    /// <summary>
    /// True while the building scrolls; it blocks collider clicks and key input.
    /// </summary>
    private bool m_MoveBuilding;
    /// <summary>
    /// Show sets m_FirstFrame so the next Update runs setup; m_FirstDisplay stays true until that
    /// setup has run once, since no stage is lifted before then.
    /// </summary>
    private bool m_FirstFrame;
    private bool m_IsInMenuScene;
    /// <summary>
    /// Requested world and level from SetParameters, copied into the current ones on the first
    /// frame after Show.
    /// </summary>
    private int m_NextLevel;
    private int m_NextWorld;
    /// <summary>
    /// Chooses the OnFadeOutStart branch: load the level scene when true, show the main menu when
    /// false.
    /// </summary>
    private bool m_LaunchLevel;
    private bool m_FirstDisplay = true;
    #endregion

    #region GUIScreen implementation

    /// <summary>
    /// Caches every child by path and sets m_StageSize, the unit for all stage lifts, to a quarter
    /// of the vertical renderer bounds of world 0's Stair_01. Unity runs Awake before Start, which
    /// reads the same slot.
    /// </summary>
    public override void Awake()
    {
        m_Building = transform.FindChild("Cont_Building");

        // World containers
        for (int c = 0; c < 5; ++c)
        {
            // World Anchors
            int offsetInArray = OffsetFromWorld(c);

            // Stage Anchors
            m_Stages[c * 6 + offsetInArray] = transform.FindChild("Cont_Building/World_" + (c + 1) + "/Stair_01");
            // For c = 2 the offset is -12, so that world's Stair_01 lands in slot 0, this Stair_02
            // in slot 1, and its World block in slot 5.
            m_Stages[c * 6 + 1 + offsetInArray] = transform.FindChild("Cont_Building/World_" + (c + 1) + "/Stair_02");
            m_Stages[c * 6 + 2 + offsetInArray] = transform.FindChild("Cont_Building/World_" + (c + 1) + "/Stair_03");
            m_Stages[c * 6 + 3 + offsetInArray] = transform.FindChild("Cont_Building/World_" + (c + 1) + "/Stair_04");
            m_Stages[c * 6 + 4 + offsetInArray] = transform.FindChild("Cont_Building/World_" + (c + 1) + "/Stair_05");
            // No level maps to slot five of a world, because levels run 0-4, but the lift and
            // flatten loops still shift it.
            m_Stages[c * 6 + 5 + offsetInArray] = transform.FindChild("Cont_Building/World_" + (c + 1) + "/World");

            // Level Name
            m_LevelColliders[c] = transform.FindChild("Cont_Colliders/Collider" + (c + 1));

            // Cursor Slot
            m_CursorSlots[c] = transform.FindChild("Cont_Levels/0" + (c + 1));
        }

        m_BackgroundCity = transform.FindChild("Cont_BG/Cont_BG_City");
        m_BackgroundSky = transform.FindChild("Cont_BG/Cont_Sky");
        m_Cursor = transform.FindChild("Cont_Nav");
        m_CursorAnim = transform.FindChild("Cont_Nav/Cont_Nav").GetComponent<Animation>();
        m_Arrows = transform.FindChild("Cont_Arrows").gameObject;
        m_ToyOn = transform.FindChild("Cont_Nav/Cont_Nav/main/panneau/Cont_Toy/Toy_On").gameObject;
        m_ToyOff = transform.FindChild("Cont_Nav/Cont_Nav/main/panneau/Cont_Toy/Toy_Off").gameObject;
        m_SecretOn = transform.FindChild("Cont_Nav/Cont_Nav/main/panneau/Cont_Secret/Toy_On").gameObject;
        m_SecretOff = transform.FindChild("Cont_Nav/Cont_Nav/main/panneau/Cont_Secret/Toy_Off").gameObject;

        // Stages Size
        m_StageSize = m_Stages[6].GetComponent<Renderer>().bounds.size.y / 4;

        base.Awake();
    }

    public void Start()
    {
        // Records world 0's Stair_01 height before any movement; every world change then aims that
        // world's first stage at this height.
        m_BaseHeight = m_Stages[6].position.y;
    }

    public override void Reset()
    {
        base.Reset();
        // Subscribes this screen to the OnFadeOutStart notification, handled in the receptors
        // below, once base.Reset has run.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
    }

    public override void Update()
    {
        // On the first frame after being shown, put the building back in a
        // known state and move it to the requested world and level.
        if (m_FirstFrame)
        {
            // Reset the building 
            if (false == m_FirstDisplay)
            {
                // Undoes the lift left from the previous visit using the old world and level, so
                // it must run before they are overwritten.
                FlattenStages();    
            }

            m_CurrentLevel = m_NextLevel;
            m_CurrentWorld = m_NextWorld;
            // Jumps the building at once, unlike ChangeWorld's animated scroll; the colliders then
            // follow the new world's stages.
            GoToCurrentWorld();
            SetCollidersForCurrentWorld();

            // Place the cursor on the current level
            SelectLevel(m_CurrentLevel);

            m_FirstFrame = false;
            m_FirstDisplay = false;
        }
        else if (m_MoveBuilding)
        {
            Vector3 newPos = m_Building.position;
            // Mathf.Sign returns 1 for zero, so a zero total still gives a positive step, which
            // the overshoot trim below reduces to nothing in the same frame.
            float delta = m_Speed * Time.smoothDeltaTime * Mathf.Sign(m_TotalHeightChange);
            m_CurrentHeightChange += delta;

            float absHeightChange = Mathf.Abs(m_CurrentHeightChange);
            float absTotalHeight = Mathf.Abs(m_TotalHeightChange);

            if (absHeightChange >= absTotalHeight)
            {
                // Trims the last step so the travel equals the total exactly: with total -300,
                // current -294 and a -16 step, current becomes -310, overshoot -10 and delta -6.
                float overshoot = m_CurrentHeightChange - m_TotalHeightChange;
                delta -= overshoot;
                m_MoveBuilding = false;
                // Brings back the cursor and arrows; selecting level 0 next lifts the new world's
                // stages.
                EnableInteractions(true);

                // Show the first level info
                SelectLevel(0);
            }

            // The trimmed final step is still applied after the move ends, so the building lands
            // exactly on target.
            newPos.y += delta;
            m_Building.position = newPos;

            // Move the background
            newPos = m_BackgroundCity.position;
            newPos.y += delta * m_ParallaxCity;
            m_BackgroundCity.position = newPos;

            newPos = m_BackgroundSky.position;
            newPos.y += delta * m_ParallaxSky;
            m_BackgroundSky.position = newPos;
        }
    }

    public override void Show()
    {
        base.Show();
        // Defers positioning to the next Update, where the world and level from SetParameters are
        // applied.
        m_FirstFrame = true;
        GreyLockedStages();
    }

    public override void Hide()
    {
        base.Hide();
    }

    public override void OnInteractiveItem(string item)
    {
        Hashtable ht = new Hashtable();

        switch (item)
        {
            case "Cont_Bt_Go":
                // Go turns off input and requests the fade screen; the level loads only when
                // OnFadeOutStart later finds m_Fading set.
                m_LaunchLevel = true;
                m_IsActive = false;
                m_Fading = true;
                ht.Add("screenID", GUIManager.GUIType.FadeGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", ht);
                break;

            case "Cont_Bt_Back":
                // From the menu scene, Back fades straight to the main menu; elsewhere it asks for
                // confirmation first.
                if (m_IsInMenuScene)
                {
                    m_LaunchLevel = false;
                    m_IsActive = false;
                    m_Fading = true;

                    ht.Add("screenID", GUIManager.GUIType.FadeGUI);
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", ht);
                }
                else
                {
                    // The callback names match the private receptors below, and Back on the popup
                    // counts as No. Input stays off here, and only OnStayInThisMenu turns it back
                    // on.
                    ht.Add("caller", gameObject);
                    ht.Add("bodyText", m_TextManager.GetMenusText("BackToMainMenu"));
                    ht.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
                    ht.Add("choice2Text", m_TextManager.GetMenusText("No"));
                    ht.Add("choice1CB", "OnGoBackToMainMenu");
                    ht.Add("choice2CB", "OnStayInThisMenu");
                    ht.Add("backCB", "OnStayInThisMenu");
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", ht);
                    m_IsActive = false;
                }
                break;

            case "ArrowL":
                // Arrows wrap around the five worlds; ChangeWorld ignores a locked target.
                ChangeWorld(-1);
                break;

            case "ArrowR":
                ChangeWorld(1);
                break;

            // Don't allow selection of locked levels
            case "Collider1":
                // ColliderN selects level N-1. A click is ignored during a scroll, on the level
                // already selected, or on a locked level, and flattening comes before the new
                // selection so the old lift is undone.
                if (!m_MoveBuilding && m_CurrentLevel != 0 && StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, 0))
                {
                    FlattenStages();
                    SelectLevel(0);
                }
                break;

            case "Collider2":
                if (!m_MoveBuilding && m_CurrentLevel != 1 && StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, 1))
                {
                    FlattenStages();
                    SelectLevel(1);
                }
                break;

            case "Collider3":
                if (!m_MoveBuilding && m_CurrentLevel != 2 && StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, 2))
				{
                    FlattenStages();
                    SelectLevel(2);
                }
                break;

            case "Collider4":
                if (!m_MoveBuilding && m_CurrentLevel != 3 && StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, 3))
                {
                    FlattenStages();
                    SelectLevel(3);
                }
                break;

            case "Collider5":
                if (!m_MoveBuilding && m_CurrentLevel != 4 && StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, 4))
                {
                    FlattenStages();
                    SelectLevel(4);
                }
                break;
        }
    }

    public override bool OnInputKey()
    {
        // Returns true only for Validate and Cancel; the direction keys act but return false.
        if (!m_IsActive || m_MoveBuilding)
            return false;

        if (MPInputManager.IsStarting("Validate", 1))
        {
            OnInteractiveItem("Cont_Bt_Go");
            return true;
        }
        else if (MPInputManager.IsStarting("Cancel", 1))
        {
            OnInteractiveItem("Cont_Bt_Back");
            return true;
        }
        else if (MPInputManager.IsStarting("Left", 1))
        {          
            OnInteractiveItem("ArrowL");
            return false;
        }
        else if (MPInputManager.IsStarting("Right", 1))
        {           
            OnInteractiveItem("ArrowR");
            return false;
        }

        else if (MPInputManager.IsStarting("Up", 1))
        {
            // Example: from level 2 with level 3 locked, next becomes 0; from level 4 it wraps to
            // 0 without a lock check.
            int next = m_CurrentLevel + 1;

            if (next == 5) // wrap around
            {
                next = 0;
            }
            else if (!StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, next))
            {
                next = 0;
            }

            // FlattenStages reads the old m_CurrentLevel, so it must run before the assignment.
            FlattenStages();
            m_CurrentLevel = next;
            SelectLevel(m_CurrentLevel);
        }
        else if (MPInputManager.IsStarting("Down", 1))
        {
            // From level 0, Down wraps to the highest unlocked level, counting down from 4; other
            // levels step to the one below without a lock check.
            int next = m_CurrentLevel - 1;

            if (next < 0) // wrap around
            {
                next = 4;

                while (!StaticSave.GetCurrentProfile().IsLevelUnlocked(m_CurrentWorld, next))
                {
                    next--;
                }
            }

            FlattenStages();
            m_CurrentLevel = next;
            SelectLevel(m_CurrentLevel);
        }

        return false;
    }

    public override void OnAnimationEvent(string eventName)
    {
        switch (eventName)
        {
            // Plays when the hand stand animation is Over
            case "EndHandStand":
                // When the cursor animation raises EndHandStand, it switches to Nav_Stand2 from
                // the start.
                m_CursorAnim.Rewind();
                m_CursorAnim.Play("Nav_Stand2");
                break;
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// Stores the values only; they take effect on the first Update after Show, and isInMenuScene
    /// chooses what Back does.
    /// </summary>
    public void SetParameters(int world, int level, bool isInMenuScene)
    {
        m_NextWorld = world;
        m_NextLevel = level;
        m_IsInMenuScene = isInMenuScene;
    }

    /// <summary>
    /// Callers must flatten the previous selection first, or the lifts add up.
    /// </summary>
    private void SelectLevel(int level)
    {
        m_CurrentLevel = level;
        MoveUpStages(StageFromLevel(m_CurrentLevel));
        UpdateCursorState(m_CurrentLevel);
        m_Stages[StageFromLevel(m_CurrentLevel)].GetComponent<Animation>().Play("Bloc_Selection");
    }

    private void UpdateCursorState(int level)
    {
        // Re-parenting to the level's slot and zeroing the local position pins the cursor to that
        // slot.
        m_Cursor.parent = m_CursorSlots[level];
        m_Cursor.localPosition = Vector3.zero;

        // Save queries use one-based numbers: world index 0 with level index 2 asks about world 1,
        // level 3.
        if (StaticSave.GetCurrentProfile().IsToyFound(m_CurrentWorld + 1, level + 1))
        {
            // Yay = toy was previously found
            m_ToyOn.SetActive(true);
            m_ToyOff.SetActive(false);
        }
        else
        {
            m_ToyOn.SetActive(false);
            m_ToyOff.SetActive(true);
        }

        if (StaticSave.GetCurrentProfile().IsBankOpened(m_CurrentWorld + 1, level + 1))
        {
            // Yay = secret bank was previously found
            m_SecretOn.SetActive(true);
            m_SecretOff.SetActive(false);
        }
        else
        {
            m_SecretOn.SetActive(false);
            m_SecretOff.SetActive(true);
        }

        m_CursorAnim.Rewind();
        m_CursorAnim.Play("Nav_Stand");
    }

    private void FlattenStages()
    {
        // Exact inverse of MoveUpStages for the same world and level. In world 0 at level 2, idx
        // is 8, so stage 8 drops one m_StageSize and stages 9-29 drop two; at level 0, stage 6
        // stays and 7-29 drop one.
        int nbStageDown = 1;
        int idx = StageFromLevel(m_CurrentLevel);

        if (m_CurrentLevel != 0)
        {
            m_Stages[idx].position -= Vector3.up * m_StageSize;
            nbStageDown++;
        }

        for (int i = idx + 1; i < 30; ++i)
        {
            m_Stages[i].position -= Vector3.up * nbStageDown * m_StageSize;
        }
    }

    private void GreyLockedStages()
    {
    }

    private void MoveUpStages(int stage)
    {
        // Level 0 only opens a one-stage gap above its stage. Any other level lifts its own stage
        // one unit and everything above it two, leaving a gap on both sides of the selected block.
        int nbStageUp = 1;

        if (m_CurrentLevel != 0)
        {
            m_Stages[stage].position += Vector3.up * m_StageSize;
            nbStageUp++;
        }

        for ( int i = stage + 1; i < 30; ++i )
        {
            m_Stages[i].position += Vector3.up * nbStageUp * m_StageSize;
        }
    }

    private void ChangeWorld(int worldChange)
    {
        // Worlds wrap, so -1 becomes 4 and 5 becomes 0; the shown callers pass only -1 or 1.
        int nextworld = m_CurrentWorld + worldChange;
        if (nextworld < 0)
            nextworld = 4; 

        else if (nextworld == 5)
            nextworld = 0;

        // Do nothing if world is locked
        if (!StaticSave.GetCurrentProfile().IsLevelUnlocked(nextworld, 0))
        {
            return;
        }

        // Flattens with the old world before switching, because StageFromLevel reads
        // m_CurrentWorld.
        FlattenStages();

        // Get first stage of new world
        m_CurrentWorld = nextworld;
        int firstStageOfNewWorld = StageFromLevel(0);

        // Example: with m_BaseHeight 0 and the new first stage at 600, the total is -600, and
        // Update moves the building down by that amount.
        m_TotalHeightChange = m_BaseHeight - m_Stages[firstStageOfNewWorld].position.y;
        m_CurrentHeightChange = 0f;
        m_MoveBuilding = true;
        EnableInteractions(false);
        // Re-parented now, so the colliders ride along with the new world's stages during the
        // scroll.
        SetCollidersForCurrentWorld();
    }

    private void GoToCurrentWorld()
    {
        int firstStageOfCurrentWorld = StageFromLevel(0);
        // Same offset as ChangeWorld, applied in one step with the same parallax factors.
        float diffCurrentBase = m_BaseHeight - m_Stages[firstStageOfCurrentWorld].position.y;

        Vector3 newPos = m_Building.position;
        newPos.y += diffCurrentBase;
        m_Building.position = newPos;

        newPos = m_BackgroundCity.position;
        newPos.y += diffCurrentBase * m_ParallaxCity;
        m_BackgroundCity.position = newPos;

        newPos = m_BackgroundSky.position;
        newPos.y += diffCurrentBase * m_ParallaxSky;
        m_BackgroundSky.position = newPos;
    }

    private void EnableInteractions(bool activate)
    {
        m_Cursor.gameObject.SetActive(activate);
        m_Arrows.SetActive(activate);
    }

    private void SetCollidersForCurrentWorld()
    {
        for (int c = 0; c < 5; ++c)
        {
            // Level Name
            m_LevelColliders[c].parent = m_Stages[StageFromLevel(c)];
            // Zeroing the local position after re-parenting puts each collider on its stage's
            // origin, so it moves whenever that stage moves.
            m_LevelColliders[c].localPosition = Vector3.zero;
        }
    }

    private int OffsetFromWorld(int world)
    {
        int offsetInArray = 0;
        // Worlds 0 and 1 shift up six slots and world 2 down twelve, putting world 2 at the
        // bottom; worlds 3 and 4 keep an offset of 0.
        if (world == 0 || world == 1)
        {
            offsetInArray = 6;
        }
        else if (world == 2)
        {
            offsetInArray = -12;
        }
        return offsetInArray;
    }

    private int StageFromLevel(int level)
    {
        int offsetInArray = OffsetFromWorld(m_CurrentWorld);
        // Example: world 3, level 1 gives 3*6 + 1 + 0 = 19.
        return (m_CurrentWorld * 6 + level + offsetInArray );
    }
    #endregion

    #region Message Receptors
    private void OnGoBackToMainMenu()
    {
        // m_Fading is set so that the coming fade-out takes the main-menu branch of
        // OnFadeOutStart; the screen stays inactive so no key launches a level meanwhile.
        m_IsActive = false;
        m_Fading = true;
        m_LaunchLevel = false;

        Hashtable ht = new Hashtable();		
		ht.Add("state", MenuScheduler.MenuState.MainMenu);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", ht);
		// The same table, now holding both state and screenID, goes with OnDisplayScreen.
		ht.Add ("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", ht);
    }

    private void OnStayInThisMenu()
    {
        // Popup No or Back callback; it re-enables the input that was turned off when the popup
        // opened.
        m_IsActive = true;
    }

    private void OnFadeOutStart()
    {
        // Acts only when this screen started the fade, and clears the flag so a later fade does
        // nothing here.
        if (m_Fading)
        {
            m_Fading = false;
            Hide();

            Hashtable values = new Hashtable();
            if (m_LaunchLevel)
            {
                // Uses one-based numbers: zero-based world 1, level 2 loads ExWorld2_Lvl3.
                values.Add("scene", "ExWorld" + (m_CurrentWorld + 1) + "_Lvl" + (m_CurrentLevel + 1));
                NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", values);
            }
            else
            {
                values.Add("screenID", GUIManager.GUIType.MainMenuGUI);
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", values);
            }
        }
    }
    #endregion
}
