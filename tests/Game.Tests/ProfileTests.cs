/*
 * Drives the game as a player would, through TestGame.Boot and Host key presses and waits, and
 * checks the slot texts read from tk2d meshes under the GUI object. StartGame gets to the small
 * menu and NewGameOnSlot picks New game and then a slot; a Recorder, made before press start, logs
 * save loads and scene loads. Profiles stored with TestGame.StoreProfile outlast the boot only
 * when StartGame is given true. The last three tests check Profile's counting on its own, with no
 * game running.
 */
using UnityEngine;
using Xunit;

// Profiles and saving from the main menu: press start loads the four slots, a new game creates and saves a
// profile and plays the intro, Continue opens the level selection, Quit asks first, and what was saved is
// there after a restart or a change of user.
public class ProfileTests
{
	/// <summary>
	/// Paths are relative to the object named GUI; a wrong path makes Find return null, so the
	/// callers fail on a null reference and not on an assertion.
	/// </summary>
	static Transform Gui(string path)
	{
		return GameObject.Find("GUI").transform.Find(path);
	}

	static string Text(string path)
	{
		return Gui(path).GetComponent<tk2dTextMesh>().text;
	}

	static bool Shown(string path)
	{
		// activeInHierarchy and not activeSelf: an entry counts as hidden when it or any of its
		// parents is off.
		return Gui(path).gameObject.activeInHierarchy;
	}

	// From the start to the small menu: the splash, the title, then start pressed.
	static Recorder StartGame(bool keepSaves = false)
	{
		TestGame.Boot(keepSaves);
		// Made before the press so the save load that press start brings is caught.
		Recorder recorder = Recorder.Observe("OnStaticSaveLoaded", "OnLoadScene");
		// The recorder must outlive the scene loads it records, such as the intro's load of the
		// first level.
		Object.DontDestroyOnLoad(recorder);
		// The splash and the title take this long before start is taken.
		Host.Wait(6);
		Host.Press(KeyCode.Return);
		Host.Wait(1);
		return recorder;
	}

	// From the small menu: New game (entry 1), then a slot.
	static void NewGameOnSlot(int slot)
	{
		// The cursor starts on Continue, so one step down reaches New game.
		Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.Return);
		Host.Wait(0.5f);
		// Slot n is the GUI's Slot_{n+1} and the Pn_ keys of MPPlayerPrefs: slot 1 writes
		// P1_Created.
		for (int i = 0; i < slot; i++)
			Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.Return);
	}

	[Fact]
	public void PressStartLoadsTheSlotsAndOffersContinueOnlyWithAProfile()
	{
		Recorder recorder = StartGame();
		Assert.Contains("OnStaticSaveLoaded", recorder.Names());
		Assert.Contains("NewGameEntry: New game", Host.Screen());
		for (int i = 1; i <= 4; i++)
			Assert.Equal("New game", Text("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_" + i + "/Cont_txt/Level"));
		Assert.True(Shown("Cont_TitleScreen/Cont_Menu_Principal/Cont_Continuer/Txt_LoadGame_Off"));
		Assert.False(Shown("Cont_TitleScreen/Cont_Menu_Principal/Cont_Continuer/Txt_LoadGame_On"));

		// The slot of a player who finished 7 levels and found 3 toys and 2 secrets: 12 of 52.
		TestGame.StoreProfile(2, 7, 3, 2);
		// The second boot keeps what was stored, so slot 2 shows in Slot_3.
		StartGame(true);
		Assert.Equal("Level 07", Text("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_3/Cont_txt/Level"));
		// 12 of 52 is 23.07 per cent, shown as 23%.
		Assert.Equal("23%", Text("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_3/Cont_txt/Total"));
		Assert.Equal("New game", Text("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_1/Cont_txt/Level"));
		Assert.True(Shown("Cont_TitleScreen/Cont_Menu_Principal/Cont_Continuer/Txt_LoadGame_On"));
		Assert.False(Shown("Cont_TitleScreen/Cont_Menu_Principal/Cont_Continuer/Txt_LoadGame_Off"));
	}

	[Fact]
	public void ClickingThePressStartPromptLoadsTheSlotsToo()
	{
		TestGame.Boot();
		Host.Wait(6);
		Assert.True(Host.Click("Cont_TitleScreen/Cont_txt/Cont_PressStart"));
		Host.Wait(1);
		Assert.Contains("NewGameEntry: New game", Host.Screen());
		Assert.Equal("New game", Text("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_1/Cont_txt/Level"));
	}

	[Theory]
	[InlineData(KeyCode.RightArrow)]
	[InlineData(KeyCode.P)]
	[InlineData(KeyCode.Backspace)]
	public void NewGameOnAnEmptySlotSavesAProfileThenTheIntroStartsTheFirstLevel(KeyCode endKey)
	{
		Recorder recorder = StartGame();
		NewGameOnSlot(1);
		Assert.True(MPPlayerPrefs.GetBool("P1_Created", false));
		Assert.False(MPPlayerPrefs.GetBool("P0_Created", false));
		Host.Wait(1.5f);
		Assert.Contains("IntroGUI (Cont_Intro)", Host.Screen());
		Assert.DoesNotContain("MainMenuGUI", Host.Screen());

		// Each intro page is 1376 wide: LeftArrow on the first page does not move, and three
		// RightArrows reach page four.
		Transform images = GameObject.Find("Cont_Intro/Cont_Images").transform;
		float first = images.localPosition.x;
		Host.Press(KeyCode.LeftArrow);
		Host.Wait(1);
		Assert.Equal(first, images.localPosition.x);
		for (int i = 1; i <= 3; i++)
		{
			Host.Press(KeyCode.RightArrow);
			Host.Wait(1);
			Assert.Equal(first - i * 1376, images.localPosition.x);
		}
		Host.Press(KeyCode.LeftArrow);
		Host.Wait(1);
		Assert.Equal(first - 2 * 1376, images.localPosition.x);
		// RightArrow ends the intro only on its last page, so it is taken there first; P and
		// Backspace end it from the third page.
		if (endKey == KeyCode.RightArrow)
		{
			Host.Press(KeyCode.RightArrow);
			Host.Wait(1);
		}
		// Cleared so the single notification left is the level load; the recorder also hears
		// OnStaticSaveLoaded.
		recorder.m_Received.Clear();

		Host.Press(endKey);
		Host.Wait(1.5f);
		NotificationCenter.Notification load = Assert.Single(recorder.m_Received);
		Assert.Equal("ExWorld1_Lvl1", load.data["scene"]);
	}

	[Fact]
	public void NewGameOnAUsedSlotAsksFirstThenNoKeepsItAndYesErasesIt()
	{
		TestGame.Boot();
		TestGame.StoreProfile(0, 7, 3, 2, "Donut");
		StartGame(true);
		NewGameOnSlot(0);
		Host.Wait(0.5f);
		Assert.Contains("Text_Body: Erase this game?", Host.Screen());

		// No: back to the slots, the profile kept.
		Host.Press(KeyCode.RightArrow);
		// The dialog starts on Yes; RightArrow moves to No.
		Host.Press(KeyCode.Return);
		Assert.DoesNotContain("Erase this game?", Host.Screen());
		Assert.Equal(7, StaticSave.s_SaveData.GetProfile(0).GetLevelReached());
		Assert.Equal("Level 07", Text("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_1/Cont_txt/Level"));

		// Yes: the slot starts anew, saved, and the intro plays.
		Host.Press(KeyCode.Return);
		Host.Wait(0.5f);
		Assert.Contains("Text_Body: Erase this game?", Host.Screen());
		Host.Press(KeyCode.Return);
		Host.Wait(1.5f);
		Assert.Contains("IntroGUI (Cont_Intro)", Host.Screen());
		Assert.True(MPPlayerPrefs.GetBool("P0_Created", false));
		// Defaults opposite to a new profile's values: the checks pass only if the keys were
		// written anew, not merely left missing.
		Assert.False(MPPlayerPrefs.GetBool("P0_Level1Finished", true));
		Assert.False(MPPlayerPrefs.GetBool("P0_Toy1Found", true));
		Assert.Equal("", MPPlayerPrefs.GetString("P0_Item1Used", "Donut"));
		// The slot has just started anew, so the current profile's completion reads 0.
		Assert.Equal(0, StaticSave.GetCurrentProfile().GetPercentageFinished());
	}

	[Fact]
	public void ContinueOnAUsedSlotOpensTheLevelSelectionOnItsFirstUnfinishedLevel()
	{
		TestGame.Boot();
		// Slot 1, shown as Slot_2, with levels 1 to 3 finished; Slot_1 stays empty and shows its
		// lock bar.
		TestGame.StoreProfile(1, 3, 0, 0);
		StartGame(true);
		Host.Press(KeyCode.Return);
		Host.Wait(0.5f);
		Assert.Contains("InfosLoadGame: Choose a game to continue", Host.Screen());
		Assert.True(Shown("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_1/LockBar"));
		Assert.False(Shown("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_2/LockBar"));

		// The empty first slot is refused.
		Host.Press(KeyCode.Return);
		// Return on the empty slot leaves the main menu where it was.
		Host.Wait(1.5f);
		Assert.Contains("MainMenuGUI", Host.Screen());

		Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.Return);
		Host.Wait(1.5f);
		string screen = Host.Screen();
		Assert.DoesNotContain("MainMenuGUI", screen);
		Assert.Contains("Txt_World: World 1", screen);
		// With three levels finished the marker stands over level 4, the first unfinished one.
		Assert.Equal(Gui("Cont_LevelSelection/Cont_Interface/Cont_SelectLevel/Cont_Levels/Cont_Level4").position.x,
			Gui("Cont_LevelSelection/Cont_Interface/Cont_SelectLevel/Cont_Levels/Cont_Gary").position.x);
	}

	[Fact]
	public void QuitAsksFirstAndEndsTheProgramOnYes()
	{
		StartGame();
		Host.Press(KeyCode.Escape);
		Assert.Contains("Text_Body: Quit the game?", Host.Screen());
		// A second Escape closes the dialog without quitting.
		Host.Press(KeyCode.Escape);
		Assert.DoesNotContain("Quit the game?", Host.Screen());
		Assert.False(Engine.quitRequested);

		Assert.True(Host.Click("Cont_TitleScreen/Cont_Menu_Principal/Bt_Quitter"));
		Assert.Contains("Text_Body: Quit the game?", Host.Screen());
		// The dialog opens on Yes, so Return ends the program.
		Host.Press(KeyCode.Return);
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void WhatWasSavedIsThereAfterARestart()
	{
		// A new game in the fourth slot, its intro skipped, its first level finished.
		StartGame();
		NewGameOnSlot(3);
		Host.Wait(1.5f);
		// Escape skips the intro and the first level loads.
		Host.Press(KeyCode.Escape);
		Host.Wait(1.5f);
		Assert.Equal("ExWorld1_Lvl1", Application.loadedLevelName);
		// Finishing the level is saved with no call to save: 1 of 52 is 1.92 per cent, shown as
		// 01%.
		NotificationCenter.DefaultCenter.PostNotification(null, "OnLevelFinished");

		StartGame(true);
		Assert.Equal("Level 01", Text("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_4/Cont_txt/Level"));
		Assert.Equal("01%", Text("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_4/Cont_txt/Total"));
		Assert.True(Shown("Cont_TitleScreen/Cont_Menu_Principal/Cont_Continuer/Txt_LoadGame_On"));
	}

	[Fact]
	public void TheUserIsShownAndAChangeOfUserReloadsTheProfilesAndASignOutGoesBackToTheTitle()
	{
		Recorder recorder = StartGame();
		recorder.m_Received.Clear();
		Assert.Contains("Txt_ChangeProfile: Change profile", Host.Screen());
		Assert.Contains("Txt_UserName: Test§ser§am§", Host.Screen());
		// A character outside the BMP, two UTF-16 halves, is one fallback.
		Assert.Equal("A§B", MPGameSession.UserNameFormater.Clean("A\U0001F600B"));
		// Stored before the change of user, so the reload that change brings shows it.
		TestGame.StoreProfile(0, 2, 0, 0);

		MPAppEvents.FireUserChanged(1, 2);
		Host.Wait(2.5f);
		// Only a save load and no scene load: the change of user reloads the profiles where the
		// menu stands.
		Assert.Equal(new[] { "OnStaticSaveLoaded" }, recorder.Names());
		Assert.Equal("Level 02", Text("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_1/Cont_txt/Level"));
		Assert.Contains("NewGameEntry: New game", Host.Screen());

		MPAppEvents.FireUserLoggedOut();
		Host.Wait(1);
		Assert.Null(StaticSave.s_SaveData);
		// A save with no data loaded writes no slot.
		StaticSave.Save();
		// Index 0 is the save load of the change of user and index 1 is the scene load the
		// sign-out brings.
		Assert.Equal("Menus", recorder.m_Received[1].data["scene"]);
		Host.Wait(2);
		Assert.Contains("Txt_ClicToStart: Click to start", Host.Screen());
		Host.Press(KeyCode.Return);
		Host.Wait(1);
		// Press start on the title loads the saves once more.
		Assert.Equal(new[] { "OnStaticSaveLoaded", "OnLoadScene", "OnStaticSaveLoaded" }, recorder.Names());
		Assert.Contains("NewGameEntry: New game", Host.Screen());
		Assert.Equal("Level 02", Text("Cont_TitleScreen/Cont_Menu_Principal/Cont_Slots/Slot_1/Cont_txt/Level"));
	}

	// The rules the slots rest on.
	[Fact]
	public void PercentageCountsLevelsToysAndSecretsOutOf52RoundedDown()
	{
		Profile profile = new Profile();
		Assert.Equal(0, profile.GetPercentageFinished());
		profile.OnFinishedLevel(1, 1);
		// One thing of 52 is 1.92 per cent, rounded down to 1; three things make 5.77, so 5.
		Assert.Equal(1, profile.GetPercentageFinished());
		profile.OnToyFound(1, 1);
		profile.OnSecretFound(1, 1);
		Assert.Equal(5, profile.GetPercentageFinished());
		// Five levels in each of four worlds with a toy and a secret in the first four: 20 + 16 +
		// 16 = 52. Level 1 of world 1 comes again here, so a repeated finish or find must not
		// count twice to reach exactly 100.
		for (int w = 1; w <= 4; w++)
			for (int l = 1; l <= 5; l++)
			{
				profile.OnFinishedLevel(w, l);
				if (l < 5)
				{
					profile.OnToyFound(w, l);
					profile.OnSecretFound(w, l);
				}
			}
		Assert.Equal(100, profile.GetPercentageFinished());
	}

	[Fact]
	public void LevelReachedStopsAtTheFirstUnfinishedLevel()
	{
		Profile profile = new Profile();
		profile.OnFinishedLevel(1, 1);
		profile.OnFinishedLevel(1, 2);
		profile.OnFinishedLevel(1, 4);
		// Counts finished levels in a row from level 1, so level 4 does not count while level 3 is
		// unfinished.
		Assert.Equal(2, profile.GetLevelReached());
		profile.OnFinishedLevel(1, 3);
		Assert.Equal(4, profile.GetLevelReached());
	}

	[Fact]
	public void CreatingAProfileOverAnOldOneClearsEverything()
	{
		Profile profile = new Profile();
		profile.Create();
		profile.OnFinishedLevel(2, 3);
		profile.OnToyFound(2, 3);
		profile.OnSecretFound(2, 3);
		profile.OnFoundItem("Donut");
		// Create is called a second time, over a profile that has progress and a used item.
		profile.Create();
		Assert.True(profile.IsCreated());
		Assert.Equal(0, profile.GetLevelReached());
		Assert.Equal(0, profile.GetPercentageFinished());
		Assert.False(profile.IsItemUsed("Donut"));
	}
}
