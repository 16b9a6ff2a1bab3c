using System.Collections;
using UnityEngine;
using Xunit;

// The screens over a level: the HUD and the inventory, the pause menu with its choices and galleries, the
// game over, the credits after the ending and the system menu's pause; then the rules they rest on.
public class InGameTests
{
	const string PAUSE = "GUI/Cont_Pause/Cont_Menu/Cont_Txt/";
	const string SLOT = TestGame.SLOT;

	static void Post(string name, string key, object value)
	{
		Hashtable data = new Hashtable();
		data.Add(key, value);
		NotificationCenter.DefaultCenter.PostNotification(null, name, data);
		Host.Frames(1);
	}

	// The items the level's inventory can hold, as the scene sets them: the card is used where a door
	// lets it, the donut anywhere and two at a time.
	static Inventory Items()
	{
		Inventory inventory = (Inventory)Object.FindObjectOfType(typeof(Inventory));
		inventory.m_ItemTypes = new Inventory.InventoryItem[] {
			Type("Inv_Card", false, 1), Type("Inv_Donut", true, 2), Type("Inv_Coffee", false, 1), Type("Inv_Weight", false, 1) };
		return inventory;
	}

	static Inventory.InventoryItem Type(string name, bool alwaysActive, int count)
	{
		Inventory.InventoryItem type = new Inventory.InventoryItem();
		type.m_Name = name;
		type.m_AlwaysActive = alwaysActive;
		type.m_ActivationIcon = name + "_On";
		type.m_DeActivationIcon = name + "_Off";
		type.m_Count = count;
		return type;
	}

	static bool Shown(string path)
	{
		return GameObject.Find(path) != null;
	}

	static bool Paused()
	{
		return TestGame.Manager().IsPaused();
	}

	static Recorder Observe(params string[] names)
	{
		Recorder recorder = Recorder.Observe(names);
		Object.DontDestroyOnLoad(recorder);
		return recorder;
	}

	// What a guard who catches the player posts, then the game-over screen after the delay.
	static void Caught()
	{
		Hashtable data = new Hashtable();
		NotificationCenter.DefaultCenter.PostNotification(null, "OnDisableInventory", data);
		data.Add("PNJ", null);
		NotificationCenter.DefaultCenter.PostNotification(null, "OnGameOver", data);
		NotificationCenter.DefaultCenter.PostNotification(null, "OnPauseGame");
		Host.Wait(GameParameters.Params.m_VCDelayBeforeGameOver);
		Post("OnDisplayScreen", "screenID", GUIManager.GUIType.GameOverGUI);
		// The buttons come back when the shake ends.
		Host.Wait(1.2f);
	}

	[Fact]
	public void HudAndInventoryShowInEveryLevel()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Assert.Contains("IngameGUI (Cont_Ingame)", Host.Screen());
		Assert.Contains("InventoryGUI (Cont_Inventory)", Host.Screen());

		TestGame.Load("ExWorld3_Lvl5");
		Assert.Contains("IngameGUI (Cont_Ingame)", Host.Screen());
		Assert.Contains("InventoryGUI (Cont_Inventory)", Host.Screen());

		TestGame.Load("Menus");
		Assert.DoesNotContain("IngameGUI", Host.Screen());
		Assert.DoesNotContain("InventoryGUI", Host.Screen());
	}

	[Fact]
	public void AnItemComesInIsUsedByClickAndKeyAndGoes()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Items();
		Recorder heard = Observe("OnInventoryItemClicked", "OnPlayFXSound");

		Post("OnAddItemToInventory", "itemName", "Inv_Card");
		Assert.True(Shown(SLOT + "1/Inv_Card_Off"));
		Assert.True(StaticSave.GetCurrentProfile().IsItemUsed("Inv_Card"));

		// Out of a door's reach the card is refused.
		Host.Click(SLOT + "1");
		Assert.Empty(heard.m_Received.FindAll(n => n.name == "OnInventoryItemClicked"));
		Assert.Equal(SoundType.FXSoundType.FX_GUI_ERROR, heard.m_Sounds[heard.m_Sounds.Count - 1]);

		// A door in reach lights it: a click, then the slot's key use it.
		Post("OnActivateInventoryItem", "itemName", "Inv_Card");
		Assert.True(Shown(SLOT + "1/Inv_Card_On"));
		Host.Click(SLOT + "1");
		Host.Press(StaticSave.GetKey(InputWrapper.KeyType.KEY_INVENTORY_1));
		Assert.Equal(2, heard.m_Received.FindAll(n => n.name == "OnInventoryItemClicked" && (string)n.data["itemName"] == "Inv_Card").Count);

		Post("OnRemoveItemFromInventory", "itemName", "Inv_Card");
		Host.Wait(0.5f);
		Assert.False(Shown(SLOT + "1"));
		Assert.Equal("None", Items().GetItem(0).m_Name);
	}

	[Fact]
	public void PauseOpensWithStartOrEscapeAndResumes()
	{
		TestGame.Level("ExWorld1_Lvl1");
		TimeManager time = (TimeManager)Object.FindObjectOfType(typeof(TimeManager));

		Host.Press(KeyCode.Escape);
		Assert.Contains("PauseGUI (Cont_Pause)", Host.Screen());
		Assert.True(Paused());
		Assert.True(time.IsPaused());

		Host.Press(KeyCode.Escape);
		Assert.DoesNotContain("PauseGUI", Host.Screen());
		Assert.False(Paused());
		Assert.False(time.IsPaused());

		// The pause button of the HUD, then the Start key to go on.
		Host.Click("GUI/Cont_Ingame/Bt_Pause");
		Assert.Contains("PauseGUI (Cont_Pause)", Host.Screen());
		Host.Press(KeyCode.P);
		Assert.DoesNotContain("PauseGUI", Host.Screen());
		Assert.False(Paused());
	}

	[Fact]
	public void PauseRetryRestartsTheLevelWhereItBeganPastACheckpoint()
	{
		MovingObject perso = TestGame.Level("ExWorld1_Lvl1");
		Inventory inventory = Items();
		Post("OnAddItemToInventory", "itemName", "Inv_Card");
		Hashtable checkpoint = new Hashtable();
		checkpoint.Add("playerPosition", new Vector3(352, 352, 0));
		checkpoint.Add("cameraPosition", Vector3.zero);
		NotificationCenter.DefaultCenter.PostNotification(null, "OnCheckPoint", checkpoint);
		perso.transform.position = new Vector3(352, 352, 0);
		Recorder heard = Observe("OnRetryLevel");

		Host.Press(KeyCode.Escape);
		Host.Press(KeyCode.Return);
		Host.Wait(1.0f);
		Assert.Single(heard.m_Received);
		Assert.DoesNotContain("PauseGUI", Host.Screen());
		Assert.False(Paused());
		Assert.Equal("None", inventory.GetItem(0).m_Name);
		Assert.False(Shown(SLOT + "1"));
		Assert.Equal((Vector2)Scenes.s_PlayerStart, (Vector2)perso.transform.position);
		Assert.False(TestGame.Manager().CheckPointTriggered());
	}

	[Fact]
	public void PauseGoesBackToTheLevelSelectionAfterTheQuestion()
	{
		TestGame.Level("ExWorld1_Lvl3");
		Host.Press(KeyCode.Escape);
		Host.Press(KeyCode.DownArrow);
		Host.Press(KeyCode.Return);
		Assert.Contains("PopUpGUI", Host.Screen());
		Assert.Contains("Back to the level selection?", Host.Screen());

		Host.Press(KeyCode.Return);
		Host.Wait(1.0f);
		Assert.Equal("Menus", Application.loadedLevelName);
		string screen = Host.Screen();
		Assert.Contains("LevelSelectionGUI", screen);
		Assert.Contains("Txt_World: World 1", screen);
		Assert.DoesNotContain("PauseGUI", screen);
	}

	[Fact]
	public void PauseGoesBackToTheMainMenuAfterTheQuestion()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Host.Press(KeyCode.Escape);
		Host.Click(PAUSE + "Cont_Txt_Up/Cont_Menu");
		Assert.Contains("Back to the main menu?", Host.Screen());

		// No keeps the pause; yes leaves for the menus.
		Host.Click("GUI/Cont_PopUp/Bt_Choice2");
		Assert.DoesNotContain("PopUpGUI", Host.Screen());
		Assert.Equal("ExWorld1_Lvl1", Application.loadedLevelName);
		Host.Click(PAUSE + "Cont_Txt_Up/Cont_Menu");
		Host.Click("GUI/Cont_PopUp/Bt_Choice1");
		Host.Wait(1.0f);
		Assert.Equal("Menus", Application.loadedLevelName);
		Assert.Contains("MainMenuGUI (Cont_TitleScreen)", Host.Screen());
		Assert.DoesNotContain("PauseGUI", Host.Screen());
	}

	[Fact]
	public void GalleriesShowTheItemsToysAndSecretsOfTheProfile()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Profile profile = StaticSave.GetCurrentProfile();
		profile.OnFoundItem("Inv_Card");
		profile.OnToyFound(1, 1);
		profile.OnSecretFound(2, 3);
		Host.Press(KeyCode.Escape);

		Host.Click(PAUSE + "Cont_Txt_Down/Cont_Items");
		Host.Wait(1.0f);
		Assert.True(Shown("GUI/Cont_ItemsGallery/Cont_Items/Inv_Card/unlocked"));
		Assert.True(Shown("GUI/Cont_ItemsGallery/Cont_Items/Inv_Newspaper/locked"));
		Assert.Contains("Name: Access card", Host.Screen());
		Host.Press(KeyCode.RightArrow);
		Host.Wait(1.0f);
		Assert.Contains("Name: ???", Host.Screen());
		Host.Press(KeyCode.Escape);
		Host.Wait(1.0f);
		Assert.DoesNotContain("ItemsGUI", Host.Screen());

		Host.Click(PAUSE + "Cont_Txt_Down/Cont_Toys");
		Host.Wait(1.0f);
		string toys = Host.Screen();
		Assert.Contains("Name: Toy 1", toys);
		Assert.Contains("Infos: World 1 - Level 1", toys);
		Assert.Contains("Count: 1/16", toys);
		Assert.True(Shown("GUI/Cont_ToysGallery/Cont_Toys/Toy_W1_L2/locked"));
		Host.Click("GUI/Cont_ToysGallery/Cont_Back");
		Host.Wait(1.0f);
		Assert.DoesNotContain("ToyGUI", Host.Screen());

		Host.Click(PAUSE + "Cont_Txt_Down/Cont_Secrets");
		Host.Wait(1.0f);
		Assert.Contains("Count: 1/16", Host.Screen());
		Assert.True(Shown("GUI/Cont_SecretsGallery/Cont_Secrets/Secret_W2_L3/unlocked"));
		for (int i = 0; i < 6; i++)
		{
			Host.Press(KeyCode.RightArrow);
			Host.Wait(0.6f);
		}
		Assert.Contains("Name: Secret 7", Host.Screen());
		Assert.Contains("Infos: World 2 - Level 3", Host.Screen());
		Host.Press(KeyCode.Escape);
		Host.Wait(1.0f);
		Assert.DoesNotContain("SecretsGUI", Host.Screen());

		// Back in the pause menu, which takes the keys again.
		Host.Press(KeyCode.Escape);
		Assert.DoesNotContain("PauseGUI", Host.Screen());
		Assert.False(Paused());
	}

	[Fact]
	public void GameOverOffersARetryOrGoesBackToTheMainMenu()
	{
		TestGame.Level("ExWorld1_Lvl1");

		Caught();
		Assert.Contains("GameOverGUI (Cont_GameOver)", Host.Screen());
		Assert.Contains("Txt_Retry: Retry", Host.Screen());

		// Retry pressed, then released off it: nothing happens and its highlight goes.
		GameObject retry = GameObject.Find("GUI/Cont_GameOver/Cont_GO");
		Input.mousePosition = GameObject.Find("GUI/GUICamera").GetComponent<Camera>().WorldToScreenPoint(retry.GetComponent<Collider>().bounds.center);
		Input.SetKey(KeyCode.Mouse0, true);
		Host.Frames(1);
		Input.mousePosition = new Vector3(-1, -1, 0);
		Input.SetKey(KeyCode.Mouse0, false);
		Host.Frames(3);
		Assert.False(retry.transform.Find("Bt_On").gameObject.activeSelf);

		Host.Press(KeyCode.Escape);
		Assert.Contains("Back to the main menu?", Host.Screen());
		Host.Press(KeyCode.Return);
		// A key during the fade turns it into no retry.
		Host.Press(KeyCode.Return);
		Host.Wait(1.0f);
		Assert.Equal("Menus", Application.loadedLevelName);
		Assert.Contains("MainMenuGUI (Cont_TitleScreen)", Host.Screen());
	}

	[Fact]
	public void CreditsFollowTheEndingThenTheMenusLoadOnce()
	{
		System.IO.StringWriter log = new System.IO.StringWriter();
		System.IO.TextWriter console = System.Console.Out;
		System.Console.SetOut(log);
		try
		{
			TestGame.Level("ExWorld5_Lvl1");
		}
		finally
		{
			System.Console.SetOut(console);
		}
		// The last level loads whole: it has no safe to look up in the profile.
		Assert.DoesNotContain("Exception", log.ToString());
		Recorder loads = Observe("OnLoadScene");
		// The player walks into the ending's zone.
		GameObject.Find("Perso").transform.position = GameObject.Find("Board/Floor0/Triggers/CutsceneTrigger").transform.position;
		Host.Wait(2.0f);
		Assert.Contains("CreditsGUI (Cont_Credits)", Host.Screen());
		Assert.Contains("Credits: Thanks for playing!", Host.Screen());
		Assert.DoesNotContain("IngameGUI", Host.Screen());

		Host.Wait(12.0f);
		Assert.Equal("Menus", Application.loadedLevelName);
		Assert.Contains("MainMenuGUI (Cont_TitleScreen)", Host.Screen());
		Assert.DoesNotContain("CreditsGUI", Host.Screen());
		Host.Wait(12.0f);
		Assert.Single(loads.m_Received);
		Assert.Equal("Menus", Application.loadedLevelName);
	}

	// Rules

	[Fact]
	public void InventoryKeepsThreeSlotsStacksCountsAndPacks()
	{
		TestGame.Level("ExWorld1_Lvl1");
		Inventory inventory = Items();

		// A second gain of an item stacks on its slot, and the count shows above one only.
		Post("OnAddItemToInventory", "itemName", "Inv_Donut");
		Assert.Equal(2, inventory.GetItem(0).m_Count);
		Assert.Contains("Cont_Number: 2", Host.Screen());
		Post("OnAddItemToInventory", "itemName", "Inv_Donut");
		Assert.Equal(4, inventory.GetItem(0).m_Count);
		Assert.Contains("Cont_Number: 4", Host.Screen());

		// A key for slot 3 needs three items; a fourth item is refused.
		Post("OnAddItemToInventory", "itemName", "Inv_Card");
		Recorder heard = Observe("OnInventoryItemClicked");
		Host.Press(KeyCode.Alpha3);
		Assert.Empty(heard.m_Received);
		Post("OnAddItemToInventory", "itemName", "Inv_Coffee");
		Post("OnAddItemToInventory", "itemName", "Inv_Weight");
		Assert.Equal("Inv_Coffee", inventory.GetItem(2).m_Name);
		Assert.False(StaticSave.GetCurrentProfile().IsItemUsed("Inv_Weight"));
		// One use of a stack takes one (the player puts a donut down).
		Host.Press(KeyCode.Alpha1);
		Assert.Equal("Inv_Donut", (string)heard.m_Received[0].data["itemName"]);
		Assert.Equal(3, inventory.GetItem(0).m_Count);

		// The last one empties the slot, and once it has gone out the items after it move up.
		Post("OnRemoveItemFromInventory", "itemName", "Inv_Card");
		Assert.Equal("None", inventory.GetItem(1).m_Name);
		Assert.Equal("Inv_Coffee", inventory.GetItem(2).m_Name);
		Host.Wait(0.5f);
		Assert.Equal("Inv_Coffee", inventory.GetItem(1).m_Name);
		Assert.Equal("None", inventory.GetItem(2).m_Name);
		Assert.True(Shown(SLOT + "2/Inv_Coffee_Off"));
		Assert.False(Shown(SLOT + "3"));
	}

	[Fact]
	public void PauseOpensOnlyFromAnActiveHudAndNotInTheEnding()
	{
		// A pause the player opened stays when the system menu closes.
		TestGame.Level("ExWorld1_Lvl1");
		Host.Press(KeyCode.Escape);
		MPAppEvents.FireHardwareMenu(true);
		MPAppEvents.FireHardwareMenu(false);
		Host.Frames(1);
		Assert.Contains("PauseGUI (Cont_Pause)", Host.Screen());
		Host.Press(KeyCode.Escape);

		// Over the game over, neither Escape nor the system menu opens the pause.
		Caught();
		Host.Press(KeyCode.Escape);
		MPAppEvents.FireHardwareMenu(true);
		Host.Frames(1);
		Assert.DoesNotContain("PauseGUI", Host.Screen());
		Assert.Contains("PopUpGUI", Host.Screen());

		// In the ending, Start does not pause.
		TestGame.Load("ExWorld5_Lvl1");
		Host.Press(KeyCode.P);
		Assert.DoesNotContain("PauseGUI", Host.Screen());
		Assert.False(Paused());
	}
}
