using UnityEngine;
using Xunit;

// The level selection (Continue from the main menu, or the end door of a level), the trial that opens only
// the first world and ends at the unlock screen, and the purchase offered there.
public class LevelSelectionTests
{
	const string LEVELS = "Cont_LevelSelection/Cont_Interface/Cont_SelectLevel/Cont_Levels/";

	// The program started over a save holding that profile, then start: the small menu.
	static Recorder StartGame(int levelsFinished)
	{
		TestGame.Boot();
		TestGame.StoreProfile(0, levelsFinished, 0, 0);
		TestGame.Boot(true);
		// The mouse off the screen: the engine keeps its last place through a restart.
		Input.mousePosition = new Vector3(-1, -1, 0);
		Recorder recorder = Recorder.Observe("OnLoadScene", "OnPlayFXSound", "OnSetMenuState", "OnFullGamePurchased", "OnFullGameCanceled");
		Object.DontDestroyOnLoad(recorder);
		Host.Wait(6);
		Host.Press(KeyCode.Return);
		Host.Wait(1);
		return recorder;
	}

	// Start, then Continue on slot 1: the level selection.
	static Recorder Continue(int levelsFinished)
	{
		Recorder recorder = StartGame(levelsFinished);
		ContinueOnSlot1();
		recorder.m_Received.Clear();
		recorder.m_Sounds.Clear();
		return recorder;
	}

	// From the main menu's small menu: Continue, then slot 1.
	static void ContinueOnSlot1()
	{
		Host.Press(KeyCode.Return);
		Host.Wait(0.5f);
		Host.Press(KeyCode.Return);
		Host.Wait(1.5f);
	}

	// The level (1 to 5) the marker stands under, 0 if it stands under none.
	static int GaryOn()
	{
		float x = GameObject.Find(LEVELS + "Cont_Gary").transform.position.x;
		for (int i = 1; i <= 5; i++)
			if (Mathf.Abs(GameObject.Find(LEVELS + "Cont_Level" + i).transform.position.x - x) < 0.01f)
				return i;
		return 0;
	}

	static bool Shown(string path)
	{
		GameObject go = GameObject.Find(path);
		return go != null && go.activeInHierarchy;
	}

	static string LastScene(Recorder recorder)
	{
		NotificationCenter.Notification last = recorder.m_Received.FindLast(n => n.name == "OnLoadScene");
		return last == null ? null : (string)last.data["scene"];
	}

	// From the selection: GO, then the level loads.
	static void Go()
	{
		Host.Click("Cont_LevelSelection/Cont_GO");
		Host.Wait(2);
	}

	// In a level: the player walks to the end door.
	static void WalkToTheEndDoor()
	{
		Host.Click("Door_End/Zone");
		Host.Wait(8);
	}

	[Fact]
	public void KeysAndClicksMoveBetweenUnlockedLevelsAndALockedOneIsRefused()
	{
		Recorder recorder = Continue(2);
		Assert.Contains("Txt_World: World 1", Host.Screen());
		Assert.Equal(3, GaryOn());
		// Two levels finished: the first three are open.
		Assert.True(Shown(LEVELS + "Cont_Level3/Base_On"));
		Assert.False(Shown(LEVELS + "Cont_Level3/Base_Off"));
		Assert.True(Shown(LEVELS + "Cont_Level4/Base_Off"));
		Assert.False(Shown(LEVELS + "Cont_Level4/Base_On"));

		Host.Click(LEVELS + "Cont_Level4");
		Host.Wait(0.5f);
		Assert.Equal(3, GaryOn());
		Assert.Equal(new[] { SoundType.FXSoundType.FX_GUI_ERROR }, recorder.m_Sounds);

		Host.Click(LEVELS + "Cont_Level1");
		Host.Wait(0.5f);
		Assert.Equal(1, GaryOn());
		Host.Press(KeyCode.RightArrow);
		Host.Wait(0.5f);
		Assert.Equal(2, GaryOn());
	}

	[Fact]
	public void GoLoadsTheChosenLevel()
	{
		Recorder recorder = Continue(2);
		Host.Press(KeyCode.LeftArrow);
		Host.Wait(0.5f);
		Go();
		Assert.Equal("ExWorld1_Lvl2", LastScene(recorder));
		Assert.Equal("ExWorld1_Lvl2", Application.loadedLevelName);
		Assert.Contains("IngameGUI", Host.Screen());
		Assert.DoesNotContain("LevelSelectionGUI", Host.Screen());
	}

	[Fact]
	public void TheWorldChangesToAnUnlockedWorldAndALockedOneIsRefused()
	{
		// The test's own call: the store says the full game is owned.
		Recorder recorder = StartGame(5);
		StoreService.FullGameOwned = true;
		ContinueOnSlot1();
		Assert.Contains("Txt_World: World 2", Host.Screen());
		Assert.True(Shown("Cont_LevelSelection/Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Arrows"));

		Host.Click("Cont_LevelSelection/Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Arrows/ArrowL");
		Host.Wait(0.5f);
		Assert.Contains("Txt_World: World 1", Host.Screen());
		Assert.Contains("Total: 38%", Host.Screen());
		Assert.Equal(1, GaryOn());

		// Left of world 1 is world 4, locked; right of world 2 is world 3, locked.
		recorder.m_Sounds.Clear();
		Host.Press(KeyCode.PageUp);
		Assert.Contains("Txt_World: World 1", Host.Screen());
		Host.Press(KeyCode.PageDown);
		Host.Press(KeyCode.PageDown);
		Assert.Contains("Txt_World: World 2", Host.Screen());
		Assert.Equal(2, recorder.m_Sounds.FindAll(s => s == SoundType.FXSoundType.FX_GUI_ERROR).Count);
	}

	[Fact]
	public void BackInTheMenuSceneShowsTheMainMenu()
	{
		Recorder recorder = Continue(0);
		Host.Press(KeyCode.Escape);
		Host.Wait(1);
		string screen = Host.Screen();
		Assert.Contains("MainMenuGUI", screen);
		Assert.DoesNotContain("LevelSelectionGUI", screen);
		Assert.DoesNotContain("PopUpGUI", screen);
		Assert.Null(LastScene(recorder));
	}

	[Fact]
	public void BackFromALevelAsksThenReloadsTheMenus()
	{
		Recorder recorder = Continue(0);
		Go();
		WalkToTheEndDoor();
		Host.Click("Cont_LevelSelection/Cont_BackPc");
		Assert.Contains("Text_Body: Back to the main menu?", Host.Screen());

		// No: the selection takes the keys again.
		Host.Click("Cont_PopUp/Bt_Choice2");
		Assert.DoesNotContain("PopUpGUI", Host.Screen());
		Host.Press(KeyCode.Escape);
		Assert.Contains("PopUpGUI", Host.Screen());
		Host.Press(KeyCode.Return);
		// Validate during the fade launches no level.
		Host.Press(KeyCode.Return);
		Host.Wait(1.5f);
		Assert.Equal("Menus", LastScene(recorder));
		Assert.Equal("Menus", Application.loadedLevelName);
		Assert.Contains("MainMenuGUI", Host.Screen());
		Assert.DoesNotContain("LevelSelectionGUI", Host.Screen());
	}

	[Fact]
	public void FinishingALevelUnlocksTheNextInTheSelectionThenHandsInputBack()
	{
		Recorder recorder = Continue(1);
		Go();
		Assert.Equal("ExWorld1_Lvl2", Application.loadedLevelName);
		Host.Click("Door_End/Zone");
		// The selection comes with the progress animation: the buttons are off and so is the input.
		for (int i = 0; i < 1000 && !Shown("Cont_LevelSelection/Cont_Interface/Cont_EndLevel"); i++)
			Host.Frames(1);
		Assert.True(MPPlayerPrefs.GetBool("P0_Level2Finished", false));
		Assert.False(MPInputManager.InputsEnabled);
		Assert.False(Shown("Cont_LevelSelection/Cont_GO/Txt_GO"));
		Assert.Equal(2, GaryOn());

		// "EndLevel": the next level unlocks; "LevelUnlocked": the marker walks to it, the input comes back.
		recorder.m_Sounds.Clear();
		Host.Wait(1.2f);
		Assert.Contains(SoundType.FXSoundType.FX_GUI_LEVEL_UNLOCKED, recorder.m_Sounds);
		Assert.False(Shown("Cont_LevelSelection/Cont_Interface/Cont_EndLevel"));
		Assert.False(MPInputManager.InputsEnabled);
		Host.Wait(1);
		Assert.Equal(3, GaryOn());
		Assert.True(MPInputManager.InputsEnabled);
		Assert.True(Shown("Cont_LevelSelection/Cont_GO/Txt_GO"));
		Go();
		Assert.Equal("ExWorld1_Lvl3", Application.loadedLevelName);
	}

	[Fact]
	public void TheTrialEndsAfterTheFirstWorldAtTheUnlockScreenWhereThePurchaseIsNotMade()
	{
		Recorder recorder = Continue(4);
		Assert.False(Shown("Cont_LevelSelection/Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Arrows"));
		Go();
		Assert.Equal("ExWorld1_Lvl5", Application.loadedLevelName);
		WalkToTheEndDoor();
		Assert.True(MPPlayerPrefs.GetBool("P0_Level5Finished", false));
		Assert.Equal("Menus", Application.loadedLevelName);
		Assert.Contains(recorder.m_Received, n => n.name == "OnSetMenuState" && (MenuScheduler.MenuState)n.data["state"] == MenuScheduler.MenuState.UnlockScreen);
		string screen = Host.Screen();
		Assert.Contains("UnlockGUI (Cont_Unlock)", screen);
		Assert.Contains("Txt_Unlock: Buy the full game", screen);
		Assert.DoesNotContain("MainMenuGUI", screen);

		Host.Click("Cont_Unlock/Bt_Unlock");
		Assert.Contains("OnFullGameCanceled", recorder.Names());
		Assert.DoesNotContain("OnFullGamePurchased", recorder.Names());
		Assert.True(TrialInfo.Trial.IsTrial());
		Assert.Contains("UnlockGUI", Host.Screen());

		Host.Press(KeyCode.Escape);
		Host.Wait(1);
		Assert.Contains("MainMenuGUI", Host.Screen());
		Assert.DoesNotContain("UnlockGUI", Host.Screen());
	}

	[Fact]
	public void ABoughtFullGameLiftsTheTrialLimits()
	{
		Recorder recorder = Continue(4);
		Go();
		WalkToTheEndDoor();
		// The test's own call: the store answers the purchase as bought.
		StoreService.AnswerBought = true;
		Host.Press(KeyCode.Return);
		Assert.Contains("OnFullGamePurchased", recorder.Names());
		Assert.False(TrialInfo.Trial.IsTrial());
		Host.Wait(1);
		Assert.Contains("MainMenuGUI", Host.Screen());
		Assert.DoesNotContain("UnlockGUI", Host.Screen());

		// Continue now opens the second world, and the world arrows are there.
		Host.Wait(2);
		Host.Press(KeyCode.Return);
		Host.Wait(1);
		ContinueOnSlot1();
		Assert.Contains("Txt_World: World 2", Host.Screen());
		Assert.True(Shown("Cont_LevelSelection/Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Arrows"));
	}

	[Fact]
	public void TheLevelCursorWrapsOnlyOverUnlockedLevels()
	{
		Continue(2);
		Assert.Equal(3, GaryOn());
		// Right of the last unlocked level is the first; left of the first is the last unlocked one.
		Host.Press(KeyCode.RightArrow);
		Host.Wait(0.5f);
		Assert.Equal(1, GaryOn());
		Host.Press(KeyCode.LeftArrow);
		Host.Wait(0.5f);
		Assert.Equal(3, GaryOn());

		// All five open: right of the fifth is the first again.
		Continue(4);
		Host.Press(KeyCode.RightArrow);
		Host.Wait(0.5f);
		Assert.Equal(1, GaryOn());
	}

	[Fact]
	public void InTheTrialAFinishedFirstWorldOpensOnItsLastLevelAndNoKeyLeavesIt()
	{
		Recorder recorder = Continue(5);
		Assert.Contains("Txt_World: World 1", Host.Screen());
		Assert.Equal(5, GaryOn());
		Assert.False(Shown("Cont_LevelSelection/Cont_Interface/Cont_SelectLevel/Cont_World/Cont_Arrows"));

		recorder.m_Sounds.Clear();
		Host.Press(KeyCode.PageDown);
		Host.Press(KeyCode.PageUp);
		Assert.Contains("Txt_World: World 1", Host.Screen());
		Assert.Equal(2, recorder.m_Sounds.FindAll(s => s == SoundType.FXSoundType.FX_GUI_ERROR).Count);
	}
}
